/*
 * Camera discovery and capture on Emgu CV. LoadCameras probes device indices 0 to 9 and keeps
 * those that open. FaceHelper.Detect opens the camera in CameraManager.SelectedCamera on each call
 * and returns one frame as a bitmap. IsCameraCanceled is a shared flag that the comparison loop
 * checks so it can abandon its work.
 */
using System.Collections.Generic;
using System.Drawing;
using Emgu.CV;

namespace TicketClient.WPF
{
    /// <summary>
    /// 摄像头（序号与名称，存于 camera.ini）
    /// </summary>
    public class CameraDevice
    {
        public int Index { get; set; }
        public string Name { get; set; }
    }

    public static class CameraManager
    {
        /// <summary>
        /// 托盘菜单选择的摄像头序号
        /// </summary>
        public static int SelectedCamera = 0;
        /// <summary>
        /// 返回首页时置位，正在进行的比对结果被丢弃
        /// </summary>
        public static bool IsCameraCanceled = false;
        private const int MaxCameras = 10;

        /// <summary>
        /// 能打开的摄像头
        /// </summary>
        public static List<CameraDevice> LoadCameras()
        {
            List<CameraDevice> list = new List<CameraDevice>();
            for (int i = 0; i < MaxCameras; i++)
            {
                // Each probe opens and disposes its own capture, so no device stays held after the
                // list is built.
                using (VideoCapture capture = new VideoCapture(i))
                {
                    if (capture.IsOpened)
                    {
                        list.Add(new CameraDevice() { Index = i, Name = "摄像头" + i });
                    }
                }
            }
            return list;
        }
    }

    /// <summary>
    /// 比对用的人像
    /// </summary>
    public class DetectedFace
    {
        public Bitmap BestFace { get; set; }
    }

    /// <summary>
    /// 从选定的摄像头取一帧作为人像（人脸与证件照的比对由实名接口完成）
    /// </summary>
    public class FaceHelper
    {
        /// <summary>
        /// 摄像头没有画面时为 null
        /// </summary>
        public DetectedFace Detect()
        {
            using (VideoCapture capture = new VideoCapture(CameraManager.SelectedCamera))
            {
                // A camera that cannot be opened, or that returns no frame, makes Detect return
                // null; callers must accept that.
                Mat frame = capture.IsOpened ? capture.QueryFrame() : null;
                return frame == null ? null : new DetectedFace() { BestFace = frame.Bitmap };
            }
        }
    }
}
