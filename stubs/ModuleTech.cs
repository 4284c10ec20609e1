// Stands in for ModuleTech, the UHF RFID reader SDK that src/CRfidHelper.cs uses, which is not to be had here.
// The reader is a device: Reader.Create gives a plain reader that keeps its parameters, and ReadTags hands it
// tags as if its antennas had read them, raising TagsRead for a person or a test. Only the members the
// program calls are here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModuleTech
{
    public enum Region
    {
        PRC
    }

    public enum TagProtocol
    {
        GEN2
    }

    public static class Gen2
    {
        public enum Session
        {
            S0,
            S1
        }
    }

    public struct AntPower
    {
        public byte AntId;
        public ushort ReadPower;
        public ushort WritePower;
    }

    public class SimpleReadPlan
    {
        public SimpleReadPlan(TagProtocol protocol, int[] antennas)
        {
            Protocol = protocol;
            Antennas = antennas;
        }

        public TagProtocol Protocol { get; private set; }
        public int[] Antennas { get; private set; }
    }

    public class BackReadOption
    {
        public bool IsFastRead;
        public int FastReadDutyRation;
        public FastReadTagMetaData FRTMetadata;

        public class FastReadTagMetaData
        {
            public bool IsAntennaID;
            public bool IsReadCnt;
            public bool IsRSSI;
            public bool IsTimestamp;
            public bool IsFrequency;
            public bool IsEmdData;
            public bool IsRFU;
        }
    }

    public class Ex10FastModeParams
    {
    }

    public class TagReadData
    {
        public TagReadData(string epc)
        {
            EPCString = epc;
        }

        public string EPCString { get; private set; }
    }

    public class Reader
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        private Reader(string address)
        {
            Address = address;
            parameters["RfPowerMax"] = (ushort)3300;
        }

        public static Reader Create(string address, Region region, int antennaCount)
        {
            return new Reader(address);
        }

        public string Address { get; private set; }

        public event EventHandler<TagsReadEventArgs> TagsRead;

#pragma warning disable 0067 // the stand-in reader never fails
        public event EventHandler<ReadExceptionEventArgs> ReadException;
#pragma warning restore 0067

        public object ParamGet(string key)
        {
            object value;
            return parameters.TryGetValue(key, out value) ? value : null;
        }

        public void ParamSet(string key, object value)
        {
            parameters[key] = value;
        }

        public void Disconnect()
        {
        }

        /// <summary>Stand-in only: the antennas read these tags (EPCs as hex text).</summary>
        public void ReadTags(params string[] epcs)
        {
            EventHandler<TagsReadEventArgs> handler = TagsRead;
            if (handler != null)
                handler(this, new TagsReadEventArgs(epcs.Select(e => new TagReadData(e)).ToArray()));
        }

        public class TagsReadEventArgs : EventArgs
        {
            public TagsReadEventArgs(TagReadData[] tags)
            {
                Tags = tags;
            }

            public TagReadData[] Tags { get; private set; }
        }

        public class ReadExceptionEventArgs : EventArgs
        {
            public Exception ReaderException { get; set; }
        }
    }
}
