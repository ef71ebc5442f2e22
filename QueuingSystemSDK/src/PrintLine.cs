/*
 * Holds one printable line: text with a font size or an image with a width, with type recording
 * which constructor built it.
 */
using System.Drawing.Printing;
using System.Drawing;

namespace QueuingSystemSDK
{
    public class PrintLine
    {
        public string text;
        public Image image;
        public float width;
        public PrintLineType type;
        public float fontsize;
        public PrintLine(string text,int fontsize=15)
        {
            this.text = text;
            this.fontsize = fontsize;
            this.type = PrintLineType.Text;
        }
        /// <summary>
        /// The int width is stored as a float; text and fontsize stay unset, so readers should
        /// branch on type.
        /// </summary>
        public PrintLine(Image image,int width)
        {
            this.type = PrintLineType.Image;
            this.image = image;
            this.width = width;
        }
    }
}
