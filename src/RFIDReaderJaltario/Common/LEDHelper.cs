/*
 * Builds a two-part text, a task type followed by a slot number, and sends it through the LedDll
 * library to an LED screen addressed by IP, returning the outcome as text.
 */
using System.Linq;
using System.Text;

namespace RFIDReaderJaltario.Common
{
	class LEDHelper
	{
		public static string RefreshCount(string LedIp, string taskName,string code)
		{
			LedDll.COMMUNICATIONINFO com = GetCommunicationInfo(LedIp);

			int ret = LedDll.LV_RefreshNeiMaArea(ref com, GetTaskSlotRefreshString(taskName,code));

			// A non-zero LedDll code is turned into its error text by LS_GetError.
			if (ret != 0)
			{
				return LedDll.LS_GetError(ret);
			}
			else
			{
				return "刷新成功(Refresh successfully)";
			}
		}
		public static LedDll.COMMUNICATIONINFO GetCommunicationInfo(string LedIp)
		{
			return new LedDll.COMMUNICATIONINFO
			{
				LEDType = 0,
				SendType = 0,
				IpStr = LedIp,
				LedNumber = 1
			};
		}
		public static string GetTaskSlotRefreshString(string taskName,string code)
		{
			StringBuilder sb = new StringBuilder();

			// string.Format receives no placeholders here, so it returns the joined text
			// unchanged.
			string task= string.Format("%disp0:0任务类型:" + taskName);
			string slot = string.Format("%disp1:0储位号:" + (code));

			sb.Append(task);
			sb.Append(slot);

			return sb.ToString();
		}
	}

}
