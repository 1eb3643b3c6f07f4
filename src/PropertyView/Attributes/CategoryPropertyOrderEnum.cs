// ReSharper disable once CheckNamespace
namespace SolriTor.PropertyView.Attributes
{
    /// <summary>
    /// Describes ordering of properties inside category
    /// </summary>
    public enum CategoryPropertyOrderEnum
    {
        /// <summary>
        /// Alphabetical is 0, so an unset field of this type orders alphabetically.
        /// </summary>
        Alphabetical,
        Declaration,
    }
}
