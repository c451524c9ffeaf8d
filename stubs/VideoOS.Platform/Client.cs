// Stand-in for the client's SDK (VideoOS.Platform): the plug-in parts that the client starts
// (side panels, background plug-ins), the image list and the namespaces the plug-in names.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VideoOS.Platform.Client
{
    public abstract class SidePanelPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract SidePanelUserControl GenerateUserControl();
    }

    public class SidePanelPlaceDefinition
    {
        public Guid WorkSpaceId { get; set; }
        public List<WorkSpaceState> WorkSpaceStates { get; set; }
    }

    public class SidePanelUserControl : UserControl
    {
        public virtual void Init() { }
        public virtual void Close() { }
    }

    public class ImageViewerAddOn { }
}

namespace VideoOS.Platform.Background
{
    public abstract class BackgroundPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
    }
}

namespace VideoOS.Platform.UI
{
    public static class Util
    {
        public const int SDK_VSIx = 0;

        /// <summary>The client's icons; here one blank placeholder at every index used.</summary>
        public static readonly ImageList ImageList = new ImageList();

        static Util()
        {
            ImageList.Images.Add(new Bitmap(16, 16));
        }
    }
}

namespace VideoOS.Platform.Live { internal class Namespace { } }

namespace VideoOS.Platform.PTZ { internal class Namespace { } }

namespace VideoOS.Platform.Admin { internal class Namespace { } }
