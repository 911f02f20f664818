/*
 * Handles a click on the "MultistructureOverheadCosts" context menu entry of the resource costing
 * form. It reads the selection data that ResourceCostingContextMenuInitializer stored under the
 * form's UID and that key, then opens ResourceOverheadCostsManager for it. In every outcome
 * (missing data, a display error or success), the finally block removes the temporary entry from
 * menu "1280" and releases the COM objects used.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.OverheadCosts;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal class ResourceCostingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "MultistructureOverheadCosts")
            {
                Form currentForm = menuEvent.CurrentForm;
                try
                {
                    // The data is stored by the right-click handler at the moment the entry is
                    // added. A null result means nothing was stored for this form, and the user
                    // gets an error message instead of a window.
                    ResourceOverheadCostsSelectionData data = FormDataHolder.GetResource(currentForm.UniqueID, "MultistructureOverheadCosts");

                    if (data == null)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_OverheadCosts_TheSelectionDataIsMissingError");

                        return;
                    }

                    try
                    {
                        new ResourceOverheadCostsManager(currentForm.UniqueID, data).Display();
                    }
                    catch (Exception eventEx)
                    {
                        // A failure to display is shown only as a short warning. It is not
                        // registered with ExceptionHandler.
                        ConnectionHolder.Application.StatusBar.SetText(eventEx.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    }
                }
                finally
                {
                    // This runs even after the early return above, so the temporary entry never
                    // outlives the click. The empty catch keeps menu-lookup or removal errors from
                    // reaching the user.
                    try
                    {
                        MenuItem menu = ConnectionHolder.Application.Menus.Item("1280");
                        Menus subMenusCollection = menu.SubMenus;

                        try
                        {
                            if (subMenusCollection.Exists("MultistructureOverheadCosts"))
                                subMenusCollection.RemoveEx("MultistructureOverheadCosts");
                        }
                        finally
                        {
                            // The COM references are released in reverse order of acquisition,
                            // even if the removal throws.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(subMenusCollection);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menu);
                        }
                    }
                    catch { }
                    // The form reference is released outside the swallowing catch, after the menu
                    // cleanup.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
                }
            }
        }
    }
}
