using UnityEngine;

public interface Interactable
{
    void Interact(PlayerInteraction player);
    GameObject GetObject();
    /// <summary>
    /// How far above the object the prompt is shown.
    /// </summary>
    float GetDistance();
}
