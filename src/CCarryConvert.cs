/*
 * Static helpers of two kinds: radix and byte conversions built on Convert, and a dated
 * communication log kept as numbered text files. WriteDarkCasket formats one record line and
 * passes it to WriteCommLog. WriteCommLog fills the files date+01.log to date+99.log in a
 * DarkCasket folder, moving to the next number when a file grows past the DarkCasketSize setting.
 * ReadCommLog joins a day's files back together, and NeatenDarkCasket deletes the files of days at
 * or beyond DarkCasketDays. Every log method finds the folder the same way.
 */
using System;
using System.IO;
using System.Reflection;
using System.Configuration;

namespace ControlSystem
{
    /// <summary>
    /// CarryConvert________________________CCarryConvert ，进制转换器
    /// </summary>
    public static class CCarryConvert
    {
        /// <summary>
        /// byte进制转换成16进制
        /// </summary>
        /// <param name="dec">10进制的byte整数值</param>
        /// <returns>16进制的字符串值</returns>
        public static String DecimalToHex(Byte dec) {
            // Lowercase digits with no padding: 10 gives "a" and 255 gives "ff".
            return Convert.ToString(dec, 16);
        }

        /// <summary>
        /// 10进制转换为16进制
        /// </summary>
        /// <param name="dec">10进制数</param>
        /// <returns>16进制字符串</returns>
        public static String DecimalToHex(int dec) {
            // Negative values come out as 32-bit two's complement, so -1 gives "ffffffff".
            // Positive values are unpadded lowercase, so 4660 gives "1234".
            return Convert.ToString(dec, 16);
        }

        /// <summary>
        /// 10进制转换为8进制
        /// </summary>
        /// <param name="dec">10进制数</param>
        /// <returns>8进制字符串</returns>
        public static String DecimalToOct(Byte dec) {
            // 8 gives "10" and 255 gives "377".
            return Convert.ToString(dec, 8);
        }

        /// <summary>
        /// 2进制转换为10进制
        /// </summary>
        /// <param name="bin">2进制</param>
        /// <returns>10进制</returns>
        public static int BinToDecimal(string bin)
        {
            // "101" gives 5. A 32-digit string starting with 1 comes back negative, and any digit
            // other than 0 or 1 throws FormatException.
            return Convert.ToInt32(bin, 2);
        }

        /// <summary>
        /// 将一个int类型的值进行八进制转换
        /// </summary>
        /// <param name="Oct">8进制字符串</param>
        /// <returns>10进制</returns>
        public static int OctToDecimal(string Oct)
        {
            // "17" gives 15, and a digit 8 or 9 throws FormatException.
            return Convert.ToInt32(Oct, 8);
        }

        /// <summary>
        /// 将16进制转换为10进制
        /// </summary>
        /// <param name="hex">16进制</param>
        /// <returns>10进制</returns>
        public static Int32 HexToDecimal(string hex)
        {
            // Accepts an optional 0x prefix and either letter case. "ffffffff" returns -1, because
            // eight digits fill all 32 bits.
            return Convert.ToInt32(hex, 16);
        }
        /// <summary>
        /// 16进制转换为Byte
        /// </summary>
        /// <param name="hex">16进制字符串</param>
        /// <returns>8位Byte类型(不带符号)的整数值</returns>
        public static Byte HexToByte(string hex) {
            // "ff" gives 255; a value above that, such as "100", throws OverflowException.
            return Convert.ToByte(hex, 16);
        }

        /// <summary>
        /// 从Integer中得到某个指定位上的那个bit值
        /// </summary>
        /// <param name="Int">Integer整数</param>
        /// <param name="bitno">bit位编号</param>
        /// <returns>Byte值0或1</returns>
        public static Byte GetBitFromInteger(int Int, int bitno)
        {
            // Builds a mask with only bit bitno set and checks whether it survives the AND. For
            // Int 5 (binary 101), bitno 2 gives mask 4 and returns 1, while bitno 1 gives mask 2
            // and returns 0. C# uses only the low five bits of an int shift count, so bitno 32
            // tests bit 0.
            if ((Int & (1 << bitno)) == (1 << bitno)) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 将16位整数值 分解成byte[2]用于发送Socket数据
        /// </summary>
        /// <param name="_int16"></param>
        /// <returns></returns>
        public static Byte[] GetByteFromInt16(int _int16)
        {
            //将整数高低位分解开
            Char[] CharArray = new Char[] { '.' };
            String[] ArrayVector;
            Byte[] _bytes = new Byte[2];
            // The high byte comes from the decimal text of _int16 >> 8, keeping the part before
            // any '.'. For 4660 (0x1234) that text is "18", so the result is {18, 52}, high byte
            // first. Inputs above 65535 or below 0 give a high part outside 0..255, and
            // Convert.ToByte throws OverflowException.
            ArrayVector = Convert.ToString(_int16 >> 8).Split(CharArray);

            _bytes[0] =Convert.ToByte(ArrayVector[0]);
            // Masking with 255 keeps only the low eight bits, so this conversion cannot overflow.
            _bytes[1] = Convert.ToByte(_int16 & 255);
            return _bytes;
         }

        /// <summary>
        /// 将包含16位整数值的byte[2]解析成整数
        /// </summary>
        /// <param name="_bytes"></param>
        /// <returns></returns>
        public static UInt16 GetInt16FromBytes(Byte[] _bytes)
        {
            // Reads _bytes[0] as the high byte, matching GetByteFromInt16: {18, 52} gives 52 +
            // 18*256 = 4660. The sum is at most 65535, so it always fits a UInt16; an array
            // shorter than two throws IndexOutOfRangeException.
            return Convert.ToUInt16(_bytes[1] + _bytes[0] * 256);
       }

        /// <summary>
        /// 读取与指定日期相关的所有通讯记录
        /// </summary>
        /// <param name="mydate">指定日期:2004-12-18</param>
        /// <returns>与指定日期相关的所有通讯记录</returns>
        public static string ReadCommLog(string mydate)
        {
            //获得当前目录
            string darkcasketdir;
            // GetName().ToString() is the assembly display name, not a path. GetFullPath therefore
            // treats it as a file name relative to the current working directory, and
            // GetDirectoryName then yields that working directory. The write and cleanup methods
            // build the folder path in the same way.
            darkcasketdir = Path.GetFullPath(Assembly.GetExecutingAssembly().GetName().ToString());
            darkcasketdir = Path.GetDirectoryName(darkcasketdir);

            //连接当前目录和DarkCasket的完整路径
            darkcasketdir = Path.Combine(darkcasketdir, "DarkCasket");
            mydate = mydate.Replace('/', '-');//日期中的'/'会被当作路径分隔符
            // The day's records are in the files WriteCommLog writes, date+01 to date+99, read in
            // turn; a day without files gives "".
            string records = "";
            for (int i = 1; i <= 99; i++)
            {
                string file = Path.Combine(darkcasketdir, mydate + i.ToString("00") + ".log");
                if (!File.Exists(file)) continue;
                // Each file begins with the header line written when it was created. The result
                // therefore holds one header per file found, in file-number order.
                using (StreamReader sr = new StreamReader(file))
                {
                    records += sr.ReadToEnd();
                }
            }
            return records;
        }

        /// <summary>
        /// 写DarkCasket方法_QReader影子 
        /// </summary>
        /// <param name="mydate">日期值</param>
        /// <param name="textline">文本值</param>
        /// <returns>是否写成功</returns>
        public static bool WriteCommLog(string mydate, string textline)
        {
            try {
                mydate = mydate.Replace('/', '-');//日期中的'/'会被当作路径分隔符
                //获得当前目录
                string darkcasketdir;
                darkcasketdir = Path.GetFullPath(Assembly.GetExecutingAssembly().GetName().ToString());
                darkcasketdir = Path.GetDirectoryName(darkcasketdir);

                //连接当前目录和DarkCasket的完整路径
                darkcasketdir = Path.Combine(darkcasketdir, "DarkCasket");

                //如果darkcaket文件夹不存在
                //创建文件夹,并创建文件
                if (!Directory.Exists(darkcasketdir)) {
                    // Created on the first write. Until then, ReadCommLog finds no files and
                    // returns "", and NeatenDarkCasket returns early.
                    Directory.CreateDirectory(darkcasketdir);
                }
                //创建文件
                String fileNo = String.Empty;
                String logFile = String.Empty;
                // Searches 01 to 99 in order for the first file that is either missing or not past
                // the size limit. A gap left by a deleted number is refilled before any later
                // number is used.
                for (int i = 1; i <= 99; i++) {
                    //如果文件编号在1-9间，则前面加0
                    if (i.ToString().Length < 2) {
                        fileNo = "0" + i.ToString();
                    }
                    else {
                        fileNo = i.ToString();
                    }

                    //文件起始屏蔽码
                    logFile = Path.Combine(darkcasketdir, mydate + fileNo + ".log");
                    //如果文件不存在
                    if (!File.Exists(logFile)) {
                        //创建一个文件
                        using (StreamWriter createWriter = File.CreateText(logFile)) {
                            // A new file gets the column header first, then the record.
                            createWriter.WriteLine("通讯时间**********接口类型**********命令**********地址/端口**********报文内容");
                            createWriter.WriteLine(textline);
                            createWriter.Close();
                            createWriter.Dispose();
                        }
                        return true;
                    }
                    FileInfo fi = new FileInfo(logFile);
                    AppSettingsReader ar = new AppSettingsReader();
                    // The limit is read from the application config for each existing file
                    // visited. If the DarkCasketSize key is missing this throws, and the catch
                    // below turns that into false. The first write for a new date creates 01
                    // before this line is reached, so it needs no setting.
                    long darkCasketSize = (long)ar.GetValue("DarkCasketSize", typeof(System.Int64));

                    // Only files larger than the limit are passed over, so a file exactly at the
                    // limit still takes another line. With a limit of 1000, a 1200-byte 01 and a
                    // 300-byte 02, the record goes to 02.
                    if (fi.Length > darkCasketSize) {
                        continue;
                    }
                    else {
                        using (StreamWriter appendWriter = File.AppendText(logFile)) {
                            appendWriter.WriteLine(textline);
                            appendWriter.Close();
                            appendWriter.Dispose();
                        }
                        return true;
                    }
                }

                //如果当前目录下已经有99个文件了，则全部删除，开始重新创建

                for (int i = 1; i <= 99; i++) {
                    if (i.ToString().Length < 2) {
                        fileNo = "0" + i.ToString();
                    }
                    else {
                        fileNo = i.ToString();
                    }
                    //文件起始屏蔽码
                    logFile = Path.Combine(darkcasketdir, mydate + fileNo + ".log");
                    //如果文件存在
                    if (File.Exists(logFile)) {
                        File.Delete(logFile);
                    }
                }

                //如果darkcaket文件夹下没有该日期的任何文件
                //创建文件,并写入
                logFile = Path.Combine(darkcasketdir, mydate + "01.log");
                // Reached only when all 99 numbers existed and each was over the limit. Every file
                // of that date has just been deleted, so that day's earlier records are gone and
                // numbering restarts at 01.
                using (StreamWriter tmp = File.CreateText(logFile)) {
                    tmp.WriteLine("通讯时间**********接口类型**********命令**********地址/端口**********报文内容");
                    tmp.WriteLine(textline);
                    tmp.Close();
                    tmp.Dispose();
                }
                return true;
            }
            catch {
                // Any failure, from the config read to file I/O, is reported as false rather than
                // thrown.
                return false;
            }

        }

        /// <summary>
        /// 写DarkCasket方法_QReader影子 
        /// </summary>
        /// <param name="DarkCasketFolder">影子文件夹名称</param>
        /// <param name="mydate">日期值</param>
        /// <param name="textline">文本值</param>
        /// <returns>是否写成功</returns>
        public static bool WriteCommLog(string DarkCasketFolder,string mydate, string textline)
        {
            try
            {
                mydate = mydate.Replace('/', '-');//日期中的'/'会被当作路径分隔符
                //获得当前目录
                string darkcasketdir;
                // The folder name is the prefix joined to "DarkCasket", so prefix "A" gives
                // ADarkCasket beside the plain folder. ReadCommLog and NeatenDarkCasket look only
                // in the plain DarkCasket folder.
                darkcasketdir = Path.GetFullPath(Assembly.GetExecutingAssembly().GetName().ToString());
                darkcasketdir = Path.GetDirectoryName(darkcasketdir);

                //连接当前目录和DarkCasket的完整路径
                darkcasketdir = Path.Combine(darkcasketdir, DarkCasketFolder + "DarkCasket");

                //如果darkcaket文件夹不存在
                //创建文件夹,并创建文件
                if (!Directory.Exists(darkcasketdir))
                {
                    Directory.CreateDirectory(darkcasketdir);
                }
                //创建文件
                String fileNo = String.Empty;
                String logFile = String.Empty;
                // The file choice is the same as in the other overload: the first missing or
                // not-oversized number from 01 to 99, with a full rollover once all are full.
                for (int i = 1; i <= 99; i++)
                {
                    //如果文件编号在1-9间，则前面加0
                    if (i.ToString().Length < 2)
                    {
                        fileNo = "0" + i.ToString();
                    }
                    else
                    {
                        fileNo = i.ToString();
                    }

                    //文件起始屏蔽码
                    logFile = Path.Combine(darkcasketdir, mydate + fileNo + ".log");
                    //如果文件不存在
                    if (!File.Exists(logFile))
                    {
                        //创建一个文件
                        using (StreamWriter createWriter = File.CreateText(logFile))
                        {
                            createWriter.WriteLine("通讯时间**********接口类型**********命令**********地址/端口**********报文内容");
                            createWriter.WriteLine(textline);
                            createWriter.Close();
                            createWriter.Dispose();
                        }
                        return true;
                    }
                    FileInfo fi = new FileInfo(logFile);
                    AppSettingsReader ar = new AppSettingsReader();
                    long darkCasketSize = (long)ar.GetValue("DarkCasketSize", typeof(System.Int64));

                    if (fi.Length > darkCasketSize)
                    {
                        continue;
                    }
                    else
                    {
                        using (StreamWriter appendWriter = File.AppendText(logFile))
                        {
                            appendWriter.WriteLine(textline);
                            appendWriter.Close();
                            appendWriter.Dispose();
                        }
                        return true;
                    }
                }

                //如果当前目录下已经有99个文件了，则全部删除，开始重新创建

                for (int i = 1; i <= 99; i++)
                {
                    if (i.ToString().Length < 2)
                    {
                        fileNo = "0" + i.ToString();
                    }
                    else
                    {
                        fileNo = i.ToString();
                    }
                    //文件起始屏蔽码
                    logFile = Path.Combine(darkcasketdir, mydate + fileNo + ".log");
                    //如果文件存在
                    if (File.Exists(logFile))
                    {
                        File.Delete(logFile);
                    }
                }

                //如果darkcaket文件夹下没有该日期的任何文件
                //创建文件,并写入
                logFile = Path.Combine(darkcasketdir, mydate + "01.log");
                using (StreamWriter tmp = File.CreateText(logFile))
                {
                    tmp.WriteLine("通讯时间**********接口类型**********命令**********地址/端口**********报文内容");
                    tmp.WriteLine(textline);
                    tmp.Close();
                    tmp.Dispose();
                }
                return true;
            }
            catch
            {
                return false;
            }

        }

        #region 写DarkCasket方法重载_pris影子 
        /// <summary>
        /// 写DarkCasket,并记录通讯信息
        /// </summary>
        /// <param name="interfacename">接口类型：1.补码直连；2.Top直连；3.Bottom直连</param>
        /// <param name="ordername">命令类型</param>
        /// <param name="addr_port">地址:端口</param>
        /// <param name="message">报文</param>
        public static void WriteDarkCasket(string interfacename, string ordername, string addr_port, byte[] message)
        {
            // Each byte becomes "-" plus its decimal value, so {1, 255} gives "-1-255". A null or
            // empty array leaves the field empty.
            string messageText = "";
            string commLogString;
            //判断是否为空
            if (message == null)
                messageText = "";
            else
            {
                for (int i = 0; i < message.GetLength(0); i++)
                {
                    messageText += "-" + message[i].ToString(); ;
                }
            }
            // The record is five fields joined by "**": time of day, interface, command,
            // address/port and message. The time text follows the current culture.
            commLogString = DateTime.Now.ToLongTimeString() + "**" + interfacename + "**" + ordername + "**" + addr_port + "**" + messageText;
            // The file date uses the current culture's short date format ('/' becomes '-' in
            // WriteCommLog), and the return value is ignored.
            WriteCommLog(DateTime.Today.ToShortDateString(), commLogString);
        }
        /// <summary>
        /// 写DarkCasket,并记录通讯信息
        /// </summary>
        /// <param name="DarkCasketFolder">影子文件夹名称</param>
        /// <param name="interfacename">接口类型：1.补码直连；2.Top直连；3.Bottom直连</param>
        /// <param name="ordername">命令类型</param>
        /// <param name="addr_port">地址:端口</param>
        /// <param name="message">报文</param>
        public static void WriteDarkCasket(string DarkCasketFolder, string interfacename, string ordername, string addr_port, byte[] message)
        {
            string messageText = "";
            string commLogString;
            //判断是否为空
            if (message == null)
                messageText = "";
            else
            {
                for (int i = 0; i < message.GetLength(0); i++)
                {
                    messageText += "-" + message[i].ToString(); ;
                }
            }
            commLogString = DateTime.Now.ToLongTimeString() + "**" + interfacename + "**" + ordername + "**" + addr_port + "**" + messageText;
            // Like the overload without a folder, this dates the file with the culture's short
            // date and drops the result of the write.
            WriteCommLog(DarkCasketFolder, DateTime.Today.ToShortDateString(), commLogString);
        }
        /// <summary>
        /// 写DarkCasket,并记录通讯信息
        /// </summary>
        /// <param name="DarkCasketFolder">影子文件夹名称</param>
        /// <param name="interfacename">接口类型：1.补码直连；2.Top直连；3.Bottom直连</param>
        /// <param name="ordername">命令类型</param>
        /// <param name="addr_port">地址:端口</param>
        /// <param name="message">报文</param>
        public static void WriteDarkCasket(string DarkCasketFolder, string interfacename, string ordername, string addr_port, ushort[] message)
        {
            string messageText = "";
            string commLogString;
            //判断是否为空
            if (message == null)
                messageText = "";
            else
            {
                for (int i = 0; i < message.GetLength(0); i++)
                {
                    // Values are written in decimal with no limit of 255, so {300, 5} gives
                    // "-300-5".
                    messageText += "-" + message[i].ToString(); ;
                }
            }
            commLogString = DateTime.Now.ToLongTimeString() + "**" + interfacename + "**" + ordername + "**" + addr_port + "**" + messageText;
            WriteCommLog(DarkCasketFolder, DateTime.Today.ToShortDateString(), commLogString);
        }
        /// <summary>
        /// 写DarkCasket,并记录通讯信息
        /// </summary>
        /// <param name="interfacename">接口类型：1.补码直连；2.Top直连；3.Bottom直连</param>
        /// <param name="ordername">命令类型</param>
        /// <param name="addr_port">地址:端口</param>
        /// <param name="message">报文</param>
        public static void WriteDarkCasket(string interfacename, string ordername, string addr_port, string message)
        {
            string commLogString;
            // The message text is written as given, with no '-' separators added.
            commLogString = DateTime.Now.ToLongTimeString() + "**" + interfacename + "**" + ordername + "**" + addr_port + "**" + message;
            WriteCommLog(DateTime.Today.ToShortDateString(), commLogString);
        }

        /// <summary>
        /// 写DarkCasket,并记录通讯信息
        /// </summary>
        /// <param name="DarkCasketFolder">影子文件夹名称</param>
        /// <param name="interfacename">接口类型：1.补码直连；2.Top直连；3.Bottom直连</param>
        /// <param name="ordername">命令类型</param>
        /// <param name="addr_port">地址:端口</param>
        /// <param name="message">报文</param>
        public static void WriteDarkCasket(string DarkCasketFolder, string interfacename, string ordername, string addr_port, string message)
        {
            string commLogString;
            commLogString = DateTime.Now.ToLongTimeString() + "**" + interfacename + "**" + ordername + "**" + addr_port + "**" + message;
            WriteCommLog(DarkCasketFolder, DateTime.Today.ToShortDateString(), commLogString);
        }
        #endregion

        /// <summary>
        /// 删除影子文件夹下超过规定天数(DarkCasketDays)的文本文件
        /// </summary>
        public static void NeatenDarkCasket()
        {
            try
            {
                //获得当前目录
                string darkcasketdir;
                darkcasketdir = Path.GetFullPath(Assembly.GetExecutingAssembly().GetName().ToString());
                darkcasketdir = Path.GetDirectoryName(darkcasketdir);

                //连接当前目录和DarkCasket的完整路径
                darkcasketdir = Path.Combine(darkcasketdir, "DarkCasket");

                //检索符合条件的文本文件名,并删除它
                String[] files;
                AppSettingsReader ar = new AppSettingsReader();
                // DarkCasketDays is read before the folder check, so a missing key throws even
                // when there is no folder yet. The catch below passes the exception on to the
                // caller.
                long ShadowDay = (long)ar.GetValue("DarkCasketDays", typeof(System.Int64));
                if (!Directory.Exists(darkcasketdir)) return;//如果影子文件夹未创建，则返回
                files = Directory.GetFiles(darkcasketdir);
                string dtmp, deletedate, filetmp;

                //影子数目
                int numberfiles = files.GetLength(0);
                String fileNo = String.Empty;

                // Each file is written on the day its name carries, so the oldest write date
                // tells how many days back the dated names are looked for.
                long oldest = ShadowDay;//最早的文件距今的天数
                foreach (string f in files)
                {
                    // Counts the days between today and each file's last write date, using whole
                    // dates. The largest count is kept, and it is never less than ShadowDay.
                    oldest = Math.Max(oldest, (long)(DateTime.Today - File.GetLastWriteTime(f).Date).TotalDays);
                }
                // Walks back one day at a time from ShadowDay to the oldest day found. With
                // ShadowDay 7 and a file last written 10 days ago, days 7, 8, 9 and 10 are cleared
                // and days 0 to 6 are kept. With no files, this check skips the walk entirely.
                if (numberfiles > 0)
                {
                    //文件开始删除的日期
                    for (long i = ShadowDay; i <= oldest; i++)
                    {
                        //获取CommLog文件夹的完整路径
                        dtmp = darkcasketdir;

                        //获取日期值
                        deletedate = DateTime.Today.AddDays(0 - i).ToShortDateString().Replace('/', '-');

                        //99个文件都删除
                        for (int j = 1; j <= 99; j++)
                        {
                            if (j.ToString().Length < 2)
                            {
                                fileNo = "0" + j.ToString();
                            }
                            else
                            {
                                fileNo = j.ToString();
                            }
                            //文件完整路径
                            filetmp = Path.Combine(dtmp, deletedate + fileNo + ".log");
                            //如果文件存在,则删除它
                            if (File.Exists(filetmp))
                            {
                                // A file is matched only if its name uses the same culture date
                                // format, with '/' replaced by '-', that WriteCommLog used. Files
                                // not named as a date plus 01 to 99 are never deleted.
                                File.Delete(filetmp);
                            }
                        }//end for
                    }//end for
                }//end if
            }//end try
            catch (Exception e)
            {
                // Every exception is passed on to the caller.
                throw e;
            }
        }//end NeatenDarkCasket
    }// end CCarryConvert
}
