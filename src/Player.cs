/*
 * Awake points Instance at this player and caches its movement, state manager and visuals, the
 * visuals from itself or a child; before Awake they are null.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public static Player Instance { get; private set; }

    public PlayerMovement Movement { get; private set; }
    public PlayerStateManager StateManager { get; private set; }
    public PlayerVisuals Visuals { get; private set; }

    void Awake()
    {
        Instance = this;
        Movement = GetComponent<PlayerMovement>();
        StateManager = GetComponent<PlayerStateManager>();
        Visuals = GetComponentInChildren<PlayerVisuals>();
    }
}
