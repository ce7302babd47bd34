using System;
using UnityEngine;

public class VoidPortalMenu : MonoBehaviour
{
    public static event Action OnClose;

    public void Open() => enabled = true;

    /// <summary>
    /// The close button: hides the menu and raises OnClose.
    /// </summary>
    public void Close()
    {
        enabled = false;
        OnClose?.Invoke();
    }
}
