// Stands in for Emgu.CV.VideoCapture: a camera whose frames come from an image file.
// Camera n reads the file named by the environment variable EMGU_CAMERA_<n> (default camera<n>.jpg in the
// working directory); the file is read again for every frame, so replacing it changes what the camera sees.
using System;
using System.Drawing;
using System.IO;

namespace Emgu.CV
{
    public class VideoCapture : IDisposable
    {
        private readonly string file;

        public VideoCapture(int camIndex)
        {
            file = Environment.GetEnvironmentVariable("EMGU_CAMERA_" + camIndex) ?? ("camera" + camIndex + ".jpg");
        }

        public bool IsOpened
        {
            get { return File.Exists(file); }
        }

        /// <summary>
        /// The next frame, or null when the camera has none.
        /// </summary>
        public Mat QueryFrame()
        {
            if (!IsOpened)
            {
                return null;
            }
            using (Bitmap image = new Bitmap(file))
            {
                return new Mat(new Bitmap(image));
            }
        }

        public void Dispose()
        {
        }
    }
}
