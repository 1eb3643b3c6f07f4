namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Describes when an editor is active to respond on a <see cref="System.Windows.Input.Mouse.MouseWheel"/> event.
    /// </summary>
    public enum MouseWheelActiveTrigger
    {
        /// <summary>
        /// The editor is active when focused and MouseOver is true.
        /// </summary>
        Focused,
        /// <summary>
        /// The editor is active when focused or MouseOver is true.
        /// </summary>
        FocusedMouseOver,
        /// <summary>
        /// The editor is active when MouseOver is true.
        /// </summary>
        MouseOver,
        /// <summary>
        /// The editor is disbled when never active.
        /// </summary>
        Disabled
    }
}
