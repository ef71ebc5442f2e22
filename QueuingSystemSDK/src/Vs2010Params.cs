/*
 * Holds connection settings, three index values, a text with its box and font settings, and a stop
 * method, all as plain properties. An instance can be built empty and filled through setters, or
 * built from a JSON string whose values are copied in.
 */
namespace QueuingSystemSDK
{
    public class Vs2010Params
    {
        public Vs2010Params()
        {
        }

        /// <summary>
        /// If the text deserializes to null, the first copy throws NullReferenceException.
        /// </summary>
        public Vs2010Params(string json)
        {
            // JSON is parsed into a temporary instance whose properties are copied one by one. A
            // property added to the class must also be copied here, or it keeps its default when
            // built from JSON.
            Vs2010Params param = JsonUtils.JsonDeserialize<Vs2010Params>(json);
            this.LocalPort = param.LocalPort;
            this.Host = param.Host;
            this.HostPort = param.HostPort;
            this.ChapterIndex = param.ChapterIndex;
            this.RegionIndex = param.RegionIndex;
            this.LeafIndex = param.LeafIndex;
            this.Text = param.Text;
            this.Top = param.Top;
            this.Left = param.Left;
            this.Width = param.Width;
            this.Height = param.Height;
            this.FontColor = param.FontColor;
            this.FontSize = param.FontSize;
            this.StopMethod = param.StopMethod;
        }
        public int LocalPort { get; set; }
        public string Host { get; set; }
        public int HostPort { get; set; }
        public int ChapterIndex { get; set; }
        public int RegionIndex { get; set; }
        public int LeafIndex { get; set; }
        public string Text { get; set; }
        public int Top { get; set; }
        public int Left { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// FontColor and FontSize are kept as strings, unlike the int layout values.
        /// </summary>
        public string FontColor { get; set; }
        public string FontSize { get; set; }
        public int StopMethod { get; set; }
    }
}
