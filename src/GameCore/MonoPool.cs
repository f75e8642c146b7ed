/// <summary>
/// The framework's object pool; the game pools nothing through it, so its frame step has no work.
/// </summary>
public class MonoPool : GameCore.CSingleton<MonoPool>
{
    public void Update()
    {
    }
}
