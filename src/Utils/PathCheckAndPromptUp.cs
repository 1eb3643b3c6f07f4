namespace SolriTor.Utils
{
    /// <summary>
    /// Result of the PathCheckValidation checks, which return their codes as int.
    /// </summary>
    public static class PathCheckAndPromptUp
    {
        /// <summary>
        /// The Success value of PathCheckRst and FolderCheckRst.
        /// </summary>
        public const int CheckSuccess = 0;
    }
}
