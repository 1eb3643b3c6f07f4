/*
 * Two-state flag whose True is 0 and False is 1, the reverse of bool's order.
 */
namespace SolriTor.PRIVEVIOWidget.Model
{
    public enum DFlag
    {
        True,
        False
    };
}
