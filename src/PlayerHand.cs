/*
 * Each frame stores the unit direction from the hand to the mouse marker; DIR follows it only
 * between Rotate and StopRotating and otherwise keeps its last value.
 */
using UnityEngine;

public class PlayerHand : MonoBehaviour
{
    public Transform mousePos;
    public Vector3 dir, DIR;
    bool rotating;

    void Update()
    {
        dir = (mousePos.position - transform.position).normalized;
        if (rotating) DIR = dir;
    }

    public void Rotate() => rotating = true;
    public void StopRotating() => rotating = false;
}

public abstract class HandScript : MonoBehaviour
{
    public abstract void Interact();
}
