/*
 * Holds the game's eleven input actions in one array and offers them as the Player map. Enable and
 * Disable act on every action together, whether called on Controls or through a PlayerActions
 * value. A listener implements IPlayerActions and passes itself to SetCallbacks, which wires each
 * action's performed event to the matching method by array position.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, in the shape the Input System generates from its actions asset: one
/// map, Player. Moves and Fire are performed on press and on release, so each toggles a flag.
/// </summary>
public class Controls
{
    /// <summary>
    /// The order is fixed because SetCallbacks wires by position, so a[0] must stay MoveUp and
    /// a[10] Pause; Parry and ParryCancel share the right mouse button.
    /// </summary>
    readonly InputAction[] actions =
    {
        new InputAction("MoveUp", "<Keyboard>/w", true, true),
        new InputAction("MoveDown", "<Keyboard>/s", true, true),
        new InputAction("MoveLeft", "<Keyboard>/a", true, true),
        new InputAction("MoveRight", "<Keyboard>/d", true, true),
        new InputAction("Fire", "<Mouse>/leftButton", true, true),
        new InputAction("Dash", "<Keyboard>/space"),
        new InputAction("MovePointer", "<Mouse>/position"),
        new InputAction("Restart", "<Keyboard>/r"),
        new InputAction("Parry", "<Mouse>/rightButton"),
        new InputAction("ParryCancel", "<Mouse>/rightButton", false, true),
        new InputAction("Pause", "<Keyboard>/escape"),
    };

    /// <summary>
    /// Each read makes a new struct over this same object, so any copy enables, disables and wires
    /// the same actions.
    /// </summary>
    public PlayerActions Player => new PlayerActions(this);

    public void Enable()
    {
        foreach (InputAction action in actions)
            action.Enable();
    }

    public void Disable()
    {
        foreach (InputAction action in actions)
            action.Disable();
    }

    public struct PlayerActions
    {
        readonly Controls wrapper;

        public PlayerActions(Controls wrapper)
        {
            this.wrapper = wrapper;
        }

        public void Enable() => wrapper.Enable();
        public void Disable() => wrapper.Disable();

        /// <summary>
        /// Handlers are only added here, so calling this twice runs each callback twice per
        /// performance.
        /// </summary>
        public void SetCallbacks(IPlayerActions instance)
        {
            InputAction[] a = wrapper.actions;
            a[0].performed += instance.OnMoveUp;
            a[1].performed += instance.OnMoveDown;
            a[2].performed += instance.OnMoveLeft;
            a[3].performed += instance.OnMoveRight;
            a[4].performed += instance.OnFire;
            a[5].performed += instance.OnDash;
            a[6].performed += instance.OnMovePointer;
            a[7].performed += instance.OnRestart;
            a[8].performed += instance.OnParry;
            a[9].performed += instance.OnParryCancel;
            a[10].performed += instance.OnPause;
        }
    }

    public interface IPlayerActions
    {
        void OnMoveUp(InputAction.CallbackContext context);
        void OnMoveDown(InputAction.CallbackContext context);
        void OnMoveLeft(InputAction.CallbackContext context);
        void OnMoveRight(InputAction.CallbackContext context);
        void OnFire(InputAction.CallbackContext context);
        void OnDash(InputAction.CallbackContext context);
        void OnMovePointer(InputAction.CallbackContext context);
        void OnRestart(InputAction.CallbackContext context);
        void OnParry(InputAction.CallbackContext context);
        void OnParryCancel(InputAction.CallbackContext context);
        void OnPause(InputAction.CallbackContext context);
    }
}
