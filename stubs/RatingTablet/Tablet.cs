// Stands in for the counter's rating tablet: reads the frames SocketByteUtil writes (08 08 08 08, msgId, cmd,
// timeStamp, dataLen, big-endian; then the JSON of SocketMsg + "\n", or a chunk of a JPEG for printScreen),
// answers {"ErrCode":..,"MsgId":..,"Msg":..} + 0x00 and, on an evaluate, sends the rating (cmdId 2) afterwards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RatingTablet
{
    /// <summary>One message as the tablet got it: the JSON, or the reassembled screen JPEG (printScreen,
    /// captureScreen).</summary>
    public class Frame
    {
        public byte Cmd;
        public short MsgId;
        public JObject Message;
        public byte[] Screen;
    }

    public class Tablet : IDisposable
    {
        public const byte PrintScreen = 0, Evaluate = 1, EvaluateEnd = 2, HeartBeats = 7, CaptureScreen = 6, Init = 255;
        private const int HeadLen = 15, ChunkLen = 1024 * 1024 - HeadLen;

        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly List<Frame> frames = new List<Frame>();

        /// <summary>The rating the person at the counter gives on each evaluate.</summary>
        public int Grade = 5;
        /// <summary>How long the rating takes after the evaluate request was acknowledged.</summary>
        public int RatingDelay = 500;
        public event Action<Frame> Received;

        public Tablet(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            listener.Start();
            Accept();
        }

        private async void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    lock (clients) { clients.Add(client); }
                    Serve(client);
                }
            }
            catch (Exception) { }
        }

        private async void Serve(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            Dictionary<short, MemoryStream> screens = new Dictionary<short, MemoryStream>();
            Dictionary<short, int> chunks = new Dictionary<short, int>();
            try
            {
                while (true)
                {
                    byte[] head = await Read(stream, HeadLen);
                    if (head[0] != 8 || head[1] != 8 || head[2] != 8 || head[3] != 8)
                        throw new InvalidDataException("no frame starter");
                    Frame frame = new Frame { MsgId = (short)Number(head, 4, 2), Cmd = head[6] };
                    int dataLen = (int)Number(head, 11, 4);
                    if (frame.Cmd == PrintScreen)
                    {
                        // Every chunk of a screen carries the whole size; chunks are at most 1 MiB with the head.
                        if (!screens.TryGetValue(frame.MsgId, out MemoryStream screen))
                        {
                            screens[frame.MsgId] = screen = new MemoryStream();
                            chunks[frame.MsgId] = 0;
                        }
                        byte[] chunk = await Read(stream, Math.Min(dataLen - (int)screen.Length, ChunkLen));
                        screen.Write(chunk, 0, chunk.Length);
                        chunks[frame.MsgId]++;
                        if (screen.Length < dataLen)
                            continue;
                        frame.Screen = screen.ToArray();
                        screens.Remove(frame.MsgId);
                        Record(frame);
                        // The client waits for an answer only on the last chunk of a screen sent in several.
                        if (chunks[frame.MsgId] > 1)
                            await Reply(stream, frame.MsgId, 0, "ok");
                        continue;
                    }
                    frame.Message = JObject.Parse(Encoding.UTF8.GetString(await Read(stream, dataLen)));
                    string screenText = (string)frame.Message.SelectToken("msg.screen");
                    if (screenText != null)
                        frame.Screen = Convert.FromBase64String(screenText.Substring(screenText.IndexOf(',') + 1));
                    Record(frame);
                    if (frame.Cmd == HeartBeats)
                        continue;
                    // Without a name the tablet has nobody to show to the taxpayer.
                    if (frame.Cmd == Init && string.IsNullOrEmpty((string)frame.Message.SelectToken("msg.person.name")))
                    {
                        await Reply(stream, frame.MsgId, 1, "缺少人员姓名");
                        continue;
                    }
                    await Reply(stream, frame.MsgId, 0, "ok");
                    if (frame.Cmd == Evaluate)
                    {
                        await Task.Delay(RatingDelay);
                        JObject rating = (JObject)frame.Message.DeepClone();
                        rating["cmdId"] = EvaluateEnd;
                        rating["msg"]["ticketinfo"]["grade"] = Grade;
                        await Send(stream, rating);
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                client.Close();
                lock (clients) { clients.Remove(client); }
            }
        }

        private static async Task<byte[]> Read(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int got = 0, n; got < count; got += n)
            {
                n = await stream.ReadAsync(buffer, got, count - got);
                if (n == 0)
                    throw new EndOfStreamException();
            }
            return buffer;
        }

        private static long Number(byte[] bytes, int offset, int size)
        {
            long value = 0;
            for (int i = 0; i < size; i++)
                value = (value << 8) | bytes[offset + i];
            return value;
        }

        private static Task Reply(NetworkStream stream, short msgId, int errCode, string msg)
        {
            return Send(stream, new JObject(new JProperty("ErrCode", errCode), new JProperty("MsgId", msgId), new JProperty("Msg", msg)));
        }

        /// <summary>The client reads answers as ASCII up to a 0x00, so other characters go out as \u escapes.</summary>
        private static Task Send(NetworkStream stream, JObject json)
        {
            string text = JsonConvert.SerializeObject(json, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
            byte[] bytes = Encoding.ASCII.GetBytes(text + "\0");
            return stream.WriteAsync(bytes, 0, bytes.Length);
        }

        private void Record(Frame frame)
        {
            lock (frames)
            {
                frames.Add(frame);
                Monitor.PulseAll(frames);
            }
            Received?.Invoke(frame);
        }

        /// <summary>The first frame of this command since the last Clear, waiting for it up to timeout ms.</summary>
        public Frame WaitFor(byte cmd, int timeout = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            lock (frames)
            {
                Frame found;
                TimeSpan left;
                while ((found = frames.Find(f => f.Cmd == cmd)) == null && (left = end - DateTime.Now) > TimeSpan.Zero)
                    Monitor.Wait(frames, left);
                return found;
            }
        }

        public void Clear()
        {
            lock (frames) { frames.Clear(); }
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
            {
                clients.ForEach(c => c.Close());
                clients.Clear();
            }
        }
    }
}
