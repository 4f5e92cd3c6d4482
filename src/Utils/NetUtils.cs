/*
 * Returns the hardware address of the first network interface, in enumeration order, that reports
 * a non-empty one, or an empty string when none does.
 */
using System.Net.NetworkInformation;

namespace Utils
{
	public class NetUtils
	{
		public static string GetMacAddress()
		{
			var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

			for (int i = 0; i < networkInterfaces.Length; i++)
			{
				// PhysicalAddress.ToString yields uppercase hex digits with no separators.
				var physicalAddress = networkInterfaces[i].GetPhysicalAddress().ToString();
				if (string.IsNullOrEmpty (physicalAddress) == false)
				{
					return physicalAddress;
				}
			}

			return string.Empty;
		}
	}
}
