using UnityEngine;

/// <summary>
/// A coroutine started through CCoroutineManager.
/// </summary>
public class CCoroutine
{
    public Coroutine coroutine;
}
