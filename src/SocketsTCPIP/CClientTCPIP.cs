/*
 * Holds one static TCP connection to the AGV server, shared by every caller. Send connects on
 * demand through InitClientTCPIP. A failed connect or send leaves the reason in TcpError. After
 * three failed connects in a row, every further connect is refused until TcpIPInitCount is set
 * back below 3 from outside.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace SocketsTCPIP
{
    /// <summary>
    /// 与AGV调度服务器通讯的TCP客户端。CListenAGVState 在 ClientSocket 上接收，指令和应答经 Send 发出
    /// </summary>
    public static class CClientTCPIP
    {
        const int MaxInitCount = 3;

        /// <summary>
        /// 与服务器的连接
        /// </summary>
        public static Socket ClientSocket;
        /// <summary>
        /// 已连接；断线后由使用者置为 false，以便重新初始化
        /// </summary>
        public static bool IfInit = false;
        /// <summary>
        /// 最近一次出错的原因
        /// </summary>
        public static string TcpError = "";
        /// <summary>
        /// 连续初始化失败的次数；达到3次后不再连接，直到“重新连接网络”（CStaticClass.ReConnect）清零
        /// </summary>
        public static int TcpIPInitCount = 0;

        /// <summary>
        /// 连接服务器，成功返回 true
        /// </summary>
        public static bool InitClientTCPIP(string RemoteIP, int RemotePort)
        {
            if (TcpIPInitCount >= MaxInitCount)
            {
                TcpError = "连接AGV服务器已失败" + TcpIPInitCount + "次，请重新连接网络";
                return false;
            }
            try
            {
                // Closes any previous socket before a new one is made, so a reconnect does not
                // leave the old one open.
                EndConnect();
                Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                s.Connect(IPAddress.Parse(RemoteIP), RemotePort);
                // ClientSocket is replaced only after Connect succeeds. If Connect fails,
                // ClientSocket still holds the old socket that was just closed.
                ClientSocket = s;
                IfInit = true;
                TcpIPInitCount = 0;
                return true;
            }
            catch (Exception ex)
            {
                // Example: three failures in a row bring the count to 3, and from then on every
                // call returns false without trying to connect.
                TcpIPInitCount++;
                TcpError = "CClientTCPIP.InitClientTCPIP:" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 向服务器发送数据，未连接时先连接；成功返回 true
        /// </summary>
        public static bool Send(string RemoteIP, int RemotePort, byte[] Data)
        {
            // While connecting is blocked, IfInit stays false, so every Send fails here without
            // touching the socket.
            if (!IfInit && !InitClientTCPIP(RemoteIP, RemotePort)) return false;
            try
            {
                ClientSocket.Send(Data);
                return true;
            }
            catch (Exception ex)
            {
                // Marks the link as down so that the next Send reconnects. The socket is not
                // closed here; InitClientTCPIP closes it before connecting again.
                IfInit = false;
                TcpError = "CClientTCPIP.Send:" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 关闭连接（阻塞在 ClientSocket.Receive 上的接收线程随之返回）
        /// </summary>
        public static void EndConnect()
        {
            IfInit = false;
            if (ClientSocket != null)
            {
                ClientSocket.Close();
            }
        }
    }
}
