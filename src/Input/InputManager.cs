/*
 * Holds five named InputActions under Player, and Enable and Disable switch all five together.
 * Each property is created once per InputManager, so every read returns the same action object.
 * Session looks these up by property name to press, release, move and aim.
 */
using UnityEngine.InputSystem;

/// <summary> The player's input actions (in Unity generated from the game's input actions asset). </summary>
public class InputManager
{
    public PlayerActions Player { get; } = new PlayerActions();

    public InputBinding? bindingMask { get; set; }

    public class PlayerActions
    {
        public InputAction Action1 { get; } = new InputAction("Action1");
        public InputAction Action2 { get; } = new InputAction("Action2");
        public InputAction Action3 { get; } = new InputAction("Action3");
        public InputAction Move { get; } = new InputAction("Move");
        public InputAction Rotate { get; } = new InputAction("Rotate");

        public void Enable()
        {
            Action1.Enable();
            Action2.Enable();
            Action3.Enable();
            Move.Enable();
            Rotate.Enable();
        }

        public void Disable()
        {
            Action1.Disable();
            Action2.Disable();
            Action3.Disable();
            Move.Disable();
            Rotate.Disable();
        }
    }
}
