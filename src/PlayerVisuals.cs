/*
 * Wraps the player's Animator and SpriteRenderer so other components set animation state through
 * named methods. Awake caches the local components. Start reads movement and state from Player, so
 * SetMovement depends on Start having run.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerVisuals : MonoBehaviour
{
    Player player;
    PlayerMovement movement;
    PlayerStateManager state;

    SpriteRenderer sr;
    Animator anim;
    public Transform mousePos;

    void Awake() 
    {
        player = GetComponentInParent<Player>();
        anim = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();
    }

    void Start() 
    {
        movement = player.Movement;
        state = player.StateManager;
    }

    public void SetMovement(Vector2 dir)
    {
        anim.SetFloat("Move", (dir != Vector2.zero) ? 1 : 0);

        // While swimming the sprite faces its movement; otherwise it faces the side of the mouse
        // marker, flipping scale x over 0.15 s.
        if(state.swimming)
        {
            if(dir.x != 0)  transform.DOScaleX((dir.x > 0) ? 1 : -1, 0.15f);
        }
        else
            if(mousePos.localPosition.x != 0)  transform.DOScaleX((mousePos.localPosition.x > 0) ? 1 : -1, 0.15f);

        // Y keeps its last value when there is no vertical input, so the last vertical facing
        // remains.
        if(dir.y != 0)  anim.SetFloat("Y", dir.y);
    }

    public void SetSwim(bool swim) => anim.SetBool("Swim", swim);
    public void Dmg() => anim.SetTrigger("Damaged");
    public void Roll() => anim.SetTrigger("Roll");
    public void RollSPD(float speed) => anim.SetFloat("RollSPD", speed);
    public void Spawn() => anim.SetTrigger("Spawn");

    public void ShowRenderer(bool show) => sr.enabled = show;

    public void Trigger(string trig)
    {
        anim.SetTrigger(trig);
    }
}
