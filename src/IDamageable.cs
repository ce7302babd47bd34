/*
 * A hit's amount and direction, and the interface for taking one.
 */
using UnityEngine;

[System.Serializable]
public class DamageInfo
{
    public float damage;
    public Vector3 dir;
}

public interface IDamageable
{
    void Damage(DamageInfo info);
}
