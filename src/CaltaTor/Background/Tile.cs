/*
 * Pairs a camera ID with text; the viewer add-on stays null until assigned.
 */
using System;

using VideoOS.Platform.Client;

namespace CaltaTor.Background
{
	internal class Tile
	{
		public Guid camId;
		public string sText;
		public ImageViewerAddOn addOn;
		public Tile(Guid camFqid, string sText)
		{
			camId = camFqid;
			this.sText = sText;
		}
	}
}
