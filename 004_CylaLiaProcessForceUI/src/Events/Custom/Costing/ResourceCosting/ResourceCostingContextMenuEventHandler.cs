/*
 * Handles the MultistructureOverheadCosts context-menu item before the platform does: it fetches
 * the selection data stored under the current form's UniqueID and opens the overhead costs manager
 * with it. Afterwards it removes that menu entry from menu 1280's submenus and releases the COM
 * references.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using CylaLia.ProcessForce.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
	[EnableEvent("DORBEFEN_RscCost")]
	internal class ResourceCostingContextMenuEventHandler : ApplicationContextMenuEvent
	{
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			if (menuEvent.MenuUID == "MultistructureOverheadCosts")
			{
				Form form = menuEvent.CurrentForm;
				try
				{
					ResourceOverheadCostsSelectionData resourceOverheadCostsSelectionData = FormDataHolder.GetResource(form.UniqueID, "MultistructureOverheadCosts");
					// Without stored selection data nothing can be shown, so an error is reported,
					// but the finally block still removes the menu entry and releases the form.
					if (resourceOverheadCostsSelectionData == null)
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_OverheadCosts_TheSelectionDataIsMissingError");
						return;
					}
					try
					{
						new ResourceOverheadCostsManager(form.UniqueID, resourceOverheadCostsSelectionData).Display();
					}
					catch (Exception ex)
					{
						// Failures from the manager appear only as a short warning in the status
						// bar and do not propagate.
						ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
					}
				}
				finally
				{
					try
					{
						// Errors during menu cleanup are swallowed so that the form reference
						// below is still released.
						MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");
						Menus subMenus = menuItem.SubMenus;
						try
						{
							if (subMenus.Exists("MultistructureOverheadCosts"))
							{
								subMenus.RemoveEx("MultistructureOverheadCosts");
							}
						}
						finally
						{
							Memory.ReleaseComObject(subMenus);
							Memory.ReleaseComObject(menuItem);
						}
					}
					catch
					{
					}
					Memory.ReleaseComObject(form);
				}
			}
		}
	}
}
