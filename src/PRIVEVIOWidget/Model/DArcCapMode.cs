/*
 * Byte-backed arc cap styles butt, round and square, valued 0 to 2.
 */
namespace SolriTor.PRIVEVIOWidget.Model
{
    public enum DArcCapMode: byte
    {
        butt,
        round,
        square
    };
}
