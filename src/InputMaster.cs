using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, in the plain form of the class the Input System generates.
/// </summary>
public class InputMaster
{
    public PlayerActions Player = new();
    public UIActions UI = new();

    public class PlayerActions
    {
        public InputAction Move = new("Move"), Roll = new("Roll"), Run = new("Run"), Interact = new("Interact"), Attack = new("Attack");
    }

    public class UIActions
    {
        public InputAction ToggleDebug = new("ToggleDebug");
    }

    InputAction[] Actions => new[] { Player.Move, Player.Roll, Player.Run, Player.Interact, Player.Attack, UI.ToggleDebug };

    public void Enable() => System.Array.ForEach(Actions, a => a.Enable());
    public void Disable() => System.Array.ForEach(Actions, a => a.Disable());
}
