/*
 * Registers a plug-in with the VideoOS platform. The static constructor loads two tree-node images
 * from resources embedded in this assembly. Init adds one side panel and, when no options node is
 * stored under this plug-in's id, saves a default one holding the port. Close empties the
 * side-panel list, so a later Init starts from an empty list. The remaining properties return
 * fixed identity values, an empty item-node list and one background task.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Live;
using VideoOS.Platform.PTZ;
using VideoOS.Platform.Background;
using VideoOS.Platform.UI;
using System.Drawing;
using CaltaTor.Client;
using VideoOS.Platform.Client;
using VideoOS.Platform.Admin;
using System.Windows.Forms;
using System.Xml;
using CaltaTor;
using System.Reflection;
using System.IO;


namespace CaltaTor
{
    public interface LandanixView
    {
        String GetClassName();
    }
    public class CaltaTorDefinition : VideoOS.Platform.PluginDefinition
    {
        /// <summary>
        /// Written as the port text into the default options node that Init saves when none is
        /// stored yet.
        /// </summary>
        public const int nDefaultPort = 5712;
        private static System.Drawing.Image _treeNodeImage;
        private static System.Drawing.Image _topTreeNodeImage;

        /// <summary>
        /// Filled in Init and emptied in Close, so each Init and Close pair leaves no leftover
        /// panels behind.
        /// </summary>
        private List<SidePanelPlugin> _sidePanelPlugins = new List<SidePanelPlugin>();
        /// <summary>
        /// Nothing in this class adds to it, so PluginDefinedMessageIds returns an empty list.
        /// </summary>
        private List<string> _messageIdStrings = new List<string>();

        internal static Guid CaltaTorId = new Guid("709842df-aba3-49a7-b7d2-4c1312ebb1d9");
        internal static Guid LandanixSidePanelId = new Guid("dc96fff5-18a3-47ae-b994-5a31bcf211da");
        internal static Guid LandanixBackgroundPluginId = new Guid("37555cab-ae00-4b80-9b06-762416d5d0a5");
        internal static Guid LandanixViewFolderId = new Guid("82265acd-bb89-4a37-8566-d4a862c37f57");


            static CaltaTorDefinition()
        {
            // Resource names are built as the assembly name plus ".Resources." plus the file name.
            // GetManifestResourceStream returns null for a name it cannot find, and then the image
            // field stays null. The streams are left open, which Image.FromStream needs for as
            // long as the image is used.
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string s = assembly.GetName().Name;
            Stream stream = assembly.GetManifestResourceStream(s + ".Resources.SCInsertCamera.bmp");
            if (stream != null)
            {
                _treeNodeImage = Image.FromStream(stream);
            }
            Stream stream1 = assembly.GetManifestResourceStream(s + ".Resources.Server.png");
            if (stream1 != null)
            {
                _topTreeNodeImage = Image.FromStream(stream1);
            }

        }

        /// <summary>
        /// This can be null when the bitmap resource is not embedded.
        /// </summary>
        internal static System.Drawing.Image TreeNodeImage
        {
            get
            {
                return _treeNodeImage;
            }
        }

        public override void Init()
        {
            _sidePanelPlugins.Add(new LandanixSidePanelPlugin());
            // The same id and flag are used for the read here and for the save below, so once the
            // default is saved, later reads find it and skip this block.
            XmlNode node = Configuration.Instance.GetOptionsConfiguration(CaltaTorId, true);
            if(node==null)
            {
                XmlDocument doc = new XmlDocument();
                // Stored layout is <landanix><port>5712</port></landanix>.
                node = doc.CreateElement("landanix");
                XmlElement nodePort = doc.CreateElement("port");
                nodePort.InnerText = nDefaultPort.ToString();
                node.AppendChild(nodePort);
                Configuration.Instance.SaveOptionsConfiguration(CaltaTorId, true, node);
            }
        }

        public override void Close()
        {
            _sidePanelPlugins.Clear();
        }

        public override List<string> PluginDefinedMessageIds
        {
            get
            {
                return _messageIdStrings;
            }
        }

        public override Guid Id
        {
            get { return CaltaTorId; }
        }

        public override Guid SharedNodeId
        {
            get { return Guid.Empty; }
        }

        public override string Name
        {
            get { return "DBM6000 plugin"; }
        }

        public override string Manufacturer
        {
            get { return "Landanix International"; }
        }

        public override string VersionString
        {
            get { return "1.0.6"; }
        }
        public override System.Drawing.Image Icon
        {
            get { return VideoOS.Platform.UI.Util.ImageList.Images[VideoOS.Platform.UI.Util.SDK_VSIx]; }
        }
        public override List<SidePanelPlugin> SidePanelPlugins
        {
            get
            {
                return _sidePanelPlugins;
            }
        }
        /// <summary>
        /// Each read returns a new, empty list.
        /// </summary>
        public override List<ItemNode> ItemNodes
        {
            get
            {
                return new List<ItemNode>();
            }
        }
        public override List<BackgroundPlugin> BackgroundPlugins
        {
            get
            {
                // Each read builds a new list and a new BackgroundTask, so two reads give two
                // separate task instances.
                List<BackgroundPlugin> list = new List<BackgroundPlugin>();
                list.Add(new CaltaTor.Background.BackgroundTask());
                return list;
            }
        }
    }
}
