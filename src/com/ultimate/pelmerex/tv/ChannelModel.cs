using SQLite;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// A channel in a group. In the favourites group the channel's id is negated.
    /// </summary>
    public class ChannelModel
    {
        [PrimaryKey]
        public int Id { get; set; }

        [Indexed]
        public int GroupId { get; set; }

        public int ChannelId { get; set; }

        public int Position { get; set; }

        public string Name { get; set; }

        public string Logo { get; set; }

        public string GetLogo()
        {
            return Logo;
        }
    }
}
