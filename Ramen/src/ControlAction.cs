using Ramen.Objects;

namespace Ramen
{
    /// <summary>
    /// Game actions read from the VirtualController by the menus.
    /// </summary>
    public static class ControlAction
    {
        /// <summary>The Start button: opens and closes the pause menu.</summary>
        public const int Start = PlayerEntity.Action_ToggleMenu;
    }
}
