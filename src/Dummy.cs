/*
 * A hit target whose health drops by each hit's damage, with no lower bound.
 */
using UnityEngine;

public class Dummy : MonoBehaviour, IDamageable
{
    public float health = 100f;

    public void Damage(DamageInfo info) => health -= info.damage;
}
