/*
 * Moves the player's Rigidbody2D from input, multiplying tile speed, a run factor and an agility
 * bonus into velocity each physics step. Rolls, knockback and GOTO moves are DOTween tweens. While
 * any of them is active, or the player is frozen, dead or in the void, velocity is held at zero.
 * Init wires input, the void-menu event and the stat event once. Start or either Spawn overload
 * runs it, whichever comes first, and OnDestroy unhooks them.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Cinemachine;
using UnityEngine.InputSystem;

public class PlayerMovement : MonoBehaviour
{
    InputMaster input;
    Rigidbody2D rb;
    Collider2D col;
    CinemachineVirtualCamera vcam;

    Player player;
    PlayerVisuals visuals;
    PlayerStateManager state;

    Tween roll, knock, move;
    Action onClose, onStats;

    public const float SPEED = 3f;
    /// <summary>
    /// Static, so the last stick value is shared by all instances and also read by
    /// PlayerStateManager; it is only updated once spawned.
    /// </summary>
    public static Vector2 Movement;
    public bool spawnOnStart, spawnWithAnim;

    public float speedMulti = 1f;
    public float runMulti = 1.3f;

    [Space]
    [DisplayWithoutEdit] public bool running;
    [HideInInspector] public bool frozen, rolling;
    [DisplayWithoutEdit] public bool canRoll;
    [DisplayWithoutEdit] public bool spawned;
    [HideInInspector] public bool dead;
    [HideInInspector] public bool inVoid;

    void Start() 
    {
        if (!initialized) Init();
    }

    [DisplayWithoutEdit] public bool initialized;

    void Init()
    {
        player = GetComponent<Player>();
        visuals = player.Visuals;
        state = player.StateManager;
        visuals.ShowRenderer(false);

        rb = GetComponent<Rigidbody2D>();
        col = GetComponent<Collider2D>();
        vcam = FindObjectOfType<CinemachineVirtualCamera>();
        
        input = new InputMaster();
        input.Enable();
        input.Player.Move.performed += x => {
            if(!spawned) return;
            Movement = x.ReadValue<Vector2>();
        };
        input.Player.Roll.performed += _ => Roll();
        input.Player.Run.started += _ => running = true;
        input.Player.Run.canceled += _ => running = false;

        // Handlers are kept in fields so OnDestroy can remove the same delegates.
        VoidPortalMenu.OnClose += onClose = () =>
        {
            visuals.Trigger("Spawn");
            inVoid = false;
        };

        agility = Inventory.GetStat("Agility").Level;
        Inventory.UpdateStats += onStats = () => agility = Inventory.GetStat("Agility").Level;

        initialized = true;
        if(spawnOnStart) Spawn();
    }

    public void Spawn()
    {
        if(!initialized) Init();
        spawned = true;
        speedMulti = state.speedMulti;
        speedMulti = 1f;
        canRoll = true;

        // The spawn animation plays and the renderer hidden in Init is shown 0.2 s later.
        if(spawnWithAnim)
            this.DOAfter(() => 
            {
                visuals.Spawn();
                visuals.ShowRenderer(true);
            }, 0.2f);
    }

    public void Spawn(Vector2 pos)
    {
        if(!initialized) Init();
        // The virtual camera is placed on the new position at once, together with the transform.
        vcam.ForceCameraPosition(pos, Quaternion.identity);
        transform.position = pos;
        Spawn();
    }

    bool CanMove()
    {
        if(roll.IsActive() || knock.IsActive()) return false;
        if(move.IsActive()) return false;
        if(frozen) return false;
        if(dead) return false;
        if(inVoid) return false;
        return true;
    }

    [Space]
    [DisplayWithoutEdit]
    public int agility;
    [DisplayWithoutEdit]
    public float agilityValue;

    void FixedUpdate()
    {
        // Tile speed is only re-sampled while there is input, so standing still keeps the last
        // speedMulti.
        if(Movement != Vector2.zero)
        {
            state.CheckState();
            speedMulti = state.speedMulti;
        }

        if(!CanMove())
        {
            rb.velocity = Vector2.zero;
            return;
        }
    
        float runSPD = 1f;
        // Running has no effect while swimming.
        if(!state.swimming)
            if(running) runSPD = runMulti;

        // The agility level is scaled by 0.01 before easing, so level 100 feeds 1.0 into OutQuart;
        // the eased value is scaled by 0.8 and added to a base of 1.
        agilityValue = 1 + (EaseMethods.OutQuart(agility * 0.01f) * 0.8f);
        // Example: SPEED 3, tile multiplier 1, running 1.3 and agility factor 1 give speed 3.9
        // along Movement.
        rb.velocity = Movement * (SPEED * speedMulti * runSPD * agilityValue);

        visuals.SetSwim(state.swimming);
        visuals.SetMovement(Movement);
    }

    private void OnDisable() 
    {
    }

    void OnDestroy()
    {
        input?.Disable();
        VoidPortalMenu.OnClose -= onClose;
        Inventory.UpdateStats -= onStats;
    }

    /// <summary>
    /// Freezing clears velocity and the swim and move animator values immediately rather than on
    /// the next FixedUpdate.
    /// </summary>
    public void Freeze(bool freeze)
    {
        frozen = freeze;
        if(freeze)
        {
            rb.velocity = Vector2.zero;
            visuals.SetSwim(false);
            visuals.SetMovement(Vector2.zero);
        }
    }

    public void Knock(Vector2 dir, float strength)
    {
        dir *= strength;
        // Moves by dir times strength over 0.4 s, so a unit dir with strength 2 moves two units;
        // CanMove blocks input meanwhile.
        knock = rb.DOMove(rb.position + dir, 0.4f);
        knock.SetEase(Ease.OutQuart);
    }

    /// <summary>
    /// Rolls 1.6 times the current Movement over 0.5 s and is refused during knockback. With no
    /// input the position stays put, but the animation and cooldown still run. Another roll is
    /// allowed 0.5 s after the tween completes.
    /// </summary>
    void Roll()
    {
        if(!canRoll) return;
        if(knock.IsActive()) return;
        float time = 0.5f;

        visuals.Roll();
        canRoll = false;
        rolling = true;

        roll = rb.DOMove(rb.position + (Movement * 1.6f), time);
        roll.SetEase(Ease.Unset);

        roll.onComplete += () => this.DOAfter(() => {
            canRoll = true;
            rolling = false;
        }, 0.5f);
    }

    /// <summary>
    /// Tweens the transform rather than the rigidbody; CanMove is false while the tween is active,
    /// so FixedUpdate keeps velocity at zero until it ends.
    /// </summary>
    public void GOTO(Vector2 pos, float movelength, Action onComplete = null, string animTrigger = null)
    {
        if(animTrigger != null) visuals.Trigger(animTrigger);
        move = transform.DOMove(pos, movelength);
        move.onComplete += () =>
        {
            onComplete?.Invoke();
        };
    }
}
