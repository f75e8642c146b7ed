/*
 * Handles the pieces produced by a split. Each new top-level object gets a Remover for cleanup, a
 * Rigidbody and, if it lacks a collider, a BoxCollider, then an optional impulse force and torque.
 * The force and torque fields serve as fixed values or, after EnableRandomForce or
 * EnableRandomTorque, as the lower bounds of random ranges.
 */
using UnityEngine;

public class SlicePiece : MonoBehaviour
{
    public Vector3 force = Vector3.zero, torque = Vector3.zero;

    private bool addRandomForce;
    private bool addRandomTorque;
    private Vector3 maxForce;
    private Vector3 maxTorque;

    public void EnableRandomForce(Vector3 aMaxForce)
    {
        addRandomForce = true;
        maxForce = aMaxForce;
    }

    public void EnableRandomTorque(Vector3 aMaxTorque)
    {
        addRandomTorque = true;
        maxTorque = aMaxTorque;
    }

    public void PreSplit(Plane[] planes)
    {
    }

    public void PostSplit(GameObject[] newGameObjects)
    {
        foreach (GameObject newGameObject in newGameObjects)
        {
            // Only objects with no parent are handled; children move with their root.
            if (newGameObject.transform.parent == null)
            {
                newGameObject.AddComponent<Remover>();
                Rigidbody rb = newGameObject.GetComponent<Rigidbody>();
                if (rb == null)
                {
                    rb = newGameObject.AddComponent<Rigidbody>();
                }
                if (newGameObject.GetComponent<Collider>() == null)
                {
                    newGameObject.AddComponent<BoxCollider>();
                }
                // A zero vector skips the push entirely, even in random mode, so a random range
                // needs a nonzero lower bound.
                if (force.x != 0 || force.y != 0 || force.z != 0)
                {
                    if (addRandomForce)
                    {
                        // Each axis is drawn separately between the field and its maximum; for
                        // force (1,0,0) and max (3,2,0) the impulse could be (2.1,1.4,0).
                        rb.AddForce(new Vector3(
                            Random.Range(force.x, maxForce.x),
                            Random.Range(force.y, maxForce.y),
                            Random.Range(force.z, maxForce.z)), ForceMode.Impulse);
                    }
                    else
                    {
                        rb.AddForce(force, ForceMode.Impulse);
                    }
                }
                if (torque.x != 0 || torque.y != 0 || torque.z != 0)
                {
                    if (addRandomTorque)
                    {
                        rb.AddTorque(new Vector3(
                            Random.Range(torque.x, maxTorque.x),
                            Random.Range(torque.y, maxTorque.y),
                            Random.Range(torque.z, maxTorque.z)), ForceMode.Impulse);
                    }
                    else
                    {
                        rb.AddTorque(torque, ForceMode.Impulse);
                    }
                }
            }
        }
    }
}
