/*
 * An SQLite row for a channel group, keyed by Id, with its position, name and logo.
 */
using SQLite;

namespace com.ultimate.pelmerex.tv
{
    public class GroupModel
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int Position { get; set; }

        public string Name { get; set; }

        public string Logo { get; set; }
    }
}
