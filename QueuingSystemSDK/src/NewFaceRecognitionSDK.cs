/*
 * Declares the frame stage enum, numbered from Waiting at 0, and three face recognizer kinds.
 */
using QueuingSystemSDK;
using QueuingSystemSDK.Utils;


namespace QueuingSystemSDK
{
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
