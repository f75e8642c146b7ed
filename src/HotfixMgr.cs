/*
 * Passes Unity lifecycle calls (Start, Update, LateUpdate, OnDestroy) on to matching events. Load
 * runs the static onGameStartup callback if one has been set.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class HotfixMgr : GameCore.CSingleton<HotfixMgr>
{
    public static readonly string className = "GameLogic.Main";
    public static Action onGameStartup;
    /// <summary>
    /// Each event starts with an empty lambda, so raising it needs no null check even before anyone
    /// subscribes.
    /// </summary>
    public event Action onStart = () => { };
    public event Action onDestroy = () => { };
    public event Action onUpdate = () => { };
    public event Action onLateUpdate = () => { };
    
    public void Update()
    {
        onUpdate();
    }

    public void LateUpdate()
    {
        onLateUpdate();
    }
    
    /// <summary>
    /// Load always goes on to the startup step, whatever bSuc holds.
    /// </summary>
    public void Load(bool bSuc)
    {
        LoadHotFixAssembly();
    }

    private void LoadHotFixAssembly()
    {
        if (onGameStartup != null)
            onGameStartup ();
    }
    
    public void Start()
    {
        onStart();
    }

    public void OnDestroy()
    {
        onDestroy();
    }
}
