namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// A saved slideshow file that is shown twice as long.
    /// </summary>
    public class LongRssFeedModel
    {
        public string FilePath { get; set; }

        public LongRssFeedModel()
        {
        }

        public LongRssFeedModel(string filePath)
        {
            FilePath = filePath;
        }
    }
}
