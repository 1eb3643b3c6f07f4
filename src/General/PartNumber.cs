/*
 * Part numbers in which Unknown is -1, so the named entries count from zero and Number has the
 * value 5.
 */
namespace SolriTor.General
{
    public enum PartNumber
    {
        Unknown = -1,
        RTL8772F,
        RTL8762G,
        RTL8762D,
        RTL8763E,
        RTL8772G,
        Number
    }
}
