/*
 * Caches the TV flag on first call; as shown it is always false.
 */
using UnityEngine;

public class TvChecker
{
    private static bool? isTv;

    public static bool IsTv()
    {
        if (isTv == null)
        {
            isTv = false;
        }
        return (bool)isTv;
    }
}
