using SQLite;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// One programme; Begin and End are Unix seconds.
    /// </summary>
    public class EpgModel
    {
        [Indexed]
        public int ChannelId { get; set; }

        public long Begin { get; set; }

        public long End { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }
    }
}
