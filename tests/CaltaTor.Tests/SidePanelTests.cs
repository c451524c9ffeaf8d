/*
 * Each test loads a store, then starts the definition, the background task, the side panel plug-in
 * and its control in the host's order. It drives the panel's controls by name and checks what was
 * saved to the store file and which bus messages were recorded. The fields hold the running task
 * and panel, which Stop closes, and the store path, which SavedQuadProperties and Restart reload.
 * Dispose stops the plug-in and unregisters every recorder, so nothing stays on the static bus for
 * the next test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using CaltaTor.Client;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Xunit;
using Message = VideoOS.Platform.Messaging.Message;

namespace CaltaTor.Tests
{
    public class SidePanelTests : IDisposable
    {
        private readonly List<object> _receivers = new List<object>();
        private BackgroundPlugin _task;
        private LandanixSidePanelControl _panel;
        /// <summary>
        /// The store file written by Store.Load, reloaded later to read back what the plug-in
        /// saved.
        /// </summary>
        private string _path;

        private void Open(string items)
        {
            _path = Store.Load(items);
            Start();
        }

        /// <summary>
        /// Starts the plug-in on the loaded store as the host does: definition, background plug-in,
        /// side panel plug-in, control, Init.
        /// </summary>
        private void Start()
        {
            CaltaTorDefinition definition = new CaltaTorDefinition();
            definition.Init();
            _task = definition.BackgroundPlugins[0];
            // The task binds the options' UDP port here, so any running task must be closed before
            // Start is called again.
            _task.Init();
            SidePanelPlugin plugin = definition.SidePanelPlugins[0];
            plugin.Init();
            _panel = (LandanixSidePanelControl)plugin.GenerateUserControl();
            _panel.Init();
        }

        private BlockingCollection<object> Record(string messageId)
        {
            BlockingCollection<object> received = new BlockingCollection<object>();
            // Recorders are kept so that Dispose can remove them; otherwise they would stay
            // registered on the shared bus and keep collecting messages in later tests.
            _receivers.Add(EnvironmentManager.Instance.RegisterReceiver((message, destination, sender) => { received.Add(message.Data); return null; }, new MessageIdFilter(messageId)));
            return received;
        }

        private T Find<T>(string name) where T : Control
        {
            // Searches all nested controls; indexing throws if no control has the name.
            return (T)_panel.Controls.Find(name, true)[0];
        }

        private static string[] Items(ComboBox combo)
        {
            return combo.Items.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        /// <summary>Selects the store's first view in the host, as a user does, and returns it as saved.</summary>
        private ViewAndLayoutItem SelectQuad()
        {
            // Reaches the first view of the first folder of the first view group. SendMessage
            // delivers the indication on this thread, so the assertions that follow can read the
            // panel at once.
            ViewAndLayoutItem quad = (ViewAndLayoutItem)ClientControl.Instance.GetViewGroupItems()[0].GetChildren()[0].GetChildren()[0];
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.SelectedViewChangedIndication, quad));
            return quad;
        }

        private Dictionary<string, string> SavedQuadProperties()
        {
            // Load replaces the in-memory items, so these properties are the ones written to disk,
            // and later calls work on the reloaded objects.
            Configuration.Instance.Load(_path);
            return ClientControl.Instance.GetViewGroupItems()[0].GetChildren()[0].GetChildren()[0].Properties;
        }

        /// <summary>Closes the plug-in and starts it again on the saved store.</summary>
        private void Restart()
        {
            // Stop comes first so that the old task releases the UDP port before Start binds it
            // again.
            Stop();
            Configuration.Instance.Load(_path);
            Start();
        }

        private void Stop()
        {
            // Start may have failed partway, and Dispose may follow an explicit Stop, so either
            // field can be null here.
            if (_panel != null)
                _panel.Close();
            if (_task != null)
                _task.Close();
            // Clearing the fields keeps a later Stop or Dispose from closing the same objects
            // twice.
            _panel = null;
            _task = null;
        }

        public void Dispose()
        {
            Stop();
            foreach (object receiver in _receivers)
                EnvironmentManager.Instance.UnRegisterReceiver(receiver);
        }

        [Fact]
        public void OpeningShowsTheOptionsTheGroupsAndTheChoices()
        {
            Open(Store.Groups + Store.Options("<port>6000</port><TestInfo>True</TestInfo>"));
            Assert.Equal("6000", Find<MaskedTextBox>("textBoxPort").Text);
            Assert.True(Find<CheckBox>("checkBoxTest").Checked);
            Assert.Equal(new[] { "Site - Entrance", "Private - DBM6000" }, Items(Find<ComboBox>("comboViewGroup")));
            Assert.Equal(new[] { "10", "20", "30", "40", "50", "60", "70", "80", "90" }, Items(Find<ComboBox>("comboPaneAdd")));
            Assert.Equal(5, Find<ComboBox>("comboClassName").Items.Count);
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" }, Items(Find<ComboBox>("comboAlarmFilter2To")));
        }

        [Fact]
        public void OpeningWithNoViewGroupFailsAndWithOnlyReadOnlyOnesOffersNone()
        {
            // This store has no top-level View item, so there is no view group, and opening is
            // expected to throw with this text.
            MIPException e = Assert.Throws<MIPException>(() => Open("<Item Name='Main window' Kind='Window' Folder='No'/>"));
            Assert.Equal("You do not have access to any groups?", e.Message);

            // Stop closes whatever the failed Open had started, such as a background task holding
            // the port, before the store is opened again.
            Stop();
            // A group marked ReadOnly is expected to be left out of the group list.
            Open("<Item Name='Shared' Kind='View' Folder='UserDefined'><Property Key='ReadOnly' Value='True'/></Item>");
            Assert.Empty(Find<ComboBox>("comboViewGroup").Items);
        }

        [Fact]
        public void CreateMakesTheQuadViewOnceInTheFolderOrInANewFolderAndShowsIt()
        {
            Open(Store.Groups);
            BlockingCollection<object> commands = Record("SmartClient.MultiWindowCommand");
            Find<ComboBox>("listBoxType").SelectedIndex = 0;
            // Creates in group 0, then twice in group 1. The repeat in group 1 is expected to add
            // nothing and to send no command, which the checks after the loop confirm.
            foreach (int group in new[] { 0, 1, 1 })
            {
                Find<ComboBox>("comboViewGroup").SelectedIndex = group;
                Find<Button>("buttonCreate").PerformClick();
            }

            Configuration.Instance.Load(_path);
            // The command is expected to target the store's first Window item.
            Guid window = Configuration.Instance.GetItemsByKind(Kind.Window)[0].FQID.ObjectId;
            List<Item> groups = ClientControl.Instance.GetViewGroupItems();
            foreach (Item folder in new[] { groups[0].GetChildren()[0], groups[1].GetChildren().Single(f => f.Name == "DBM6000") })
            {
                ViewAndLayoutItem view = (ViewAndLayoutItem)folder.GetChildren().Single(v => v.Name == "DBM2X2");
                Assert.Equal(4, view.Layout.Length);
                Assert.Equal("xy11211222", view.Properties["LandanixLayout"]);
                Assert.True(view.Properties.ContainsKey("Created"));
                // Commands arrive in creation order, so the first belongs to group 0's view and
                // the second to the new DBM6000 folder's view.
                MultiWindowCommandData command = (MultiWindowCommandData)commands.Take();
                Assert.Equal("SetViewInWindow", command.MultiWindowCommand);
                Assert.Equal(view.FQID.ObjectId, command.View.ObjectId);
                Assert.Equal(window, command.Window.ObjectId);
            }
            Assert.Single(groups[1].GetChildren());
            Assert.Empty(commands);
        }

        [Fact]
        public void SelectingAViewShowsItsSetupAndTheModeShowsItsOwnOptions()
        {
            Open(Store.Groups);
            ViewAndLayoutItem quad = SelectQuad();
            Assert.Equal("Quad", Find<TextBox>("textBoxLayoutName").Text);
            // The view has no LandanixClassName property, so no mode is expected to be chosen.
            Assert.Null(Find<ComboBox>("comboClassName").SelectedItem);
            Assert.True(Find<CheckBox>("checkEnablePresets").Checked);

            // These properties change only the in-memory item; selecting the view again makes the
            // panel read them afresh, and the alarm filter combos hold short values.
            quad.Properties["LandanixClassName"] = "AlarmeIxmerix1";
            quad.Properties["LandanixPaneId"] = "30";
            quad.Properties["AlPriorTo"] = "4";
            quad.Properties["EnablePreset"] = "False";
            SelectQuad();
            Assert.Equal("Alarme 3,1,1,1 ", Find<ComboBox>("comboClassName").SelectedItem.ToString());
            Assert.Equal("30", Find<ComboBox>("comboPaneAdd").SelectedItem);
            Assert.False(Find<CheckBox>("checkEnablePresets").Checked);
            Assert.True(Find<Panel>("panelAlarm").Visible);
            Assert.Equal((short)4, Find<ComboBox>("comboAlarmFilter1To").SelectedItem);

            // Mode 2 is expected to hide both the alarm panel and the preset check box, and mode 0
            // to show the check box again.
            Find<ComboBox>("comboClassName").SelectedIndex = 2;
            Assert.False(Find<Panel>("panelAlarm").Visible);
            Assert.False(Find<CheckBox>("checkEnablePresets").Visible);
            Find<ComboBox>("comboClassName").SelectedIndex = 0;
            Assert.True(Find<CheckBox>("checkEnablePresets").Visible);

            // The current view is kept in a static field that outlives Close, so the restarted
            // panel is expected to show the view selected before the restart.
            Restart();
            Assert.Equal("Quad", Find<TextBox>("textBoxLayoutName").Text);
        }

        [Fact]
        public void ApplyStoresTheViewSetupOnlyWhenAModeIsChosen()
        {
            Open(Store.Groups);
            BlockingCollection<object> changes = Record(PropertyChangeEvent.CMD);
            SelectQuad();
            // No mode is chosen, so Apply is expected to save no property and to post no change
            // event.
            Find<Button>("button1").PerformClick();
            Assert.Empty(SavedQuadProperties());
            Assert.Empty(changes);

            // Set in memory only and then reselected, so the panel shows 5 in the second alarm
            // filter's From box.
            SelectQuad().Properties["AlSelPriorFrom"] = "5";
            SelectQuad();
            Find<ComboBox>("comboClassName").SelectedIndex = 3;
            Assert.Equal((short)5, Find<ComboBox>("comboAlarmFilter2From").SelectedItem);
            // Each index maps to an item: pane index 1 is "20", and filter indexes 1 and 8 are "2"
            // and "9". Clearing the second filter's From box is expected to remove AlSelPriorFrom,
            // so it is absent from the saved properties.
            Find<ComboBox>("comboPaneAdd").SelectedIndex = 1;
            Find<ComboBox>("comboAlarmFilter1From").SelectedIndex = 1;
            Find<ComboBox>("comboAlarmFilter1To").SelectedIndex = 8;
            Find<ComboBox>("comboAlarmFilter2From").SelectedIndex = -1;
            Find<CheckBox>("checkEnablePresets").Checked = false;
            Find<Button>("button1").PerformClick();
            object change;
            // The change event is posted, and so delivered on another thread, so the test waits
            // for it with a timeout.
            Assert.True(changes.TryTake(out change, 5000));
            Assert.Equal("AlarmeIxmerix1", ((PropertyChangeEvent)change).sLandanixProperty);
            Assert.Equal(new Dictionary<string, string> {
                { "LandanixClassName", "AlarmeIxmerix1" }, { "LandanixPaneId", "20" }, { "AlPriorFrom", "2" },
                { "AlPriorTo", "9" }, { "EnablePreset", "False" } }, SavedQuadProperties());
        }

        /// <summary>
        /// Pumps this thread's message queue with DoEvents while polling, so that work queued to it
        /// can run. It returns as soon as the count is reached or the time runs out, so a shorter
        /// list shows that the messages stopped.
        /// </summary>
        private static List<SetSelectedViewItemData> Walk(BlockingCollection<object> selections, int until, int milliseconds)
        {
            List<SetSelectedViewItemData> walked = new List<SetSelectedViewItemData>();
            Stopwatch watch = Stopwatch.StartNew();
            while (walked.Count < until && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                object data;
                if (selections.TryTake(out data, 10))
                    walked.Add((SetSelectedViewItemData)data);
            }
            return walked;
        }

        [Fact]
        public void WalkSelectsEachTileThenDeselectsAndASecondClickStopsIt()
        {
            Open(Store.Groups);
            BlockingCollection<object> selections = Record(MessageId.SmartClient.SetSelectedViewItemCommand);
            SelectQuad();
            Find<Button>("button2").PerformClick();
            // The quad has four tiles, so five messages are expected. Asking for six makes Walk
            // wait the full four seconds, which proves that no sixth message follows.
            Assert.Equal(new[] { "Index 0", "Index 1", "Index 2", "Index 3", "Deselect 0" },
                Walk(selections, 6, 4000).Select(d => d.MoveCommand + " " + d.LayoutIndex));

            // Starts a new walk and takes its first selection; the next click is expected to stop
            // it before anything more arrives within a second.
            Find<Button>("button2").PerformClick();
            Assert.Single(Walk(selections, 1, 4000));
            Find<Button>("button2").PerformClick();
            Assert.Empty(Walk(selections, 1, 1000));
        }

        [Fact]
        public void GeneralApplySavesThePortAndTestInfoForTheNextStart()
        {
            Open(Store.Groups);
            BlockingCollection<object> changes = Record(PropertyChangeEvent.CMD);
            Find<MaskedTextBox>("textBoxPort").Text = "6001";
            Find<CheckBox>("checkBoxTest").Checked = true;
            Find<Button>("butApplyPort").PerformClick();
            object change;
            Assert.True(changes.TryTake(out change, 5000));
            // General options are expected to post their change under the name xmlLandanix.
            Assert.Equal("xmlLandanix", ((PropertyChangeEvent)change).sLandanixProperty);

            Restart();
            Assert.Equal("<landanix><port>6001</port><TestInfo>True</TestInfo></landanix>", Configuration.Instance.GetOptionsConfiguration(CaltaTorDefinition.CaltaTorId, true).OuterXml);
            Assert.Equal("6001", Find<MaskedTextBox>("textBoxPort").Text);
            Assert.True(Find<CheckBox>("checkBoxTest").Checked);

            // An empty port is expected not to replace the saved one, so 6001 is still shown after
            // the restart.
            Find<MaskedTextBox>("textBoxPort").Text = "";
            Find<Button>("butApplyPort").PerformClick();
            Restart();
            Assert.Equal("6001", Find<MaskedTextBox>("textBoxPort").Text);
        }
    }
}
