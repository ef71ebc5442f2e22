/*
 * Models a screen area that holds an image and a line of text, and paints both onto a caller's
 * Graphics. The image is stretched to the rectangle and drawn first, so the text lies on top of
 * it.
 */
using System;
using System.Drawing;

namespace QueuingSystemSDK
{
    public class ShowArea
    {
        public Image image;
        public Rectangle rectangle;
        public string text;
        public ShowArea()
        {
        }
        public ShowArea(Image image, Rectangle rectangle)
        {
            this.image = image;
            this.rectangle = rectangle;
        }
        /// <summary>
        /// 在指定的矩形区域绘制图片和文本
        /// </summary>
        /// <param name="g">画图面板</param>
        /// <param name="X">横坐标</param>
        /// <param name="Y">纵坐标</param>
        public void Draw(Graphics g,int X=0,int Y=0)
        {
            if (image != null)
                g.DrawImage(image, rectangle);
            if (!string.IsNullOrEmpty(text))
            {
                // Text starts 40% of the width in from the left and 30 pixels below the top. A
                // rectangle at (100,50), 200 wide, puts the text at (180,80).
                Font font = new Font("微软雅黑", 20f);
                //使文字显示的比较平滑
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                //写字 字体 颜色 坐标
                g.DrawString(text, font, Brushes.White, rectangle.X + Convert.ToInt32(rectangle.Width * 0.40), (rectangle.Y + 30));
            }
        }
    }
}
