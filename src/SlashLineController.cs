/*
 * Keeps a pool of SlashDashline objects, parented under a shape's effects container and drawn with
 * the "DashLine" material, and shows warning lines from it. Init must run first, because
 * CreateDashline reads the rayZ, container and material that Init stores. Init also prebuilds two
 * inactive lines. A line counts as free while its GameObject is inactive.
 */
using GameLogic;
using System.Collections.Generic;
using UnityEngine;

public class SlashLineController
{
    private List<SlashDashline> dashlines;

    [Header("虚线材质")]
    public Material dashlineMaterial;

    private const int rayGenerateCount = 4;
    private const int dashlineGenerateCount = 2;

    private float rayZ;

    private Transform shapeFxContainer;

    public void Init(SlashType defaultSlashType, float slashRayZ,Transform fxContainerOnShape)
    {
        rayZ = slashRayZ;

        shapeFxContainer = fxContainerOnShape;
        var res = Singleton<GameLogicMgr>.Instance.res;

        dashlineMaterial = res.GetMaterial("DashLine");
     

        // 虚线生仓库
        dashlines = new List<SlashDashline>(dashlineGenerateCount);
        for (int i = 0; i < dashlineGenerateCount; i++)
        {
            SlashDashline instance = CreateDashline();
            instance.gameObject.SetActive(false);
            dashlines.Add(instance);

        }
    }

    void Reset()
    {

    }

    private void OnEnable()
    {
        EventManager.OnGameReset += Reset;
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }
    private void OnDestroy()
    {
        UnregisterEvents();
    }
    void UnregisterEvents()
    {
        EventManager.OnGameReset -= Reset;
    }

    public void ShowSlashRay(SlashType type, Vector2 point1, Vector2 point2)
    {
            
    }

    private SlashDashline CreateDashline()
    {
        var instance = new SlashDashline(rayZ, dashlineMaterial);
        var go = instance.gameObject;
        go.name = "Slash Dashline";
        go.transform.parent = shapeFxContainer;
        return instance;
    }

    public void ShowWarningLine(Vector2 point1, Vector2 point2)
    {
        var dashline = GetSlashDashline();
        dashline.Warning(point1, point2);
    }

    /// <summary>
    /// Returns the first inactive line after activating it. If none is free, a new one is created,
    /// added and returned, so the list only grows.
    /// </summary>
    private SlashDashline GetSlashDashline()
    {
        // 找出空闲的
        foreach (var d in dashlines)
        {
            var go = d.gameObject;
            if (!go.activeSelf)
            {
                go.SetActive(true);
                return d;
            }
        }

        // 没找到创建一个新的
        var inst = CreateDashline();
        dashlines.Add(inst);
        return inst;
    }
}
