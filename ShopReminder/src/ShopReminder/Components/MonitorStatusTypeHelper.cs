/*
 * Turns a MonitorStatusType into a fixed English label for log text; any value other than None,
 * Offline or Online gives an empty string.
 */
namespace ShopReminder.Components
{
	public sealed class MonitorStatusTypeHelper
	{
		public MonitorStatusTypeHelper()
		{
		}
		
		public static string GetDescription(MonitorStatusType type)
		{
			switch (type)
			{
				case MonitorStatusType.None:
					return "None";
				case MonitorStatusType.Offline:
					return "Offline";
				case MonitorStatusType.Online:
					return "Online";
				default:
					return "";
			}
		}
	}
}
