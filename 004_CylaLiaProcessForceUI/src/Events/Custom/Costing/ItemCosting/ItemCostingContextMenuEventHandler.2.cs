/*
 * Intercepts context-menu clicks on DORBEFEN_ItmCst forms before the application handles them.
 * Menu "1283" is cancelled with a translated status message. The MultistructureOverheadCosts entry
 * fetches the OverheadCostsSelectionData held in FormDataHolder under the form's unique ID and
 * opens an OverheadCostsManager with it. After that entry is handled, whatever the outcome, the
 * entry is removed from menu "1280" and the COM objects are released.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.OverheadCosts;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    [EnableEvent("DORBEFEN_ItmCst")]
    internal class ItemCostingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1283") //Remove option is not allowed when manage item costing form is active.
            {
                StatusBarTools.DisplayMessage("CT_DS_Costing_RemoveOptionIsNotAllowed");
                // Cancelling bubbling stops the application from acting on the click, and the
                // return skips the overhead-costs branch.
                SetBubbleEvent(false);
                return;
            }

            if (menuEvent.MenuUID == "MultistructureOverheadCosts")
            {
                var activeForm = menuEvent.CurrentForm;
                try
                {
                    OverheadCostsSelectionData selectionData = FormDataHolder.GetResource(activeForm.UniqueID, "MultistructureOverheadCosts");
                    if (selectionData == null)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_OverheadCosts_TheSelectionDataIsMissingError");
                        // This return still runs the finally block, so the menu entry is removed
                        // and the form released even when no selection data was found.
                        return;
                    }

                    try
                    {
                        OverheadCostsManager manager = new OverheadCostsManager(activeForm.UniqueID, selectionData);
                        manager.Display();
                    }
                    catch (Exception exc)
                    {
                        // Errors from building or displaying the manager only show a short
                        // warning; the click is not cancelled.
                        ConnectionHolder.Application.StatusBar.SetText(exc.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                    }
                }
                finally
                {
                    try
                    {
                        // Removal runs after every click, so the entry is gone afterwards; Exists
                        // prevents an error if it is already absent. Any error here is swallowed
                        // so the form release below still happens.
                        var parent = ConnectionHolder.Application.Menus.Item("1280");
                        var subMenu = parent.SubMenus;
                        try
                        {
                            if (subMenu.Exists("MultistructureOverheadCosts"))
                                subMenu.RemoveEx("MultistructureOverheadCosts");
                        }
                        finally
                        {
                            // Released in reverse order of acquisition, the submenu collection
                            // before its parent menu.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(subMenu);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parent);
                        }
                    }
                    catch
                    {
                    }

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(activeForm);
                }
            }
        }
    }
}
