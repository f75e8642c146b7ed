using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that is not a MonoBehaviour, on a hidden object that lives for the whole game.
/// </summary>
public class CCoroutineManager : GameCore.CSingleton<CCoroutineManager>
{
    private class Runner : MonoBehaviour
    {
    }

    private Runner runner;

    protected override void Init()
    {
        GameObject go = new GameObject("CCoroutineManager");
        Object.DontDestroyOnLoad(go);
        runner = go.AddComponent<Runner>();
    }

    protected override void UnInit()
    {
        if (runner != null)
        {
            Object.Destroy(runner.gameObject);
        }
    }

    public CCoroutine StartCoroutine(IEnumerator routine)
    {
        CCoroutine co = new CCoroutine();
        co.coroutine = runner.StartCoroutine(routine);
        return co;
    }

    public void StopCoroutine(CCoroutine co)
    {
        if (co != null && co.coroutine != null)
        {
            runner.StopCoroutine(co.coroutine);
        }
    }

    public void Update()
    {
    }
}
