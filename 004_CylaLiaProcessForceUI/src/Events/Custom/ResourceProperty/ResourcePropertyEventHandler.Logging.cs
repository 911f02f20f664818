/*
 * Builds the resize layout information for the resource property form from its XML definition.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
	partial class ResourcePropertyEventHandler
	{
		public void InitializeFormResizeInfo()
		{
			// The path is built from the process's current directory, so it depends on where the
			// application starts.
			formresizer = new FormResizeInfo(System.Environment.CurrentDirectory+ @"\UI\Forms\Custom\ResourceProperty\DORBEFEN_ResourcePropertyForm.xml");
		}

	}	//ResourcePropertyEventHandler
}	//CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
