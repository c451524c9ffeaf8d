/*
 * Plain data holders: two command payloads, each keyed by a constant command name, and a pairing
 * of a UDP client with a sender endpoint.
 */
using System.Net;
using System.Net.Sockets;

namespace CaltaTor.Background
{
	public class UDPSetViewCommandData
	{
		public const string CMD = "UDPSetViewCommand";	// CMD == CommandName

		public int nViewAddr;
		public int nGroupCam;

		public UDPSetViewCommandData()
		{
		}
	}

	public class UDPSetAlarmCommandData
	{
		public const string CMD = "UDPSetAlarmCommand";	// CMD == CommandName

		public string sInfoAlarm;	// Parameter INFO from Landanix Command Module

		public UDPSetAlarmCommandData()
		{
		}
	}

	internal class UdpState
	{
		public IPEndPoint ipFrom;
		public UdpClient udpClient;

		/// <summary>
		/// Leaves both fields null, so callers must assign them.
		/// </summary>
		public UdpState()
		{
		}
	}
}
