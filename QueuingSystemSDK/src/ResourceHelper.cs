/*
 * Loads images: files under Resources in the program directory, remote images cached under
 * ConfigHelper's Cache folder, and QR codes drawn with QRCoder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using QRCoder;

namespace QueuingSystemSDK
{
    /// <summary>
    /// 图片资源：程序目录 Resources 下的文件、带本地缓存的远程图片、二维码
    /// </summary>
    public static class ResourceHelper
    {
        private static Image FromFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            // Reading all bytes first means the file itself is not kept open.
            using (var stream = new MemoryStream(File.ReadAllBytes(path)))
            {
                return new Bitmap(stream);
            }
        }

        public static Image LoadResources(string name)
        {
            return FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", name));
        }

        /// <summary>
        /// 先读缓存文件，没有（或 refresh 为 true）时下载并写入缓存
        /// </summary>
        public static Image LoadRemoteResources(string url, string cacheName, bool refresh)
        {
            string cache = ConfigHelper.GetPath(Path.Combine("Cache", cacheName));
            // refresh forces a new download over the cached copy. Download errors from WebClient
            // propagate to the caller.
            if (refresh || !File.Exists(cache))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(cache));
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, cache);
                }
            }
            return FromFile(cache);
        }

        public static Image QRCodeEncode(string text)
        {
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q))
            using (var code = new QRCode(data))
            {
                // ECC level Q can recover about a quarter of damaged codewords, and 4 is the pixel
                // size of each module.
                return code.GetGraphic(4);
            }
        }
    }
}
