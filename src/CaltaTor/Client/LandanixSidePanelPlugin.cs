/*
 * Registers a Smart Client side panel that appears only in the built-in Live workspace while it is
 * in Setup state, and supplies a new LandanixSidePanelControl whenever the client asks for one.
 * Init must run before SidePanelPlaceDefinitions is read, because the list it returns is only
 * built there.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform.Client;

namespace CaltaTor.Client
{
    public class LandanixSidePanelPlugin : SidePanelPlugin
    {
        List<SidePanelPlaceDefinition> _sidePanelPlaceDefinitions;


        public override void Init()
        {
           // One place definition: the built-in Live workspace, restricted to its Setup state;
           // adding states to the inner list would show the panel in those states too.
           _sidePanelPlaceDefinitions = new List<SidePanelPlaceDefinition>
                                             {
                                                 new SidePanelPlaceDefinition()
                                                 {
                                                    WorkSpaceId = VideoOS.Platform.ClientControl.LiveBuildInWorkSpaceId, 
                                                    WorkSpaceStates = new List<VideoOS.Platform.WorkSpaceState>
                                                                                       {
                                                                                           VideoOS.Platform.WorkSpaceState.Setup // Only show the side panel plugin in Setup mode.
                                                                                       }
                                                 }
                                             };
        }

        public override void Close()
        {
        }

        public override SidePanelUserControl GenerateUserControl()
        {
            // Returns a new control on each call rather than caching one.
            return new LandanixSidePanelControl();
        }

        public override Guid Id
        {
            get { return CaltaTorDefinition.LandanixSidePanelId; }
        }

        public override string Name
        {
            get { return "DBM6000 Setup"; }
        }

        public override List<VideoOS.Platform.Client.SidePanelPlaceDefinition> SidePanelPlaceDefinitions
        {
            // Null until Init has run.
            get { return _sidePanelPlaceDefinitions; }
        }
    }
}
