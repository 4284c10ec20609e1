/*
 * Connects to one networked RFID reader held in the static field rdr, sets antenna power, read
 * plan, fast background reading and the Gen2 session, then subscribes two event handlers.
 * OpenReader must succeed before SetParams, which uses rdr directly. Each tag batch goes through
 * OnTagsRead, which adds every EPC not already present to the shared static list tags. Reader
 * errors only reach debug output.
 */
using ModuleTech;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ControlSystem
{
    public class CRfidHelper
    {
        public static Reader rdr;

        //初始化读写器
        public static bool OpenReader()
        {
            // Reopening replaces the earlier connection, which is disconnected and cleared first,
            // so if Create then fails rdr stays null.
            if (rdr != null)
            {
                rdr.Disconnect();
                rdr = null;
            }

            // The same count sizes the reader in Create and the power table below, one entry per
            // antenna numbered 1 to 16.
            int antCount = 16;

            try
            {
                rdr = Reader.Create(CommonClassLib.AppSettings.GetValue("RfidReaderIP"), Region.PRC, antCount);
            }
            catch (Exception ex)
            {
                return false;
            }

            // maxPower is used only as the write power; every antenna gets the same fixed read
            // power.
            ushort maxPower = Convert.ToUInt16(rdr.ParamGet("RfPowerMax"));//dBm

            AntPower[] powers = new AntPower[antCount];

            for (int i = 0; i < antCount; i++)
            {
                powers[i].AntId = (byte)(i + 1);
                powers[i].ReadPower = ((ushort)(3300));
                powers[i].WritePower = maxPower ;
            }
            rdr.ParamSet("AntPowerConf", powers);
            // Only GEN2 tags are inventoried, and the plan is given the single-element array {5}.
            rdr.ParamSet("ReadPlan", new SimpleReadPlan(TagProtocol.GEN2, new int[] { 5 }));

            // 设置
            var backReadOption = new BackReadOption();
            // Of the fast-read metadata, only the antenna ID is requested; count, RSSI, timestamp,
            // frequency and embedded data are off.
            var frtMetaData = new BackReadOption.FastReadTagMetaData();
            //检出速度高则需要设置为快速盘点模式//读取一个标签的返回时间在20-50ms之间的属于检出速度较高的场合
            backReadOption.IsFastRead = true;
            frtMetaData.IsAntennaID = true;
            frtMetaData.IsReadCnt = false;
            frtMetaData.IsRSSI = false;
            frtMetaData.IsTimestamp = false;
            frtMetaData.IsFrequency = false;
            frtMetaData.IsEmdData = false;
            frtMetaData.IsRFU = false;
            //快速盘点模式下快速盘点模式的占空比，取值范围0-90，
            //0表示采用系统默认的最佳占空比来盘点标签，自定义模式下取值（0-90）表示自定义的占空比。
            //设置为0外的其他值表示自定义盘点的占空比,取值范围0-90
            backReadOption.FastReadDutyRation = 0;
            backReadOption.FRTMetadata = frtMetaData;

            var bantiCollision = new Ex10FastModeParams();
            rdr.ParamSet("BackReadOption", backReadOption);

            rdr.ParamSet("Ex10FastModeParams", bantiCollision);

            // Handlers are attached only after all parameters are set, and each OpenReader call
            // attaches them to the new rdr instance.
            rdr.ReadException += new EventHandler<Reader.ReadExceptionEventArgs>(OnReaderException);
            rdr.TagsRead += new EventHandler<Reader.TagsReadEventArgs>(OnTagsRead);

            // OpenReader leaves the session at S1; SetParams later switches it to S0.
            rdr.ParamSet("Gen2Session", Gen2.Session.S1);

            return true;
        }
        public static void SetParams()
        {
            rdr.ParamSet("EmbededCmdOfInventory", null);
            rdr.ParamSet("AccessPassword", 0u);
            rdr.ParamSet("Gen2Session", Gen2.Session.S0);
        }
        public static List<string> tags = new List<string>();
        private static void OnTagsRead(object sender, Reader.TagsReadEventArgs tagsArgs)
        {
            try
            {
                var source = (Reader)sender;
                foreach (var data in tagsArgs.Tags)
                {
                    // Removing spaces makes one EPC compare equal however the reader spaces it;
                    // the linear search scans the whole list for each tag.
                    var epc = data.EPCString.Replace(" ", "");
                    var s = tags.FirstOrDefault(t => t == epc);
                    if (s == null)
                    {
                        tags.Add(epc);
                        Console.WriteLine(epc);
                    }
                }
            }
            catch (Exception es)
            {
            }


        }
        /// <summary>
        /// 读写器异常时调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="expArgs"></param>
        private static void OnReaderException(object sender, Reader.ReadExceptionEventArgs expArgs)
        {
            var source = (Reader)sender;
            var message = source.Address + "--异常信息:" + expArgs.ReaderException;
            Debug.WriteLine(message);
        }
    }
}
