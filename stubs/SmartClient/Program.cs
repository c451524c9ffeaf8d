// Stand-in for the video client that loads the plug-in: it reads the configuration store, starts
// the plug-in as the client does (definition, background plug-ins, side panels of the Live
// workspace in Setup mode), shows the store's views and answers the plug-in's window commands.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CaltaTor;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace SmartClient
{
    /// <summary>
    /// Builds a window that starts the plug-in in the same order as the real client: the
    /// definition, each background plug-in, then each side panel plug-in and its controls. On exit
    /// it closes them in roughly the reverse order. Unlike the real client, it places side panels
    /// only where a place names the Live workspace in Setup state. It acts only on the
    /// SetViewInWindow window command, by reloading the store and selecting that view in its tree,
    /// and it answers a tile selection only by updating its status line.
    /// </summary>
    internal class Program : Form
    {
        private readonly PluginDefinition _definition = new CaltaTorDefinition();
        private readonly List<BackgroundPlugin> _backgroundPlugins;
        private readonly List<SidePanelUserControl> _controls = new List<SidePanelUserControl>();
        private readonly List<object> _receivers = new List<object>();
        private readonly Dictionary<Guid, TreeNode> _viewNodes = new Dictionary<Guid, TreeNode>();
        private readonly TreeView _views = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly Label _status = new Label { Dock = DockStyle.Bottom, Height = 24 };
        private ViewAndLayoutItem _view;

        [STAThread]
        private static void Main(string[] args)
        {
            Configuration.Instance.Load(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartClient.xml"));
            Application.Run(new Program());
        }

        private Program()
        {
            Text = "Smart Client (stand-in)";
            Size = new Size(760, 720);
            _definition.Init();
            Controls.Add(_views);
            Controls.Add(_status);
            Controls.Add(new Label
            {
                Dock = DockStyle.Top, Height = 24, Image = _definition.Icon, ImageAlign = ContentAlignment.MiddleLeft,
                Text = "      " + _definition.Name + " - " + _definition.Manufacturer + " " + _definition.VersionString
            });
            _backgroundPlugins = _definition.BackgroundPlugins;
            foreach (BackgroundPlugin plugin in _backgroundPlugins)
                plugin.Init();
            foreach (SidePanelPlugin plugin in _definition.SidePanelPlugins)
            {
                plugin.Init();
                foreach (SidePanelPlaceDefinition place in plugin.SidePanelPlaceDefinitions)
                {
                    if (place.WorkSpaceId != ClientControl.LiveBuildInWorkSpaceId || !place.WorkSpaceStates.Contains(WorkSpaceState.Setup))
                        continue;
                    SidePanelUserControl control = plugin.GenerateUserControl();
                    Panel panel = new Panel { Dock = DockStyle.Right, Width = 280, AutoScroll = true };
                    control.Top = 24;
                    control.AutoSize = true;
                    panel.Controls.Add(control);
                    panel.Controls.Add(new Label { Text = plugin.Name, Font = new Font(Font, FontStyle.Bold), Height = 20 });
                    Controls.Add(panel);
                    control.Init();
                    _controls.Add(control);
                }
            }
            _views.AfterSelect += (sender, e) =>
            {
                _view = e.Node.Tag as ViewAndLayoutItem;
                ShowStatus("none");
                if (_view != null)
                    EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.SelectedViewChangedIndication, _view));
            };
            _receivers.Add(EnvironmentManager.Instance.RegisterReceiver(OnMultiWindowCommand, new MessageIdFilter("SmartClient.MultiWindowCommand")));
            _receivers.Add(EnvironmentManager.Instance.RegisterReceiver(OnSetSelectedViewItem, new MessageIdFilter(MessageId.SmartClient.SetSelectedViewItemCommand)));
            FillViews();
            ShowStatus("none");
        }

        private void FillViews()
        {
            _viewNodes.Clear();
            _views.Nodes.Clear();
            foreach (Item group in ClientControl.Instance.GetViewGroupItems())
                _views.Nodes.Add(Node(group));
            _views.ExpandAll();
        }

        /// <summary>Groups and folders hold their children; a view is a leaf.</summary>
        private TreeNode Node(Item item)
        {
            TreeNode node = new TreeNode(item.Name) { Tag = item };
            if (item is ViewAndLayoutItem)
                _viewNodes[item.FQID.ObjectId] = node;
            else
                foreach (Item child in item.GetChildren())
                    node.Nodes.Add(Node(child));
            return node;
        }

        private void ShowStatus(string tile)
        {
            _status.Text = _view == null ? "No view selected" : "View " + _view.Name + ", " + _view.Layout.Length + " tiles, selected tile: " + tile;
        }

        private object OnMultiWindowCommand(Message message, FQID destination, FQID sender)
        {
            MultiWindowCommandData data = (MultiWindowCommandData)message.Data;
            if (data.MultiWindowCommand == "SetViewInWindow")
            {
                FillViews();
                _views.SelectedNode = _viewNodes[data.View.ObjectId];
            }
            return null;
        }

        private object OnSetSelectedViewItem(Message message, FQID destination, FQID sender)
        {
            SetSelectedViewItemData data = (SetSelectedViewItemData)message.Data;
            ShowStatus(data.MoveCommand == "Deselect" ? "none" : data.LayoutIndex.ToString());
            return null;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (object receiver in _receivers)
                EnvironmentManager.Instance.UnRegisterReceiver(receiver);
            foreach (SidePanelUserControl control in _controls)
                control.Close();
            foreach (SidePanelPlugin plugin in _definition.SidePanelPlugins)
                plugin.Close();
            foreach (BackgroundPlugin plugin in _backgroundPlugins)
                plugin.Close();
            _definition.Close();
            base.OnFormClosed(e);
        }
    }
}
