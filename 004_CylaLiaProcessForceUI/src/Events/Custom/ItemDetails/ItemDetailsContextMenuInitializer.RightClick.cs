/*
 * Builds the item details form's right-click menu. Before the menu is shown, a shared
 * ContextMenuManager is prepared, entries are added through its CreationManager, and
 * FinalInitializeMenu is called; after the click, AfterRightClickEx runs. Standard row menus go on
 * eight matrices. Revisions rows can also offer creating or opening a bill of materials and
 * opening its technology, and property rows get business partner relation entries. The clicked
 * revision is passed to the menu handler through ItemDetailsForm.RevisionRowNo and inside the
 * technology menu UID.
 */
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using CylaLia.Core.Events;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Core.Factory;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    internal partial class ItemDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        public ItemDetailsContextMenuInitializer()
        {
            // One manager is created per handler instance and shared by the before and after
            // handlers, so they act on the same menu state.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if(formTypeEx == "DORBEFEN_ItemDetails")
            {
                Form frm = eventInfo.CurrentForm;
                // This must run before any AddNewMenu call below, and FinalInitializeMenu must
                // come last.
                _contextMenuManager.BeforeRightClickEx(frm, eventInfo, null);

                // Only these eight matrices get the generic row add and delete menus, handled by
                // the menu click handler.
                if (eventInfo.ItemUID == "idtRevMtx" || eventInfo.ItemUID == "idtAttMtx" || eventInfo.ItemUID == "idtClsMtx" || eventInfo.ItemUID == "idtTxtMtx" || eventInfo.ItemUID == "idtPhMtx" || eventInfo.ItemUID == "idtGrpMtx" || eventInfo.ItemUID == "idtPrpMtx" || eventInfo.ItemUID == "idtOgnMtx")
                {
                    // The matrix collection is set up once, on the first right-click that needs
                    // it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }


                // Row 0 is excluded, so only data rows in OK mode offer creating or opening a bill
                // of materials.
                if (eventInfo.ItemUID == "idtRevMtx" && eventInfo.Row >= 1 && frm.Mode == BoFormMode.fm_OK_MODE)
                {
                    try
                    {
                        _contextMenuManager.CreationManager.AddNewMenu("CM_CrOpBm", "DORBEFEN_ItemDetails_CreateOpenBOMFromRevision", ContextMenuManagerCreation.MenuType.SAP);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Stored 0-based (row 3 gives 2) even if adding the menu failed; the menu
                        // handler reads it and then resets it to -1.
                        ItemDetailsForm.RevisionRowNo = eventInfo.Row - 1;
                    }
                }

                if (eventInfo.ItemUID == "idtRevMtx" && eventInfo.Row >= 1)
                {
                    // Unlike the entry above, this one is also offered in update mode.
                    if (frm.Mode == BoFormMode.fm_OK_MODE || frm.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        IItemDetails itemDetailsDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails);
                        (itemDetailsDoc as UIUDOBean).LoadFromForm(eventInfo.CurrentForm);
                        // Equivalent to Row - 1 < Count: with 3 revisions, row 3 passes (2 > 1)
                        // and row 4 does not (2 > 2).
                        if ((itemDetailsDoc.Revisions.Count - 1) > (eventInfo.Row - 2))
                        {
                            itemDetailsDoc.Revisions.SetCurrentLine(eventInfo.Row - 1);
                            // The technology entry appears only when a bill of materials already
                            // exists for this item and revision.
                            if (Technology.BillOfMaterialExists(string.Empty, itemDetailsDoc.U_ItemCode, itemDetailsDoc.Revisions.U_Code, false))
                            {
                                try
                                {
                                    // The 1-based row is put into the UID, e.g. "CM_OpBTech|3",
                                    // because the handler parses it back from there.
                                    _contextMenuManager.CreationManager.AddNewMenu(string.Format("{0}|{1}", "CM_OpBTech", eventInfo.Row), "DORBEFEN_ItemDetails_OpenBOMTechnology", ContextMenuManagerCreation.MenuType.SAP);
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                                }
                                finally
                                {
                                    ItemDetailsForm.RevisionRowNo = eventInfo.Row - 1;
                                }
                            }
                        }
                    }
                }
                // Business partner relation entries are skipped in view and find modes and on row
                // 0.
                if (eventInfo.ItemUID == "idtPrpMtx" && eventInfo.Row >= 1 && eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_ItemDetails", _contextMenuManager.CreationManager, eventInfo.Row);
                }

                _contextMenuManager.FinalInitializeMenu(frm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if(formTypeEx == "DORBEFEN_ItemDetails")
            {
                try
                {
                    Form frm = eventInfo.CurrentForm;
                    // Any exception here is swallowed, so a failure after the click is neither
                    // shown nor registered.
                    _contextMenuManager.AfterRightClickEx(frm);
                }
                catch
                { }
            }
        }
    }
}
