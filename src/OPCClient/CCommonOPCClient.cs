/*
 * Routes all OPC access through one lock and keeps a single server connection, created when first
 * needed, along with one group and a cache of items keyed by full item ID. Read and Write both get
 * their item through GetItem, which connects on demand and refuses after three connection failures
 * in a row. Any read or write error goes through Fail, which counts it per connection and drops
 * the server, so the next call reconnects with an empty item cache.
 */
using System;
using System.Collections.Generic;
using CommonClassLib;
using OPCAutomation;

namespace OPCClient
{
    /// <summary>
    /// 经 OPC DA 自动化接口读写各S7连接的数据块。项名为 "S7:[S7连接]DB2,byteN,长度"，
    /// OPC服务器所在主机取自配置项 OPCServerNode。
    /// </summary>
    public static class CCommonOPCClient
    {
        const string ProgID = "OPC.SimaticNET";
        const int MaxConnectCount = 3;
        /// <summary>
        /// 连续连接失败的次数；达到3次后不再连接，直到“重新连接网络”（CStaticClass.ReConnect）清零
        /// </summary>
        public static int ConnectCount = 0;
        /// <summary>
        /// 各S7连接读写失败的次数，按连接名末尾的序号（PLCn 的 n，0..10，其它记在0）
        /// </summary>
        public static int[] ErrorCount = new int[11];

        static OPCServer server;
        static OPCGroup group;
        static Dictionary<string, OPCItem> items = new Dictionary<string, OPCItem>();
        static readonly object locker = new object();

        static OPCItem GetItem(string s7Connection, string item)
        {
            if (server == null)
            {
                // Refuses before trying once the failure count has reached 3; only resetting
                // ConnectCount lets connecting start again.
                if (ConnectCount >= MaxConnectCount)
                {
                    throw new Exception("连接OPC服务器已失败" + ConnectCount + "次，请重新连接网络");
                }
                try
                {
                    OPCServer s = new OPCServer();
                    s.Connect(ProgID, AppSettings.GetValue("OPCServerNode"));
                    group = s.OPCGroups.Add("WCS");
                    // Cached items belong to the old group, so the cache is cleared before the new
                    // server is published.
                    items.Clear();
                    server = s;
                    ConnectCount = 0;
                }
                catch
                {
                    // The count goes up and the exception still reaches Read or Write, which turn
                    // it into a failure result.
                    ConnectCount++;
                    throw;
                }
            }
            string id = "S7:[" + s7Connection + "]" + item;
            OPCItem it;
            if (!items.TryGetValue(id, out it))
            {
                // The client handle is the next free number, which is 1 for the first item after
                // each reconnect.
                it = group.OPCItems.AddItem(id, items.Count + 1);
                items.Add(id, it);
            }
            return it;
        }

        /// <summary>
        /// 读失败或写失败：计数，并断开服务器以便下次重新连接
        /// </summary>
        static string Fail(string s7Connection, string item, Exception ex)
        {
            // Walks back over trailing digits: "PLC3" gives 3, while "PLC12" gives 12, which
            // exceeds 10 and is counted at 0. A name with no trailing digits also lands at 0.
            int i = s7Connection.Length, n;
            while (i > 0 && char.IsDigit(s7Connection[i - 1])) i--;
            if (!int.TryParse(s7Connection.Substring(i), out n) || n > 10) n = 0;
            ErrorCount[n]++;
            if (server != null)
            {
                // Disconnect errors are ignored, since the server is discarded either way.
                try { server.Disconnect(); } catch { }
                server = null;
            }
            return "OPC读写" + s7Connection + "的" + item + "失败：" + ex.Message;
        }

        /// <summary>
        /// 读数据项，如 "DB2,byte0,64"；失败返回 null 并给出 error
        /// </summary>
        public static byte[] Read(string s7Connection, string item, out string error)
        {
            lock (locker)
            {
                try
                {
                    object value, quality, timeStamp;
                    GetItem(s7Connection, item).Read(2, out value, out quality, out timeStamp);//2：OPCDevice，从设备读
                    error = null;
                    // A value that is not a byte array makes the cast throw, and that is handled
                    // as a read failure.
                    return (byte[])value;
                }
                catch (Exception ex)
                {
                    error = Fail(s7Connection, item, ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 写数据项，值为 byte（如 "DB2,byte20"）或 byte[]（如 "DB1,byte10,18"）；失败返回 false 并给出 error
        /// </summary>
        public static bool Write(string s7Connection, string item, object value, out string error)
        {
            lock (locker)
            {
                try
                {
                    GetItem(s7Connection, item).Write(value);
                    error = null;
                    return true;
                }
                catch (Exception ex)
                {
                    error = Fail(s7Connection, item, ex);
                    return false;
                }
            }
        }
    }
}
