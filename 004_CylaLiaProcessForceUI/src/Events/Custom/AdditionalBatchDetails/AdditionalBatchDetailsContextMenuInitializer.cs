/*
 * Adds this form's custom entries to the right-click menu with ID "1280" before it opens, and
 * removes them after the click. OnRightClickBefore can first set up the matrix context menu for
 * item "idtPrpMtx". Then, when the form is not in add mode, it appends entries for batch
 * traceability, quality test or pool creation, the batch transaction report and activities, each
 * placed at the end of the submenu list. OnRightClickAfter deletes the same unique IDs, but only
 * for form type "DORBEFEN_AdtBtch" and only where they exist, so the next right-click starts
 * without them.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Translations.Enums;
using CylaLia.Core.Translations;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools.AppEngine;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    /// <summary>
    /// The attribute's string is the same form type that OnRightClickAfter compares against before
    /// it removes entries.
    /// </summary>
    [EnableEvent("DORBEFEN_AdtBtch")]
    class AdditionalBatchDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Runs before the context menu is shown and fills menu "1280". The entries added here must
        /// match the IDs removed in OnRightClickAfter.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Matrix context menu setup happens only when the click is on this matrix item,
                // while the entry blocks below run for any item.
                if (eventInfo.ItemUID == "idtPrpMtx")
                {
                    // The shared matrix collection is built lazily on the first matrix
                    // right-click, and this flag keeps it from being built again.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    var menuItem = ConnectionHolder.Application.Menus.Item("1280");
                    // The menu item is passed by ref, so the manager works on the same "1280"
                    // object used for the entries below.
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menuItem);
                }

                #region Batch Traceability
                // Each region has its own try with an empty catch, so a failure while adding one
                // entry is dropped and the later regions still run.
                try
                {
                    // No entries are added while the form is in add mode, so none of them exist
                    // for OnRightClickAfter to remove in that case.
                    if (eventInfo.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        MenuCreationParams oCreationParams = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                        var oSystemMenu = ConnectionHolder.Application.Menus.Item("1280");
                        var oMenus = oSystemMenu.SubMenus;

                        // Browser clients get neither traceability entry, though they still get
                        // the regions below.
                        if (ConnectionHolder.Application.ClientType != BoClientType.ct_Browser)
                        {
                            oCreationParams.Type = BoMenuType.mt_STRING;
                            oCreationParams.UniqueID = "adtb_btpr";
                            oCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_Complaint_BatchTraceability");
                            oCreationParams.Enabled = true;
                            // Count + 1 appends at the end, so with 5 submenus present this entry
                            // goes to position 6.
                            oCreationParams.Position = oSystemMenu.SubMenus.Count + 1;
                            oMenus.AddEx(oCreationParams);

                            // The 360 variant is added only when the check passes, which is why
                            // the removal code tests for it separately.
                            if (AppEngineManagerUI.IsAEEnabled())
                            {
                                oCreationParams.Type = BoMenuType.mt_STRING;
                                oCreationParams.UniqueID = "adtb_btpr360";
                                oCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_Complaint_BatchTraceability360");
                                oCreationParams.Enabled = true;
                                // Count is read again after the first AddEx, so with 5 submenus at
                                // the start the first entry gets position 6 and this one gets 7.
                                oCreationParams.Position = oSystemMenu.SubMenus.Count + 1;
                                oMenus.AddEx(oCreationParams);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                #endregion

                #region Quality Test/Pool
                // Unlike the traceability entries, this entry is added for every client type
                // outside add mode.
                try
                {
                    if (eventInfo.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        MenuCreationParams oCreationParams = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                        var oSystemMenu = ConnectionHolder.Application.Menus.Item("1280");

                        var oMenus = oSystemMenu.SubMenus;
                        oCreationParams.Type = BoMenuType.mt_STRING;
                        oCreationParams.UniqueID = "DORBEFEN_CreateQualityControlTestOrPool";
                        oCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_CreateQualityControlTestOrPool");
                        oCreationParams.Enabled = true;
                        oCreationParams.Position = oSystemMenu.SubMenus.Count + 1;
                        oMenus.AddEx(oCreationParams);
                    }
                }
                catch (Exception ex)
                {

                }
                #endregion

                #region Batch Transaction Report
                try
                {
                    if (eventInfo.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        MenuCreationParams oCreationParams = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                        var oSystemMenu = ConnectionHolder.Application.Menus.Item("1280");

                        var oMenus = oSystemMenu.SubMenus;
                        oCreationParams.Type = BoMenuType.mt_STRING;
                        oCreationParams.UniqueID = "btrep";
                        oCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_BatchTransactionReport");
                        oCreationParams.Enabled = true;
                        oCreationParams.Position = oSystemMenu.SubMenus.Count + 1;
                        oMenus.AddEx(oCreationParams);
                    }
                }
                catch (Exception ex)
                {

                }
                #endregion

                #region Related Activities
                try
                {
                    // Both activity entries are added together, or neither is if an earlier step
                    // throws.
                    if (eventInfo.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        MenuCreationParams oCreationParams = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                        var oSystemMenu = ConnectionHolder.Application.Menus.Item("1280");

                        var oMenus = oSystemMenu.SubMenus;
                        oCreationParams.Type = BoMenuType.mt_STRING;
                        oCreationParams.UniqueID = "CrtAct";
                        oCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_NewActivity");
                        oCreationParams.Enabled = true;
                        oCreationParams.Position = oSystemMenu.SubMenus.Count + 1;
                        oMenus.AddEx(oCreationParams);

                        // The same params object is reused, and only UniqueID, String and Position
                        // change, so the second entry keeps the type and enabled state set above.
                        oCreationParams.Type = BoMenuType.mt_STRING;
                        oCreationParams.UniqueID = "ActRpt";
                        oCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_RelatedActivities");
                        oCreationParams.Enabled = true;
                        oCreationParams.Position = oSystemMenu.SubMenus.Count + 1;
                        oMenus.AddEx(oCreationParams);

                    }
                }
                catch (Exception ex)
                {

                }
                #endregion

            }
            catch (Exception ex)
            {
                // Only exceptions from outside the inner try blocks reach here, mainly from the
                // matrix setup, and they are rethrown to the caller.
                throw;
            }
        }

        /// <summary>
        /// Runs after the right-click has been handled and clears the entries added in
        /// OnRightClickBefore.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

            try
            {
                // Other form types are left alone, even though menu "1280" is shared.
                if (formTypeEx == "DORBEFEN_AdtBtch")
                {
                    var oForm = eventInfo.CurrentForm;
                    try
                    {
                        var oSystemMenu = ConnectionHolder.Application.Menus.Item("1280");

                        // Each entry is removed only if it exists, because add mode, a browser
                        // client or the 360 check can prevent it from being added.
                        if (oSystemMenu.SubMenus.Exists("adtb_btpr"))
                        {
                            oSystemMenu.SubMenus.RemoveEx("adtb_btpr");
                        }
                        if (oSystemMenu.SubMenus.Exists("adtb_btpr360"))
                        {
                            oSystemMenu.SubMenus.RemoveEx("adtb_btpr360");
                        }
                        if (oSystemMenu.SubMenus.Exists("btrep"))
                        {
                            oSystemMenu.SubMenus.RemoveEx("btrep");
                        }
                        if (oSystemMenu.SubMenus.Exists("DORBEFEN_CreateQualityControlTestOrPool"))
                        {
                            oSystemMenu.SubMenus.RemoveEx("DORBEFEN_CreateQualityControlTestOrPool");
                        }
                        if (oSystemMenu.SubMenus.Exists("ActRpt"))
                        {
                            oSystemMenu.SubMenus.RemoveEx("ActRpt");
                        }
                        if (oSystemMenu.SubMenus.Exists("CrtAct"))
                        {
                            oSystemMenu.SubMenus.RemoveEx("CrtAct");
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the removal calls are swallowed by the inner catch, so only
                // exceptions from outside that block are rethrown here.
                throw;
            }
        }
    }
}
