// Stand-in for the client's SDK (VideoOS.Platform): the in-process message bus and the messages
// that the plug-in and the stand-in host exchange. Each message is written as one line to
// standard output, so that a run can be read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Application = System.Windows.Forms.Application;
using Form = System.Windows.Forms.Form;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    /// <summary>
    /// Keeps receivers in a list matched on the exact message id. SendMessage prints the message
    /// and calls each match on the calling thread, and PostMessage defers SendMessage to the first
    /// open form's UI thread or, with no form, to a pool thread. Unlike the SDK, receivers get a
    /// null destination and sender, and their return values are discarded.
    /// </summary>
    public class EnvironmentManager
    {
        public static readonly EnvironmentManager Instance = new EnvironmentManager();

        private readonly List<KeyValuePair<MessageIdFilter, MessageReceiver>> _receivers = new List<KeyValuePair<MessageIdFilter, MessageReceiver>>();

        /// <summary>Returns the registration, the key to UnRegisterReceiver.</summary>
        public object RegisterReceiver(MessageReceiver receiver, MessageIdFilter filter)
        {
            KeyValuePair<MessageIdFilter, MessageReceiver> registration = new KeyValuePair<MessageIdFilter, MessageReceiver>(filter, receiver);
            lock (_receivers) _receivers.Add(registration);
            return registration;
        }

        public void UnRegisterReceiver(object registration)
        {
            lock (_receivers) _receivers.Remove((KeyValuePair<MessageIdFilter, MessageReceiver>)registration);
        }

        /// <summary>Delivers the message at once, on the caller's thread.</summary>
        public void SendMessage(Message message)
        {
            string fields = message.Data == null ? "" : string.Join(" ", message.Data.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + f.GetValue(message.Data)));
            Console.WriteLine(message.MessageId + " " + (fields.Length > 0 ? fields : message.Data));
            List<MessageReceiver> receivers;
            lock (_receivers) receivers = _receivers.Where(r => r.Key.MessageId == message.MessageId).Select(r => r.Value).ToList();
            foreach (MessageReceiver receiver in receivers)
                receiver(message, null, null);
        }

        /// <summary>Delivers the message later: on the host's UI thread where there is one.</summary>
        public void PostMessage(Message message)
        {
            Form host = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (host != null)
                host.BeginInvoke(new Action(() => SendMessage(message)));
            else
                ThreadPool.QueueUserWorkItem(_ => SendMessage(message));
        }
    }
}

namespace VideoOS.Platform.Messaging
{
    public delegate object MessageReceiver(Message message, FQID destination, FQID sender);

    public class Message
    {
        public Message(string messageId, object data) { MessageId = messageId; Data = data; }

        public string MessageId { get; private set; }
        public object Data { get; private set; }
    }

    public class MessageIdFilter
    {
        public MessageIdFilter(string messageId) { MessageId = messageId; }

        public string MessageId { get; private set; }
    }

    public static class MessageId
    {
        public static class SmartClient
        {
            public const string SelectedViewChangedIndication = "SmartClient.SelectedViewChangedIndication";
            public const string SetSelectedViewItemCommand = "SmartClient.SetSelectedViewItemCommand";
        }
    }

    public class SetSelectedViewItemData
    {
        public int LayoutIndex;
        public string MoveCommand;
    }

    public class MultiWindowCommandData
    {
        public string MultiWindowCommand;
        public FQID View, Window;
    }
}
