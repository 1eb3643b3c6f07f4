namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Controls when the editor should be autoselected.
    /// </summary>
    public enum AutoSelectBehavior
    {
        /// <summary>
        /// Never autoselect, the user has to type the value or use the keypad.
        /// </summary>
        Never,
        /// <summary>
        /// Auto select when the editor gains focus.
        /// </summary>
        OnFocus,
    }
}
