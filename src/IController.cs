/// <summary>
/// The per-level contract of the controllers that own the objects on the shape (stars, obstacles, pods...).
/// </summary>
public interface IController
{
    /// <summary>
    /// Forgets everything the controller created for the level.
    /// </summary>
    void Reset();

    /// <summary>
    /// Unlinks every object from the shape, before the stage changes.
    /// </summary>
    void DetachAll();

    /// <summary>
    /// Per-frame work after the objects moved, ticked by the game wrapper.
    /// </summary>
    void LateUpdate();
}
