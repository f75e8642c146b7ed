/*
 * Holds the editable settings for level objects such as stars, boss stars, obstacles, lasers, pods
 * and boomerangs, and moves them to and from a binary stream. Every Write override calls the base
 * Write first and then appends its own fields, and every Read consumes them in that same order. A
 * record is therefore the base fields followed by each subclass's additions, layer by layer. No
 * type marker is written, so the reader must already hold an instance of the right concrete class.
 * Child configs are written inline after the parent's own fields, and GetMoveAngle turns the angle
 * settings into a concrete direction.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Serialization;


[Serializable]
public class CShapeObject
{
    /// <summary>
    /// Left out of Unity serialization and the binary record; the level loader sets it to the
    /// object's 1-based position in its list.
    /// </summary>
    [NonSerialized]
    public int index;   // 列表中的index



    [Header("===========Common Config===========")]
    [Header("名字")]
    public string name = "";

    [Header("生成位置")]
    public Vector2 bornPosition;

    [Header("生成角度")]
    public float bornAngle = 0;

    /// <summary>
    /// Unity maps values stored under the field name bornAngleType onto this field, so assets saved
    /// with that name still load.
    /// </summary>
    [FormerlySerializedAs("bornAngleType")]
    [EnumLabel("moveAngleType")]
    [Header("移动角度类型")]
    public MoveAngleType moveAngleType;

    [Header("移动角度")]
    public float moveAngle = 0;

    /// <summary>
    /// Half-width of the spread GetMoveAngle uses when the type is Range.
    /// </summary>
    [Header("类型为Range时的范围")]
    public float rangleAngle = 0;

    [EnumLabel("rotateType")]
    [Header("旋转类型")]
    public MoveableRotateType rotateType;

    [Header("旋转速度")]
    public float rotateSpeed;

    [Header("移动速度")]
    public float moveSpeed;

    [Header("移动路径")]
    [SerializeField]
    public PathData pathData = null;

    public bool unbinded = false;

    /// <summary>
    /// Starts with a random move angle and clockwise rotation; moveAngle and bornPosition keep
    /// their zero defaults.
    /// </summary>
    public CShapeObject()
    {
        name = "";
        moveAngleType = MoveAngleType.Random;
        bornAngle = 0;
        rangleAngle = 0;
        rotateType = MoveableRotateType.CW;
        rotateSpeed = 0;
        moveSpeed = 0;
    }

    public CShapeObject(string name, Vector2 pos, MoveAngleType angleType, float angle, float rangleAngle, MoveableRotateType rotateType, float rotateSpeed, float moveSpeed)
    {
        this.name = name;
        this.bornPosition = pos;
        this.moveAngleType = angleType;
        this.bornAngle = angle;
        this.rangleAngle = rangleAngle;
        this.rotateType = rotateType;
        this.rotateSpeed = rotateSpeed;
        this.moveSpeed = moveSpeed;
    }

    /// <summary>
    /// Random and Range draw a new value on every call, so two calls can give different directions.
    /// Example: with Range, moveAngle 90 and rangleAngle 30, the result falls between 60 and 120.
    /// Any other type returns moveAngle unchanged, and bornAngle plays no part here.
    /// </summary>
    public float GetMoveAngle()
    {
        float angle;
        if (moveAngleType == MoveAngleType.Random)
            angle = UnityEngine.Random.Range(0f,360f);
        else if (moveAngleType == MoveAngleType.Range)
            angle = UnityEngine.Random.Range(this.moveAngle - this.rangleAngle, this.moveAngle + this.rangleAngle);
        else
            angle = moveAngle;
        return angle;
    }

    /// <summary>
    /// The field order here is the binary layout: BinaryWriter writes the string length-prefixed
    /// and the enums as Int32 through a cast. Read must consume exactly this sequence.
    /// </summary>
    public virtual void Write(BinaryWriter bw)
    {
        bw.Write(name);
        bw.WriteVec2(bornPosition);
        bw.Write(bornAngle);
        bw.Write((int)moveAngleType);
        bw.Write(moveAngle);
        bw.Write(rangleAngle);
        bw.Write((int)rotateType);
        bw.Write(rotateSpeed);
        bw.Write(moveSpeed);
        bw.Write(unbinded);
    }

    /// <summary>
    /// Overwrites every persisted field from the stream and throws EndOfStreamException if the data
    /// ends early. The enum casts do not check the range, so an unknown integer becomes an
    /// undefined enum value.
    /// </summary>
    public virtual void Read(BinaryReader br)
    {
        name = br.ReadString();
        bornPosition = br.ReadVec2();
        bornAngle = br.ReadSingle();
        moveAngleType = (MoveAngleType)br.ReadInt32();
        moveAngle = br.ReadSingle();
        rangleAngle = br.ReadSingle();
        rotateType = (MoveableRotateType)br.ReadInt32();
        rotateSpeed = br.ReadSingle();
        moveSpeed = br.ReadSingle();
        unbinded = br.ReadBoolean();
    }


    /// <summary>
    /// Copies only the persisted base fields; index and pathData keep their current values.
    /// </summary>
    public virtual void CopyFrom(CShapeObject cfg)
    {
        this.name = cfg.name;
        this.bornPosition = cfg.bornPosition;
        this.moveAngleType = cfg.moveAngleType;
        this.bornAngle = cfg.bornAngle;
        this.moveAngle = cfg.moveAngle;
        this.rangleAngle = cfg.rangleAngle;
        this.rotateType = cfg.rotateType;
        this.rotateSpeed = cfg.rotateSpeed;
        this.moveSpeed = cfg.moveSpeed;
        unbinded = cfg.unbinded;
    }
}




// 手里剑
[Serializable]
public class CStar : CShapeObject
{
    [Header("===========Star Config===========")]
    [Space(10)]
    [EnumLabel("type")]
    [Header("类型")]
    public Star.enType type;


    public CStar()
    {
    }

    /// <summary>
    /// Appends the star type as Int32 after the base record.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);
        bw.Write((int)type);
    }

    public override void Read(BinaryReader br)
    {
        base.Read(br);
        type = (Star.enType)br.ReadInt32();
    }

    /// <summary>
    /// This is an overload, not an override. A call made through a CShapeObject reference binds to
    /// the base method and leaves type unchanged.
    /// </summary>
    public void CopyFrom(CStar cfg)
    {
        base.CopyFrom(cfg);
        type = cfg.type;
    }
}

/// <summary>
/// Common base for the boss stars. Its subclasses write the boss fields after the star record and
/// then their own skill settings.
/// </summary>
public abstract class CSkillStar : CStar
{
    [Header("===========技能===========")]
    public enBossType bossType;

    [Header("idle时长")]
    public float idleTime;

    [Header("预警时长")]
    public float warnTime;

    [Header("技能时长")]
    public float skillTime;

    /// <summary>
    /// Each timing passes through an int cast and is written with the Int32 width, and Read takes
    /// them back with ReadInt32, so both sides must keep that width together.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);
        bw.Write((int)bossType);
        bw.Write((int)idleTime);
        bw.Write((int)warnTime);
        bw.Write((int)skillTime);
    }

    public override void Read(BinaryReader br)
    {
        base.Read(br);
        bossType = (enBossType)br.ReadInt32();
        idleTime = br.ReadInt32();
        warnTime = br.ReadInt32();
        skillTime = br.ReadInt32();
    }
}


// 死神
[Serializable]
public class CDoomStar : CSkillStar
{
    [Header("===========Doom===========")]
    [Header("分裂子配置")]
    public CStar childCfg = new CStar();

    /// <summary>
    /// The child's full star record follows the skill fields inside the same stream.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);
        childCfg.Write(bw);
    }
    public override void Read(BinaryReader br)
    {
        base.Read(br);
        childCfg.Read(br);
    }
}


// 育爱
[Serializable]
public class CBreedStar : CSkillStar
{
    [Header("======================")]
    [Header("子存活时长")]
    public float childLifetime;

    [Header("子配置")]
    public CStar childCfg = new CStar();

    /// <summary>
    /// The lifetime comes before the nested child record; Read relies on that order.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);
        bw.Write(childLifetime);
        childCfg.Write(bw);
    }

    public override void Read(BinaryReader br)
    {
        base.Read(br);
        childLifetime = br.ReadSingle();
        childCfg.Read(br);
    }
}

// 壮大
[Serializable]
public class CExpandStar : CSkillStar
{
    [Header("======================")]
    [Header("放大倍数")]
    public float scale = 0;
    /// <summary>
    /// Adds the single scale value after the skill record.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);
        bw.Write(scale);
    }

    public override void Read(BinaryReader br)
    {
        base.Read(br);
        scale = br.ReadSingle();
    }
}



// 加速
[Serializable]
public class CAccelerateStar : CSkillStar
{
    /// <summary>
    /// Values stored under the field name newSpeed load into this field.
    /// </summary>
    [FormerlySerializedAs("newSpeed")]
    [Header("======================")]
    [Header("新速度x倍")]
    public float speedScale = 0;

    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);
        bw.Write(speedScale);
    }

    public override void Read(BinaryReader br)
    {
        base.Read(br);
        speedScale = br.ReadSingle();
    }
}

// 烟雾
[Serializable]
public class CSmokeStar : CSkillStar
{
    /// <summary>
    /// Adds no fields, so its record is exactly the CSkillStar record.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);
    }

    public override void Read(BinaryReader br)
    {
        base.Read(br);
    }
}

// 闪烁
[Serializable]
public class CGhostStar : CSkillStar
{
    [Header("======================")]
    [Header("闪烁频率")]
    public float flashFrequency = 0.1f;

    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);
        bw.Write(flashFrequency);
    }

    public override void Read(BinaryReader br)
    {
        base.Read(br);
        flashFrequency = br.ReadSingle();
    }
}


// 障碍物
[Serializable]
public class CObs_Normal : CShapeObject
{
    [EnumLabel("type")]
    public ObstacleShape.enType type;

    public CObs_Normal()
    {
    }

    /// <summary>
    /// Writes the base record and then the obstacle type as Int32.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);

        // Airplanes is saved as Pushpin, and the field itself is reassigned, so the object keeps
        // Pushpin after it is written.
        if (type == ObstacleShape.enType.Airplanes)
        {
            type = ObstacleShape.enType.Pushpin;
        }
        bw.Write((int)type);
    }

    public override void Read(BinaryReader br)
    {
        base.Read(br);
        type = (ObstacleShape.enType)br.ReadInt32();
    }
}

// 移动障碍物
[Serializable]
public class CObs_Move : CObs_Normal
{
    [Header("刷出时隔")]
    public float spawnTnterval;

    [Header("刷出位置范围")]
    public Vector2 minPos;
    public Vector2 maxPos;

    /// <summary>
    /// Writes the type a second time after the base record has already stored it, then the spawn
    /// settings. Read consumes the same extra value, so the two methods must change together.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);
        bw.Write((int)type);
        bw.Write(this.spawnTnterval);
        bw.WriteVec2(this.minPos);
        bw.WriteVec2(this.maxPos);
    }

    public override void Read(BinaryReader br)
    {
        base.Read(br);
        type = (ObstacleShape.enType)br.ReadInt32();
        this.spawnTnterval = br.ReadSingle();
        this.minPos = br.ReadVec2();
        this.maxPos = br.ReadVec2();
    }
}



[Serializable]
public class CLaser : CShapeObject
{
    public float width;
    public float length;

    [Header("延迟启动时间")]
    public float delayStar = 0;

    [Header("放电时间")]
    public float onDuration;

    [Header("关闭时间")]
    public float offDuration;

    [Header("是否循环放电")]
    public bool isLoop = true;

    [Header("循环之间的延迟")]
    public float delayLoop = 0;

    /// <summary>
    /// Laser fields follow the base record in this order; Read mirrors it value for value.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);
        bw.Write(width);
        bw.Write(length);
        bw.Write(delayStar);
        bw.Write(onDuration);
        bw.Write(offDuration);
        bw.Write(isLoop);
        bw.Write(delayLoop);
    }

    public override void Read(BinaryReader br)
    {
        base.Read(br);

        width = br.ReadSingle();
        length = br.ReadSingle();
        delayStar = br.ReadSingle();
        onDuration = br.ReadSingle();
        offDuration = br.ReadSingle();
        isLoop = br.ReadBoolean();
        delayLoop = br.ReadSingle();
    }
}

// 电流器
[Serializable]
public class CElectricPods : CShapeObject
{
    [Header("===========Pod Config===========")]
    [Space(10)]
    [Header("电流器ID")]
    public int podID;

    [Header("连接终点电流器id")]
    public int connectId;

    [Header("延迟启动时间")]
    public float delayStar = 0;

    [Header("放电时间")]
    public float onDuration;

    [Header("关闭时间")]
    public float offDuration;

    [Header("是否循环放电")]
    public bool isLoop = true;

    [Header("循环之间的延迟")]
    public float delayLoop = 0;

    /// <summary>
    /// The pod ids come first, then the same timing block that CLaser uses, in the same order.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);
        bw.Write(podID);
        bw.Write(connectId);
        bw.Write(delayStar);
        bw.Write(onDuration);
        bw.Write(offDuration);
        bw.Write(isLoop);
        bw.Write(delayLoop);
    }

    public override void Read(BinaryReader br)
    {
        base.Read(br);
        podID = br.ReadInt32();
        connectId = br.ReadInt32();
        delayStar = br.ReadSingle();
        onDuration = br.ReadSingle();
        offDuration = br.ReadSingle();
        isLoop = br.ReadBoolean();
        delayLoop = br.ReadSingle();
    }
}



// 回旋镖
[Serializable]
public class CBoomerang : CShapeObject
{
    [Header("===========Config===========")]
    [Space(10)]
    [Header("类型")]
    public DeathRing.enType type;
    /// <summary>
    /// Stores a DeathRing.enType value as Int32 after the base record.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
        base.Write(bw);
        bw.Write((int)type);
    }

    public override void Read(BinaryReader br)
    {
        base.Read(br);
        type = (DeathRing.enType)br.ReadInt32();
    }
}
