using SolriTor.General;

namespace SolriTor.General
{
    public enum ICType : uint
    {
        PRIVEVIOBee3Pro,
        PRIVEVIOBee4,
        RTKSBee2,
        RTKBB2,
        PRIVEVIOBee2,
        /// <summary>
        /// Its value, 5, equals the number of members above it.
        /// </summary>
        RTKICNum
    }
}
