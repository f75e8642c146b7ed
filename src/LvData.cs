/*
 * Loads the level table from a binary blob. CLevelData reads a count and then one CLevelItem per
 * level, and each item reads its header values, shape vertices and one counted list per object
 * kind. A generic helper builds each object and lets that object's own Read consume its record.
 * The records carry no length or type marker, so reading works only when the bytes follow exactly
 * the order these methods consume. SetScale resizes a loaded level by multiplying its vertex and
 * spawn positions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;
using UnityEngine.Serialization;


[Serializable]
public class CLevelData
{
    public static readonly string filename = "Assets/Bundle/Data/Game/levels.bytes";

    public CLevelItem[] items = new CLevelItem[0];

    /// <summary>
    /// Replaces items with a new array. A negative count makes the array allocation throw, and a
    /// truncated stream throws EndOfStreamException.
    /// </summary>
    public void Read(byte[] bytes)
    {
        using (MemoryStream ms = new MemoryStream(bytes))
        {
            using (BinaryReader br = new BinaryReader(ms ,Encoding.UTF8))
            {
                int num = br.ReadInt32();
                items = new CLevelItem[num];

                for (int i = 0; i < num; i++)
                {
                    CLevelItem item = new CLevelItem();
                    // The level id comes from the item's position and is not stored in the data,
                    // so the first level is 1.
                    item.levelID = i + 1;
                    item.Read(br);
                    items[i] = item;
                }
            }
        }
    }
}



[Serializable]
public class CLevelItem
{
    [Header("章节ID")]
    public int chapterID = 1;

    [Header("shape图(选填)")]
    public Texture2D _MainTex;

    [NonSerialized]
    [Header("关卡id")]
    public int levelID;

    [Header("初始星星数量")]
    public int initStarNum;

    [Header("引导语id")]
    public int guideID;

    public int BossID;

    [Header("过关百分比")]
    public float PassPercent = 0.2f;

    [Header("形状顶点")]
    public List<LevelShapePointData> points = new List<LevelShapePointData>();

    [Header("手里剑")]
    [LvEditor]
    public List<CStar> stars = new List<CStar>();

    [Header("障碍")]
    [LvEditor]
    [FormerlySerializedAs("obstacles")]
    public List<CObs_Normal> obs_normal = new List<CObs_Normal>();

    [Header("障碍")]
    [LvEditor]
    public List<CObs_Move> obs_move = new List<CObs_Move>();

    [Header("激光")]
    [LvEditor]
    public List<CLaser> lasers = new List<CLaser>();

    [Header("电流器")]
    [LvEditor]
    public List<CElectricPods> electricPods = new List<CElectricPods>();

    [Header("回旋镖")]
    [LvEditor]
    public List<CBoomerang> deathRings = new List<CBoomerang>();

    [Header("boss")]
    [LvEditor]
    public List<CDoomStar> doomBoss = new List<CDoomStar>();
    [LvEditor]
    public List<CBreedStar> breedBoss = new List<CBreedStar>();
    [LvEditor]
    public List<CExpandStar> expandBoss = new List<CExpandStar>();
    [LvEditor]
    public List<CAccelerateStar> accelBoss = new List<CAccelerateStar>();
    [LvEditor]
    public List<CGhostStar> ghostBoss = new List<CGhostStar>();
    [LvEditor]
    public List<CSmokeStar> smokeBoss = new List<CSmokeStar>();

    /// <summary>
    /// The header values come in a fixed order, followed by the vertices.
    /// </summary>
    public void Read(BinaryReader br)
    {
        chapterID = br.ReadInt32();
        initStarNum = br.ReadInt32();
        PassPercent = br.ReadSingle();
        guideID = br.ReadInt32();
        int ptsNum = br.ReadInt32();
        // The vertices are appended to the current list, whereas the object lists below are
        // replaced. Calling Read again on the same item therefore adds the vertices a second time.
        for (int i = 0; i < ptsNum; i++)
        {
            var point = new LevelShapePointData();
            point.Read(br);
            points.Add(point);
        }
        // Each call reads one counted list, and the order of the calls is the order of the lists
        // in the bytes.
        Read(br, ref stars);
        Read(br, ref obs_normal);
        Read(br, ref lasers);
        Read(br, ref electricPods);
        Read(br, ref deathRings);
        Read(br, ref doomBoss);
        Read(br, ref breedBoss);
        Read(br, ref expandBoss);
        Read(br, ref accelBoss);
        Read(br, ref ghostBoss);
        Read(br, ref smokeBoss);
    }

    /// <summary>
    /// The list is passed by ref because it is reassigned to a fresh list sized to the count. Each
    /// element is created with the parameterless constructor and then reads its own fields.
    /// </summary>
    void Read<T>(BinaryReader br, ref List<T> list) where T : CShapeObject, new()
    {
        int num = br.ReadInt32();
        list = new List<T>(num);

        for (int i = 0; i < num; i++)
        {
            T item = new T();
            // The 1-based position in its list; for example, the third laser gets index 3.
            item.index = i + 1;
            item.Read(br);
            list.Add(item);
        }
    }

    // 放大缩小整个关卡
    public void SetScale(float scale)
    {
        // Only positions change: vertex points and each object's bornPosition are multiplied.
        // Speeds, laser sizes and angles stay as they are. Example: with scale 2, a position of
        // (3,4) becomes (6,8).
        for (int i = 0; i < points.Count; i++)
        {
            points[i].point *= scale;
        }
        SetScale(stars, scale);
        SetScale(obs_normal, scale);
        SetScale(obs_move, scale);
        SetScale(lasers, scale);
        SetScale(electricPods, scale);
        SetScale(deathRings, scale);
        SetScale(doomBoss, scale);
        SetScale(breedBoss, scale);
        SetScale(expandBoss, scale);
        SetScale(accelBoss, scale);
        SetScale(ghostBoss, scale);
        SetScale(smokeBoss, scale);
    }

    /// <summary>
    /// Takes the non-generic IList so one loop covers every list type; each element is cast to
    /// CShapeObject.
    /// </summary>
    void SetScale(System.Collections.IList list, float scale)
    {
        foreach (CShapeObject item in list)
        {
            item.bornPosition *= scale;
        }
    }
}
