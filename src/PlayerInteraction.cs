/*
 * Keeps a list of Interactable colliders currently overlapping the player's trigger and acts on
 * the nearest one. Trigger enter and exit keep the list current. FixedUpdate fades the prompt and
 * places it above the closest entry. The interact input calls Interact on that same entry.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInteraction : MonoBehaviour
{
    [Header("References")]
    public Transform prompt;
    public CanvasGroup promptGroup;
    
    [Header("Values")]
    public Player player;

    InputMaster input;

    private void Start() 
    {
        player = GetComponentInParent<Player>();
        input = new InputMaster();
        input.Enable();
        input.Player.Interact.started += x =>
        {
            // Closest returns null for an empty list, so the press is ignored then.
            if(touching.Count == 0) return;
            Closest().Interact(this);
        };
    }

    void OnDestroy() => input?.Disable();

    List<Interactable> touching = new();
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.TryGetComponent(out Interactable i))
        {
            touching.Add(i);
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.TryGetComponent(out Interactable i))
        {
            touching.Remove(i);
        }
    }

    void FixedUpdate() 
    {
        promptGroup.DOFade(touching.Count == 0 ? 0 : 1, 0.15f);
        if(touching.Count == 0) return;

        var inte = Closest();
        // The prompt is raised above the target by that target's own GetDistance, in world units.
        prompt.transform.position = inte.GetObject().transform.position + (Vector3.up * inte.GetDistance());
    }

    Interactable Closest()
    {
        Interactable closest = null;
        float dist = float.MaxValue;
        // Linear scan by distance from this transform; on a tie the earlier entry is kept.
        touching.ForEach(x =>
        {
            var d = Vector2.Distance(transform.position, x.GetObject().transform.position);
            if(d < dist)
            {
                dist = d;
                closest = x;
            }
        });
        return closest;
    }
}
