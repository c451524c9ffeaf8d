// Stand-in for the client's SDK (VideoOS.Platform): only the types and members that the plug-in
// and the stand-in host call. The configuration store is an XML file, read by Load and written
// back whenever the plug-in saves a view, a group or its options.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;

namespace VideoOS.Platform
{
    /// <summary>
    /// Keeps the configuration as a tree of Items, read from an XML file by Load, which must run
    /// before any other use, and written back whole by Save, which ViewAndLayoutItem.Save and
    /// ConfigItem.PropertiesModified call. Plug-in options live in Options elements keyed by
    /// plug-in id and private flag, and each save of them writes the file at once. Unlike the SDK,
    /// nothing comes from a server: view groups are the file's top-level View items, every item
    /// gets the same local server id, and a view's layout is the list of rectangles stored in the
    /// file.
    /// </summary>
    public enum FolderType { No, UserDefined }

    public enum HasChildren { No, Yes }

    public enum WorkSpaceState { Normal, Setup }

    public class MIPException : Exception
    {
        public MIPException(string message) : base(message) { }
    }

    public class ServerId
    {
        public string ServerType, ServerHostname;
        public int Serverport;
        public Guid Id;

        public ServerId(string serverType, string serverHostname, int serverport, Guid id)
        {
            ServerType = serverType; ServerHostname = serverHostname; Serverport = serverport; Id = id;
        }
    }

    public class FQID
    {
        public ServerId ServerId;
        public Guid ObjectId, Kind;
        public FolderType FolderType;

        public FQID(ServerId serverId) { ServerId = serverId; }

        public override string ToString() { return ObjectId.ToString(); }
    }

    /// <summary>The kinds of items, told apart by their Guid; the store names them by field name.</summary>
    public static class Kind
    {
        public static readonly Guid Alert = K(1), Bookmark = K(2), Camera = K(3), Folder = K(4), Hardware = K(5),
            InputEvent = K(6), Matrix = K(7), Metadata = K(8), Microphone = K(9), Output = K(10),
            PlaybackController = K(11), Preset = K(12), Role = K(13), Screen = K(14), Server = K(15),
            SmartWall = K(16), SmartWallPreset = K(17), Speaker = K(18), TimeProfile = K(19),
            TransactSource = K(20), TriggerEvent = K(21), User = K(22), View = K(23),
            ViewItemInstance = K(24), Window = K(25), WorkSpace = K(26);

        /// <summary>
        /// Kind ids here are built from a small counter, so they differ from the SDK's own fixed
        /// Kind Guids.
        /// </summary>
        private static Guid K(int n) { return new Guid(n, 0, 0, new byte[8]); }

        internal static string NameOf(Guid kind)
        {
            return typeof(Kind).GetFields().First(f => f.FieldType == typeof(Guid) && (Guid)f.GetValue(null) == kind).Name;
        }
    }

    public class Item
    {
        internal readonly List<Item> Children = new List<Item>();

        public string Name { get; set; }
        public FQID FQID { get; set; }
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
        public HasChildren HasChildren { get { return Children.Count > 0 ? HasChildren.Yes : HasChildren.No; } }

        public List<Item> GetChildren() { return new List<Item>(Children); }

        public override string ToString() { return Name; }
    }

    public class ConfigItem : Item
    {
        /// <summary>A view (Kind.View, FolderType.No) is a ViewAndLayoutItem, anything else a folder.</summary>
        internal static ConfigItem Create(string name, Guid kind, FolderType folderType, Guid id)
        {
            ConfigItem item = kind == Kind.View && folderType == FolderType.No ? new ViewAndLayoutItem() : new ConfigItem();
            item.Name = name;
            item.FQID = new FQID(new ServerId("SC", "localhost", 0, Guid.Empty)) { ObjectId = id, Kind = kind, FolderType = folderType };
            return item;
        }

        public ConfigItem AddChild(string name, Guid kind, FolderType folderType)
        {
            ConfigItem child = Create(name, kind, folderType, Guid.NewGuid());
            Children.Add(child);
            return child;
        }

        public void PropertiesModified() { Configuration.Instance.Save(); }
    }

    public class ViewAndLayoutItem : ConfigItem
    {
        public static readonly Guid CameraBuiltinId = new Guid("3a1bd0f6-3c8e-4d7b-9a27-5b2f0c4e8d11");

        public Rectangle[] Layout { get; set; } = new Rectangle[0];

        public void Save() { Configuration.Instance.Save(); }

        /// <summary>Puts a view item of the built-in kind at the layout index, replacing the one there.</summary>
        public void InsertBuiltinViewItem(int index, Guid builtinId, Dictionary<string, string> properties)
        {
            string sIndex = index.ToString();
            Children.RemoveAll(c => c.Properties.ContainsKey("Index") && c.Properties["Index"] == sIndex);
            ConfigItem viewItem = Create("ViewItem " + sIndex, Kind.ViewItemInstance, FolderType.No, Guid.NewGuid());
            foreach (KeyValuePair<string, string> p in properties)
                viewItem.Properties[p.Key] = p.Value;
            viewItem.Properties["Index"] = sIndex;
            viewItem.Properties["BuiltinId"] = builtinId.ToString();
            Children.Add(viewItem);
        }
    }

    public class ItemNode { }

    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract Guid SharedNodeId { get; }
        public abstract string Name { get; }
        public abstract string Manufacturer { get; }
        public abstract string VersionString { get; }
        public abstract Image Icon { get; }
        public abstract List<string> PluginDefinedMessageIds { get; }
        public abstract List<SidePanelPlugin> SidePanelPlugins { get; }
        public abstract List<ItemNode> ItemNodes { get; }
        public abstract List<BackgroundPlugin> BackgroundPlugins { get; }
        public abstract void Init();
        public abstract void Close();
    }

    /// <summary>
    /// The store: &lt;Configuration&gt; holds &lt;Item Name Kind Folder Id Layout&gt; elements (with
    /// &lt;Property Key Value/&gt; and nested items) and &lt;Options Id Private&gt; holding each plug-in's XML.
    /// </summary>
    public class Configuration
    {
        public static readonly Configuration Instance = new Configuration();

        private readonly XmlDocument _doc = new XmlDocument();
        private string _path;
        private List<Item> _items = new List<Item>();

        public void Load(string path)
        {
            _path = path;
            _doc.Load(path);
            _items = _doc.DocumentElement.SelectNodes("Item").Cast<XmlElement>().Select(Read).ToList();
        }

        internal void Save()
        {
            XmlElement root = _doc.DocumentElement;
            foreach (XmlNode e in root.SelectNodes("Item").Cast<XmlNode>().ToList())
                root.RemoveChild(e);
            foreach (Item item in _items)
                root.AppendChild(Write(item));
            _doc.Save(_path);
        }

        private static Item Read(XmlElement e)
        {
            Guid kind = (Guid)typeof(Kind).GetField(e.GetAttribute("Kind")).GetValue(null);
            FolderType folderType = (FolderType)Enum.Parse(typeof(FolderType), e.GetAttribute("Folder"));
            ConfigItem item = ConfigItem.Create(e.GetAttribute("Name"), kind, folderType,
                e.HasAttribute("Id") ? new Guid(e.GetAttribute("Id")) : Guid.NewGuid());
            foreach (XmlElement p in e.SelectNodes("Property"))
                item.Properties[p.GetAttribute("Key")] = p.GetAttribute("Value");
            foreach (XmlElement c in e.SelectNodes("Item"))
                item.Children.Add(Read(c));
            if (item is ViewAndLayoutItem)
            {
                ((ViewAndLayoutItem)item).Layout = e.GetAttribute("Layout").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(r => r.Split(',').Select(int.Parse).ToArray())
                    .Select(v => new Rectangle(v[0], v[1], v[2], v[3])).ToArray();
            }
            return item;
        }

        private XmlElement Write(Item item)
        {
            XmlElement e = _doc.CreateElement("Item");
            e.SetAttribute("Name", item.Name);
            e.SetAttribute("Kind", Kind.NameOf(item.FQID.Kind));
            e.SetAttribute("Folder", item.FQID.FolderType.ToString());
            e.SetAttribute("Id", item.FQID.ObjectId.ToString());
            if (item is ViewAndLayoutItem)
            {
                e.SetAttribute("Layout", string.Join(" ", ((ViewAndLayoutItem)item).Layout.Select(r => r.X + "," + r.Y + "," + r.Width + "," + r.Height)));
            }
            foreach (KeyValuePair<string, string> p in item.Properties)
            {
                XmlElement pe = _doc.CreateElement("Property");
                pe.SetAttribute("Key", p.Key);
                pe.SetAttribute("Value", p.Value);
                e.AppendChild(pe);
            }
            foreach (Item child in item.Children)
                e.AppendChild(Write(child));
            return e;
        }

        /// <summary>The store's top-level items of the kind.</summary>
        public List<Item> GetItemsByKind(Guid kind)
        {
            return _items.Where(i => i.FQID.Kind == kind).ToList();
        }

        private XmlElement Options(Guid pluginId, bool userPrivate)
        {
            return (XmlElement)_doc.DocumentElement.SelectSingleNode("Options[@Id='" + pluginId + "' and @Private='" + userPrivate + "']");
        }

        /// <summary>A copy of the plug-in's saved options, or null until they are saved.</summary>
        public XmlNode GetOptionsConfiguration(Guid pluginId, bool userPrivate)
        {
            XmlElement options = Options(pluginId, userPrivate);
            return options == null ? null : options.SelectSingleNode("*").CloneNode(true);
        }

        public void SaveOptionsConfiguration(Guid pluginId, bool userPrivate, XmlNode node)
        {
            XmlElement options = Options(pluginId, userPrivate);
            if (options == null)
            {
                options = (XmlElement)_doc.DocumentElement.AppendChild(_doc.CreateElement("Options"));
                options.SetAttribute("Id", pluginId.ToString());
                options.SetAttribute("Private", userPrivate.ToString());
            }
            options.InnerXml = node.OuterXml;
            _doc.Save(_path);
        }
    }

    public class ClientControl
    {
        public static readonly Guid LiveBuildInWorkSpaceId = new Guid("5c3b2e8a-6f1d-4b0e-8c7a-2d9e4f6a1b30");
        public static readonly ClientControl Instance = new ClientControl();

        /// <summary>The view groups: the store's top-level Kind.View folders.</summary>
        public List<Item> GetViewGroupItems() { return Configuration.Instance.GetItemsByKind(Kind.View); }
    }
}
