/*
 * Negative sentinel group ids, and a position, marking the favorites and all-channels groups.
 */
namespace com.ultimate.pelmerex.tv
{
    public class AppConstants
    {
        public static int FAVORITES_GROUP_ID = -1;
        public static int FAVORITES_GROUP_POSITION = -1;
        public static int ALL_GROUP_ID = -2;
    }
}
