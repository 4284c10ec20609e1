// STAND-IN for the AGV dispatch server, which cannot be had here. Listens where device 1001's row says
// (F_RemoteIP:F_RemotePort, given on the command line). Frames are 16-bit words, low byte first:
//   from WCS  [1, task, order, startX, startY, startZ, endX, endY, endZ]   task (SocketsTCPIP.CSendDeviceOrder)
//             [75, task, 0xFFFF]                                            acknowledgement of a finish (CListenAGVState)
//   to WCS    [75, task, 0]       task entered the queue, answered at once
//             [70, task, vehicle] task done, answered after a short run; one vehicle, number 1
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Hosts
{
    public class AgvStandIn
    {
        const int Vehicle = 1;
        readonly TcpListener listener;

        public AgvStandIn(IPEndPoint endPoint)
        {
            listener = new TcpListener(endPoint);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient c = listener.AcceptTcpClient();
                        new Thread(() => Serve(c)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        static int[] ReadWords(Stream s, int count)
        {
            byte[] b = new byte[count * 2];
            for (int n = 0, r; n < b.Length; n += r)
            {
                if ((r = s.Read(b, n, b.Length - n)) == 0) throw new EndOfStreamException();
            }
            int[] w = new int[count];
            for (int i = 0; i < count; i++) w[i] = b[2 * i] + (b[2 * i + 1] << 8);
            return w;
        }

        static void Answer(Stream s, int code, int task, int arg)
        {
            byte[] b = { (byte)code, (byte)(code >> 8), (byte)task, (byte)(task >> 8), (byte)arg, (byte)(arg >> 8) };
            lock (s) s.Write(b, 0, b.Length);
            Console.WriteLine("AGV答 [{0}, {1}, {2}]", code, task, arg);
        }

        void Serve(TcpClient c)
        {
            using (c)
            {
                Stream s = c.GetStream();
                try
                {
                    while (true)
                    {
                        int code = ReadWords(s, 1)[0];
                        if (code == 1)
                        {
                            int[] t = ReadWords(s, 8);
                            Console.WriteLine("AGV收到任务 {0}：指令{1} 起点{2},{3},{4} 终点{5},{6},{7}", t[0], t[1], t[2], t[3], t[4], t[5], t[6], t[7]);
                            Answer(s, 75, t[0], 0);
                            ThreadPool.QueueUserWorkItem(_ =>
                            {
                                Thread.Sleep(500);
                                try { Answer(s, 70, t[0], Vehicle); } catch (IOException) { } catch (ObjectDisposedException) { }
                            });
                        }
                        else
                        {
                            int[] t = ReadWords(s, 2);
                            Console.WriteLine(code == 75 ? "AGV收到完成应答 {1}" : "AGV收到未知帧 [{0}, {1}, {2}]", code, t[0], t[1]);
                        }
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }
    }
}
