/*
 * Holds an Emgu CV video capture and a public FaceHelper; nothing here uses either.
 */
using QueuingSystemSDK;
using Emgu.CV;

namespace TicketClient.WPF
{
    public class RealNameCheckManager
    {
        private Emgu.CV.VideoCapture capture;

        public FaceHelper faceHelper;
    }
}
