/*
 * Two package kinds, each with an explicitly assigned number.
 */
namespace com.ultimate.pelmerex.tv
{
    public enum PackageType
    {
        EuroAirSubcription = 1,
        SwissAir = 2
    }
}
