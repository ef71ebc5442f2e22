using QueuingSystemSDK;
using QueuingSystemSDK.Resources;
using QueuingSystemSDK.Utils;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Face;
using Emgu.CV.Structure;
using QueuingSystemSDK.Models.mySql;

namespace QueuingSystemSDK
{
    /// <summary>
    /// The values follow one another from 0, so their order matters wherever the numbers are stored
    /// or compared.
    /// </summary>
    public enum FrameMode {
        Waiting = 0,
        Entered,
        Making,
        Online,
        Changeing,
        Verifying
    }

    public enum FaceRecognizerType { EigenFaceRecognizer,FisherFaceRecognizer,LBPHFaceRecognizer }
}
