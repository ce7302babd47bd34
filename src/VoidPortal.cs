/*
 * Interacting marks the player as in the void and opens the portal menu; the prompt sits one unit
 * above.
 */
using UnityEngine;

public class VoidPortal : MonoBehaviour, Interactable
{
    public VoidPortalMenu menu;

    public void Interact(PlayerInteraction player)
    {
        player.player.Movement.inVoid = true;
        menu.Open();
    }

    public GameObject GetObject() => gameObject;
    public float GetDistance() => 1f;
}
