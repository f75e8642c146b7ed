/*
 * Rebuilds a shape as a sibling of its boundary shape, copying that parent's layer, local
 * transform and materials, then plays a short slide-in tween from a given position. When the tween
 * ends it sends the parent a message by the name stored at start and destroys itself. A game reset
 * also destroys it.
 */
using Holoville.HOTween;
using miraTo;
using UnityEngine;

public class RegeneratedShape : DynamicShape
{
    private BoundaryShape boundaryShape;
    private string completeFunctionName;

    /// <summary>
    /// Initializes the instanciated shape class.
    /// </summary>
    /// <param name="points">Points.</param>
    /// <param name="parent">Parent.</param>
    /// <returns>The reinitialized original shape.</returns>
    public RegeneratedShape Init(ShapePoint[] points, BoundaryShape parent, MeshCreatorSettings meshSettings, MeshCreator mainMeshCreator)
    {

        // The parent is kept so the completion message can reach it later, and the transform copy
        // lays this object exactly over the parent inside the same container.
        boundaryShape = parent;
        gameObject.layer = parent.gameObject.layer;
        transform.parent = parent.transform.parent;
        transform.localPosition = parent.transform.localPosition;
        transform.localScale = parent.transform.localScale;
        transform.localRotation = parent.transform.localRotation;

        Init(points, parent.shapeMaterials, meshSettings, mainMeshCreator);
        return this;
    }


    public void StartAnimation(Vector3 startPosition, string onCompleteFunc)
    {
        completeFunctionName = onCompleteFunc;

        // From animates the position from startPosition to the object's current position over
        // 0.125 seconds, so Init must already have placed the object.
        HOTween.From(transform, 0.125f, new TweenParms().Prop("position", startPosition).Ease(EaseType.EaseInQuad).OnComplete(OnAnimDidFinish));
    }

    private void OnAnimDidFinish()
    {
        boundaryShape.SendMessage(completeFunctionName);
        DestroyGameObject();
    }

    private void DestroyGameObject()
    {
        Destroy(gameObject);
    }

    private void OnDestory()
    {
        HOTween.Kill(transform);
    }

    private void OnEnable()
    {
        RegisterEvents();
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    protected virtual void RegisterEvents()
    {
        // The handler is added on enable and removed on both disable and destroy, so a reset only
        // destroys objects that are active.
        EventManager.OnGameReset += DestroyGameObject;
    }

    protected virtual void UnregisterEvents()
    {
        EventManager.OnGameReset -= DestroyGameObject;
    }
}
