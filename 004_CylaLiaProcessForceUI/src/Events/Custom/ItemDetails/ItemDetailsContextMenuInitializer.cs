/*
 * Builds the right-click context menu for the "DORBEFEN_ItemDetails" form and winds it up
 * afterwards. Before the menu opens, the shared ContextMenuManager is prepared for the form.
 * Common matrix entries are added for eight listed matrices, and further entries depend on the
 * clicked matrix, row and form mode. FinalInitializeMenu then completes the setup. For revision
 * rows, the zero-based row index is stored in the static ItemDetailsForm.RevisionRowNo so later
 * menu handling can find that revision. After the click, AfterRightClickEx runs and any exception
 * it throws is swallowed.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Custom;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails;
using SAPbouiCOM;
using CylaLia.Core2;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    class ItemDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        public ItemDetailsContextMenuInitializer()
        {
            // One manager per handler instance, shared by both callbacks so AfterRightClickEx
            // works on the state BeforeRightClickEx set up.
            _contextMenuManager = new ContextMenuManager();
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItemDetails")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);

                if (eventInfo.ItemUID == "idtRevMtx" || eventInfo.ItemUID == "idtAttMtx" || eventInfo.ItemUID == "idtClsMtx" || eventInfo.ItemUID =="idtTxtMtx" || eventInfo.ItemUID =="idtPhMtx" || eventInfo.ItemUID == "idtGrpMtx" || eventInfo.ItemUID == "idtPrpMtx" || eventInfo.ItemUID == "idtOgnMtx")
                {
                    // The matrix collection is static and is built once, on the first right-click
                    // over any of these matrices.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

                // The create-BOM entry is offered only on a data row (Row 1 and up) while the form
                // is in OK mode, that is, with no pending edits.
                if (eventInfo.ItemUID == "idtRevMtx" && eventInfo.Row >= 1 && form.Mode == BoFormMode.fm_OK_MODE)
                {
                    try
                    {
                        _contextMenuManager.CreationManager.AddNewMenu("CM_CrOpBm", "DORBEFEN_ItemDetails_CreateOpenBOMFromRevision");
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // This runs in finally, so RevisionRowNo is set even if AddNewMenu fails;
                        // Row is 1-based, so row 1 is stored as 0.
                        ItemDetailsForm.RevisionRowNo = eventInfo.Row-1;
                    }

                }

                if (eventInfo.ItemUID == "idtRevMtx" && eventInfo.Row >= 1)
                {
                    if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        // Rebuilds the item details document from the form's current values so the
                        // clicked revision's code can be read.
                        IItemDetails obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails);
                        ((UIUDOBean)obj).LoadFromForm(eventInfo.CurrentForm);
                        if (obj.Revisions.Count - 1 > eventInfo.Row-2)
                        {
                            obj.Revisions.SetCurrentLine(eventInfo.Row-1);
                            if (ItemUtils.Technology.BillOfMaterialExists(string.Empty, obj.U_ItemCode, obj.Revisions.U_Code, false))
                            {
                                try
                                {
                                    // The menu ID carries the clicked row after a pipe, for
                                    // example "CM_OpBTech|3".
                                    _contextMenuManager.CreationManager.AddNewMenu($"{"CM_OpBTech"}|{eventInfo.Row}", "DORBEFEN_ItemDetails_OpenBOMTechnology");
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                                }
                                finally
                                {
                                    ItemDetailsForm.RevisionRowNo = eventInfo.Row-1;
                                }
                            }
                        }
                    }
                }

                // Partner relation entries are added for a property row unless the form is in view
                // or find mode.
                if (eventInfo.ItemUID == "idtPrpMtx" && eventInfo.Row >= 1 && eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_ItemDetails", _contextMenuManager.CreationManager, eventInfo.Row);
                }
                // Runs for every right-click on this form, even when no entry was added.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItemDetails")
            {
                try
                {
                    var form = eventInfo.CurrentForm;
                    _contextMenuManager.AfterRightClickEx(form);
                }
                catch
                {

                }
            }
        }
    }
}
