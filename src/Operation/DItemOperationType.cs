/*
 * Four operation kinds: adding, removing, and changing a DItem's layer or parent.
 */
namespace SolriTor.Operation
{
    public enum DItemOperationType
    {
        AddDItem,
        RemoveDItem,
        ModifyDItemLayer,
        ModifyDItemParent
    }
}
