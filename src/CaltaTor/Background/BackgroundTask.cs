using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;

using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Messaging;

namespace CaltaTor.Background
{
	/// <summary>
	/// Started by the client before the side panel exists; keeps the view last selected in the
	/// client, so that the side panel can ask for it when it opens, and receives the commands sent
	/// over UDP to the port in the plugin's options.
	/// </summary>
	public class BackgroundTask : BackgroundPlugin
	{
		private static ViewAndLayoutItem m_currentView;
		private object m_notifyViewChanged;
		private UdpClient m_udpClient;

		public BackgroundTask()
		{
		}

		public override Guid Id
		{
			get { return CaltaTorDefinition.LandanixBackgroundPluginId; }
		}

		public override string Name
		{
			get { return "DBM6000 background"; }
		}

		public override void Init()
		{
			m_notifyViewChanged = EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(ViewChangedHandler), new MessageIdFilter(MessageId.SmartClient.SelectedViewChangedIndication));

			int iPort = CaltaTorDefinition.nDefaultPort;
			XmlNode xmlLandanix = Configuration.Instance.GetOptionsConfiguration(CaltaTorDefinition.CaltaTorId, true);
			XmlNode nodePort = xmlLandanix == null ? null : xmlLandanix.SelectSingleNode("port");
			if (nodePort != null)
			{
				iPort = int.Parse(nodePort.InnerText);
			}
			UdpState state = new UdpState();
			state.ipFrom = new IPEndPoint(IPAddress.Any, iPort);
			state.udpClient = new UdpClient(state.ipFrom);
			m_udpClient = state.udpClient;
			m_udpClient.BeginReceive(new AsyncCallback(OnReceive), state);
		}

		public override void Close()
		{
			EnvironmentManager.Instance.UnRegisterReceiver(m_notifyViewChanged);
			m_udpClient.Close();
		}

		public static ViewAndLayoutItem GetCurrentView()
		{
			return m_currentView;
		}

		private object ViewChangedHandler(Message message, FQID destination, FQID sender)
		{
			m_currentView = message.Data as ViewAndLayoutItem;
			return null;
		}

		private static void OnReceive(IAsyncResult ar)
		{
			UdpState state = (UdpState)ar.AsyncState;
			byte[] datagram;
			try
			{
				datagram = state.udpClient.EndReceive(ar, ref state.ipFrom);
			}
			catch (ObjectDisposedException)
			{
				return;		// Close ended the receive
			}
			HandOn(Encoding.ASCII.GetString(datagram));
			state.udpClient.BeginReceive(new AsyncCallback(OnReceive), state);
		}

		/// <summary>
		/// A datagram is the command's CMD, then its fields in their declared order, separated by
		/// spaces; the payload is posted under its CMD. Anything else is ignored.
		/// </summary>
		private static void HandOn(string sDatagram)
		{
			string[] words = sDatagram.Split(' ');
			UDPSetViewCommandData view = new UDPSetViewCommandData();
			if (words[0] == UDPSetViewCommandData.CMD && words.Length == 3
				&& int.TryParse(words[1], out view.nViewAddr) && int.TryParse(words[2], out view.nGroupCam))
			{
				EnvironmentManager.Instance.PostMessage(new Message(UDPSetViewCommandData.CMD, view));
			}
			else if (words[0] == UDPSetAlarmCommandData.CMD)
			{
				UDPSetAlarmCommandData alarm = new UDPSetAlarmCommandData();
				alarm.sInfoAlarm = string.Join(" ", words, 1, words.Length - 1);
				EnvironmentManager.Instance.PostMessage(new Message(UDPSetAlarmCommandData.CMD, alarm));
			}
		}
	}
}
