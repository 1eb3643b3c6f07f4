/*
 * Two operation kinds on a DSelectorItem: adding (0) and removing (1).
 */
namespace SolriTor.Operation
{
    public enum DSelectorItemOperationType
    {
        AddDSelectorItem,
        RemoveDSelectorItem
    }
}
