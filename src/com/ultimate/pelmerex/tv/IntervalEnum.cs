namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// Hours between guide updates, stored as-is in the update-interval pref.
    /// </summary>
    public enum IntervalEnum
    {
        Disabled = 0,
        OneHour = 1,
        ThreeHours = 3,
        SixHours = 6,
        TwelveHours = 12,
        TwentyFourHours = 24
    }
}
