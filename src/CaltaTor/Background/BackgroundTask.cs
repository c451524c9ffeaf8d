using System;

using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Messaging;

namespace CaltaTor.Background
{
	/// <summary>
	/// Started by the client before the side panel exists; keeps the view last selected in the
	/// client, so that the side panel can ask for it when it opens.
	/// </summary>
	public class BackgroundTask : BackgroundPlugin
	{
		private static ViewAndLayoutItem m_currentView;
		private object m_notifyViewChanged;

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
		}

		public override void Close()
		{
			EnvironmentManager.Instance.UnRegisterReceiver(m_notifyViewChanged);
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
	}
}
