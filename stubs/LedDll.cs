// Stands in for LedDll, the C# wrapper of the LED sign SDK's native library, which is not to be had here.
// The sign is a device: this stand-in keeps the last text sent to each sign (by its IP) for a person or a test
// to read, and answers 0 (success) like the SDK.
using System.Collections.Generic;

public static class LedDll
{
    public struct COMMUNICATIONINFO
    {
        public int LEDType;
        public int SendType;
        public string IpStr;
        public int LedNumber;
    }

    private static readonly Dictionary<string, string> texts = new Dictionary<string, string>();

    /// <summary>Updates the sign's in-code text area; returns 0 on success.</summary>
    public static int LV_RefreshNeiMaArea(ref COMMUNICATIONINFO com, string text)
    {
        lock (texts) texts[com.IpStr ?? ""] = text;
        return 0;
    }

    public static string LS_GetError(int code)
    {
        return "错误代码：" + code;
    }

    /// <summary>The last text sent to the sign at this IP, or null.</summary>
    public static string LastText(string ip)
    {
        string text;
        lock (texts) return texts.TryGetValue(ip ?? "", out text) ? text : null;
    }
}
