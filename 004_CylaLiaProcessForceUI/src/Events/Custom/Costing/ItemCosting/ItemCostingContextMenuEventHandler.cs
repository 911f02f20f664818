/*
 * Handles a click on the "MultistructureOverheadCosts" context-menu entry before the application
 * processes it. It looks up the selection data stored for the active form under that key and opens
 * an OverheadCostsManager for that form with it. Afterwards the entry is removed from the submenus
 * of menu "1280", and the COM objects it used are released.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Contracts.UI.Events;
using CylaLia.ProcessForce.Tools.OverheadCosts;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    [EnableEvent("DORBEFEN_ItmCst")]
    class ItemCostingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Trace]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Clicks on any other menu UID pass through with no action.
                if (menuEvent.MenuUID == "MultistructureOverheadCosts")
                {
                    Form activeForm = menuEvent.CurrentForm;
                    try
                    {
                        OverheadCostsSelectionData selectionData = FormDataHolder.GetResource(activeForm.UniqueID, "MultistructureOverheadCosts");
                        if (selectionData == null)
                        {
                            // The finally block still runs on this early return, so the menu entry
                            // is removed even when no manager opens.
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_OverheadCosts_TheSelectionDataIsMissingError");
                            return;
                        }
                        try
                        {
                            new OverheadCostsManager(activeForm.UniqueID, selectionData).Display();
                        }
                        catch (Exception e)
                        {
                            // Errors while building or displaying the manager show as a short
                            // status-bar warning instead of propagating.
                            ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        }
                    }
                    finally
                    {
                        try
                        {
                            var subMenu = ConnectionHolder.Application.Menus.Item("1280");
                            var menusCol = subMenu.SubMenus;
                            try
                            {
                                // Checking Exists first means RemoveEx is called only for an entry
                                // that is present.
                                if (menusCol.Exists("MultistructureOverheadCosts"))
                                {
                                    menusCol.RemoveEx("MultistructureOverheadCosts");
                                }
                            }
                            finally {
                                // Both COM objects are released whether or not the removal threw.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(menusCol);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(subMenu);
                            }
                        }
                        catch { }
                        // The form is released even if the menu cleanup failed, because the empty
                        // catch above swallows those errors.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(activeForm);
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
