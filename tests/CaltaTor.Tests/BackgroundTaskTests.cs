/*
 * Each test loads a store whose options set the port to 47311, starts the background plug-in,
 * sends UDP datagrams to the loopback address and checks the first message posted under the
 * expected command id. With no form open, the bus delivers posted messages on a pool thread, so
 * results are gathered in a BlockingCollection and awaited with a timeout.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;
using CaltaTor.Background;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Messaging;
using Xunit;

namespace CaltaTor.Tests
{
    public class BackgroundTaskTests
    {
        /// <summary>
        /// Tests in one xUnit class run one after another, so each binds this port only after the
        /// previous test's Close has released it.
        /// </summary>
        private const int Port = 47311;

        /// <summary>
        /// Starts the background plug-in as the host does, on the port of the store's options, sends
        /// the datagrams to it and returns the first message posted under the id.
        /// </summary>
        private static object Receive(string messageId, params string[] datagrams)
        {
            Store.Load(Store.Groups + Store.Options("<port>" + Port + "</port>"));
            CaltaTorDefinition definition = new CaltaTorDefinition();
            definition.Init();
            BackgroundPlugin task = definition.BackgroundPlugins[0];
            BlockingCollection<Message> received = new BlockingCollection<Message>();
            object receiver = EnvironmentManager.Instance.RegisterReceiver((message, destination, sender) => { received.Add(message); return null; }, new MessageIdFilter(messageId));
            task.Init();
            try
            {
                using (UdpClient client = new UdpClient())
                {
                    foreach (string datagram in datagrams)
                        client.Send(Encoding.ASCII.GetBytes(datagram), datagram.Length, "127.0.0.1", Port);
                }
                Message first;
                Assert.True(received.TryTake(out first, 5000), "no " + messageId + " arrived");
                return first.Data;
            }
            finally
            {
                // This runs even when the assertion fails; Close frees the port, and unregistering
                // stops this recorder from catching later tests' messages.
                task.Close();
                EnvironmentManager.Instance.UnRegisterReceiver(receiver);
            }
        }

        [Fact]
        public void AViewCommandArrivesWithBothNumbers()
        {
            UDPSetViewCommandData data = (UDPSetViewCommandData)Receive(UDPSetViewCommandData.CMD, "UDPSetViewCommand 12 345");
            Assert.Equal(12, data.nViewAddr);
            Assert.Equal(345, data.nGroupCam);
        }

        [Fact]
        public void AnAlarmCommandArrivesWithTheRestOfTheText()
        {
            UDPSetAlarmCommandData data = (UDPSetAlarmCommandData)Receive(UDPSetAlarmCommandData.CMD, "UDPSetAlarmCommand Door 3 open");
            Assert.Equal("Door 3 open", data.sInfoAlarm);
        }

        [Fact]
        public void MalformedDatagramsAreIgnoredAndReceivingGoesOn()
        {
            // The first datagram has an unknown command word, and in the second "x" fails
            // int.TryParse, so neither posts anything. Only the third posts, which shows that
            // OnReceive re-arms BeginReceive after each ignored datagram.
            UDPSetViewCommandData data = (UDPSetViewCommandData)Receive(UDPSetViewCommandData.CMD,
                "UDPSetZoomCommand 1 2", "UDPSetViewCommand x 345", "UDPSetViewCommand 7 8");
            Assert.Equal(7, data.nViewAddr);
        }
    }
}
