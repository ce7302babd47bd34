/*
 * Melee weapon in the player's hand. While attack input is held, Update keeps calling Interact,
 * which turns the hand and restarts the Hit animation unless it is already playing. HITPOINT
 * damages every IDamageable in a 0.7-radius circle placed 0.8 units ahead of the player along the
 * hand direction. STILLANIMSTART stops the hand rotating.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.InputSystem;

public class SwordScript : HandScript
{
    public DamageInfo damage;
    Player player;
    PlayerMovement mv;
    InputMaster input;
    /// <summary>
    /// Passed to OverlapCircleAll as the layer mask, so only colliders on these layers are hit.
    /// </summary>
    public LayerMask ignore;
    PlayerHand hand;

    Animator anim;
    public Transform playerT;

    public float spd;

    void Start() 
    {
        player = Player.Instance;
        mv = player.Movement;

        input = new InputMaster();
        input.Enable();
        input.Player.Attack.started += _ => interacting = true;
        input.Player.Attack.canceled += _ => interacting = false;

        hand = GetComponentInParent<PlayerHand>();

        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// The null check covers OnDisable and OnEnable running before Start creates the input.
    /// </summary>
    private void OnDisable() 
    {
        input?.Disable();
    }
    private void OnEnable() 
    {
        input?.Enable();
    }

    public void HITPOINT()
    {
        var hits = Physics2D.OverlapCircleAll(playerT.position + (hand.DIR * 0.8f), 0.7f, ignore);
        if(hits.Length != 0)
        {
            // The shared DamageInfo takes the current hand direction before each target is
            // damaged.
            damage.dir = hand.DIR;
            foreach(var hit in hits)
            if(hit.transform.TryGetComponent(out IDamageable d))
            {
                d.Damage(damage);
            }
        }
    }

    public override void Interact() 
    {
        if(mv.frozen) return;
        hand.Rotate();

        if(!anim.GetCurrentAnimatorStateInfo(0).IsName("Hit"))
        anim.Play("Hit", 0, 0f);

        anim.SetFloat("Spd", spd);
    }

    bool interacting;

    void Update()
    {
        if(interacting) Interact();
        // Dir moves toward -1 or 1 at 20 per second, so a full flip takes 0.1 s.
        anim.SetFloat("Dir", Mathf.MoveTowards(anim.GetFloat("Dir"), (hand.dir.x < 0f) ?-1f : 1f, 20f * Time.deltaTime));
    }

    public void STILLANIMSTART()
    {
        hand.StopRotating();
    }

    private void OnDrawGizmosSelected() 
    {
        if(!Application.isPlaying) return;
        Gizmos.color = Color.red;
        Gizmos.DrawRay(playerT.position, hand.dir * 2f);
    }
}
