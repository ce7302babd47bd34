/*
 * Shows a frames-per-second count on this object's TextMeshPro label, refreshed by a coroutine
 * every tenth of a second, and flips the label's visibility each time the ToggleDebug action
 * starts.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class FPSText : MonoBehaviour
{
    private InputMaster input;
    private TextMeshProUGUI text;
    bool open = false;

    private void Start()
    {
        input = new InputMaster();
        input.Enable();

        input.UI.ToggleDebug.started += x =>
        {
            open = !open;
            text.enabled = open;
        };

        text = GetComponent<TextMeshProUGUI>();
        StartCoroutine(UpdateFpsText());
    }

    void OnDestroy() => input?.Disable();

    IEnumerator UpdateFpsText()
    {
        while (true)
        {
            // Casting truncates, so a 0.016-second frame gives 62.5 and shows 62.
            text.text = $"{(int)(1f / Time.unscaledDeltaTime)}";
            yield return new WaitForSeconds(.1f);
        }
    }
}
