namespace SolriTor.GUIProject.Manager
{
    /// <summary>
    /// Result codes of the project actions that return int.
    /// </summary>
    public static class ActionRst
    {
        public const int Success = 0;
    }
}
