// Stands in for Emgu.CV.Mat: one camera frame held as a bitmap.
using System;
using System.Drawing;

namespace Emgu.CV
{
    public class Mat : IDisposable
    {
        public Mat(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; private set; }

        public void Dispose()
        {
            Bitmap.Dispose();
        }
    }
}
