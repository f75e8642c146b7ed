/*
 * Builds an obstacle mesh on a given layer. When kicked, it attaches a Remover that watches that
 * mesh and a Rigidbody that takes force and torque as one-off impulses.
 */
using UnityEngine;
using miraTo;

public class RemovedObstacle : DynamicShape
{
    public void Create(ShapePoint[] points, Material[] materials, MeshCreatorSettings meshSettings, int layer, MeshCreator mainMeshCreator = null)
    {
        gameObject.layer = layer;
        Init(points, materials, meshSettings, mainMeshCreator);
    }

    public void Kick(Vector3 force, Vector3 torque)
    {
        gameObject.AddComponent<Remover>().model = _shape;

        Rigidbody r = gameObject.AddComponent<Rigidbody>();
        r.AddForce(force, ForceMode.Impulse);
        r.AddTorque(torque, ForceMode.Impulse);
    }
}
