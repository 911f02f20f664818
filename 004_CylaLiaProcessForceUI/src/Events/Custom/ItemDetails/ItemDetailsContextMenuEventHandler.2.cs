/*
 * Handles context-menu clicks on the item details form after they happen, choosing a branch from
 * the event type or the menu UID. Matrix row add and delete go through MatrixContextMenuManager. A
 * revision delete is first tried on a document loaded from the form, so a failure stops it before
 * the matrix row is removed. The business partner relation entries build a third-level relations
 * model and store it as the form's "manager" resource. Two custom entries open or create a bill of
 * materials for a revision. They find the revision through the static
 * ItemDetailsForm.RevisionRowNo or a row number inside the menu UID, both written by the
 * right-click initializer before the menu is shown.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.BillOfMaterials;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails;
using CylaLia.ProcessForce.Viewmodels.Custom.BillOfMaterials;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    internal class ItemDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is done before the click, so every menu action on this form runs only in
        /// OnMenuClickAfter.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// The first three branches are exclusive, but the later menu UID checks run independently
        /// after them, so one click can go through more than one block.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                // A new, empty document is passed only so AddRow has an item details object to
                // work with; no form data is loaded into it.
                IItemDetails obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                MatrixContextMenuManager.AddRow(menuEvent, obj);

                // The context menu is disposed after each add or delete, including the early error
                // returns below.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                IItemDetails obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;

                // Only the revisions matrix gets this check. Deleting the row from a copy loaded
                // from the form lets the document raise its own errors before the visible row is
                // touched.
                if (MatrixContextMenuManager.GetMatrixUid(menuEvent) == "idtRevMtx")
                {
                    try
                    {
                        IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                        (itemDetails as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        itemDetails.Revisions.DelRowAtPos(MatrixContextMenuManager.GetMatrixRowNo(menuEvent)-1);
                    }
                    catch (API.Documents.ItemDetails.ItemDetailsUsedInBOMAsParentException ex)
                    {
                        // A revision used as a bill of materials parent shows its own message in
                        // the status bar, and the matrix row is kept.
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure shows a translated error and also registers it, and
                        // the row is kept.
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_CannotValidateRevisionForDeletingError", ex.Message);
                        ExceptionHandler.RegisterError(string.Format(Translation.GetTranslatedMessage("DORBEFEN_ItemDetails_CannotValidateRevisionForDeletingError"), ex.Message), true, ex);
                        return;
                    }
                }
                // This is reached for all matrices, and for the revisions matrix only when the
                // check above threw nothing.
                MatrixContextMenuManager.DeleteRow(menuEvent, obj);
                
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
            {
                // The document is loaded from the form so its properties line and relations
                // collection match what the user sees.
                IItemDetails slave = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                (slave as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                int rowNo = CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.GetRowNumberMenuEvent(menuEvent);
                // A row number of 0 stops here, since rowNo - 1 would point before the first line.
                if (rowNo == 0) return;
                // Moving the current properties line makes U_LineNum below the line number of the
                // clicked row.
                slave.Properties.SetCurrentLine(rowNo - 1);
                CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations.BusinessPartnerRelationsThirdLevelModel<IItemDetails, API.Documents.BusinessPartnerRelations.IBusinessPartnerRelationsThridLevel> odprRelManager =
                    new CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations.BusinessPartnerRelationsThirdLevelModel<IItemDetails, API.Documents.BusinessPartnerRelations.IBusinessPartnerRelationsThridLevel>(
                            menuEvent.CurrentForm,
                            ObjectTypes.BusinessPartnerRelationsThirdLevel,
                            slave.BusinessPartnerRelations,
                            slave.Properties.U_LineNum);
                odprRelManager.Initialize(null, null);
                // The initialized model is kept per form unique ID under "manager", so later
                // events on the same form can retrieve it.
                FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", odprRelManager);
            }

            // Both the menu UID and the form type must match. The two user data sources are
            // cleared and the listed items disabled.
            if (menuEvent.MenuUID == "1281" && "DORBEFEN_ItemDetails" == menuEvent.FormTypeEx)
            {
                try
                {
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("ItmNamDs").Value = "";
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("ItmUoMDs").Value = "";
                    string[] editboxesUids = new string[]
                          {
                        "ExpDateCbx",
                        "ExpDsE",
                        "ConDateCbx",
                        "ConDsE",
                        "ShelfEdt",
                        "InsEdt",
                        "wpexEdt",
                        "wpcoEdt",
                        "HierCbx"
                          };
                    // Items are fetched by UID, so a missing item throws and is caught below;
                    // items after it in the list stay enabled.
                    foreach (string s in editboxesUids)
                    {
                        menuEvent.CurrentForm.Items.Item(s).Enabled = false;
                    }
                }
                catch (Exception ex)
                { ExceptionHandler.RegisterError(ex.Message, true, ex); 
                }
            }

            // Menu added by the right-click initializer only for a revisions row in OK mode.
            if (menuEvent.MenuUID == "CM_CrOpBm")
            {
                try
                {

                    Form itemDetailsForm = menuEvent.CurrentForm;
                    IItemDetails itemDetailsDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                    (itemDetailsDoc as UIUDOBean).LoadFromForm(itemDetailsForm);

                    // RevisionRowNo is the 0-based row stored at right-click time; the bound check
                    // keeps it within the revisions loaded from the form.
                    if (ItemDetailsForm.RevisionRowNo< itemDetailsDoc.Revisions.Count)
                    {
                        itemDetailsDoc.Revisions.SetCurrentLine(ItemDetailsForm.RevisionRowNo);

                        // Both the item code and the revision code are needed to find or create a
                        // bill of materials. The finally block below still resets RevisionRowNo
                        // after this return.
                        if (string.IsNullOrEmpty(itemDetailsDoc.U_ItemCode) || string.IsNullOrEmpty(itemDetailsDoc.Revisions.U_Code))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItemCodeRevisionMustBeDefinedError");
                            return;
                        }

                        // False means no BOM code was found for this item and revision, so a new
                        // bill of materials form is opened in add mode.
                        if (!CheckBillOfMaterials(itemDetailsDoc.U_ItemCode, itemDetailsDoc.Revisions.U_Code)) //if not exist, create
                        {
                            Form bomForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
                            try
                            {
                                // The form is frozen while fields are filled and unfrozen in
                                // finally, even when a step throws.
                                bomForm.Freeze(true);
                                IBillOfMaterial billOfMaterial = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                                (billOfMaterial as UIUDOBean).LoadFromForm(bomForm);
                                billOfMaterial.U_ItemCode = itemDetailsDoc.U_ItemCode;
                                billOfMaterial.U_Revision = itemDetailsDoc.Revisions.U_Code;
                                string error = string.Empty;
                                // Fills item "13" of the new form with the item's revisions. The
                                // out error value is not read here.
                                BillOfMaterialsEventHandler.GetRevisions(itemDetailsDoc.U_ItemCode, bomForm.Items.Item("13").Specific, out error);
                                // Add mode is set before LoadToForm, so the item code and revision
                                // appear as a new, unsaved document.
                                bomForm.Mode = BoFormMode.fm_ADD_MODE;
                                (billOfMaterial as UIUDOBean).LoadToForm(bomForm);
                            }
                            catch (Exception ex)
                            {

                                // The wrapped exception goes to the outer catch, which registers
                                // and displays it.
                                throw new Exception(ex.Message, ex);
                            }
                            finally
                            {
                                bomForm.Freeze(false);
                            }

                        }
                        else
                        {
                            // An existing bill of materials is opened directly for the same item
                            // and revision.
                            FormOpener.OpenBillOfMaterials(itemDetailsDoc.U_ItemCode, itemDetailsDoc.Revisions.U_Code);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Resetting to -1 clears the right-click state on every path, so a later click
                    // cannot reuse a stale row.
                    ItemDetailsForm.RevisionRowNo = -1;
                }
            }

            if (menuEvent.MenuUID.StartsWith("CM_OpBTech"))
            {
                string[] splitRowId = menuEvent.MenuUID.Split('|');
                int rowId = 0;
                // A part that does not parse leaves rowId at 0.
                int.TryParse(splitRowId[1], out rowId);
                IItemDetails itemDetailsDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails);
                (itemDetailsDoc as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                itemDetailsDoc.Revisions.SetCurrentLine(rowId - 1);
                FormOpener.OpenBillOfMaterialsTechnology(itemDetailsDoc.U_ItemCode, itemDetailsDoc.Revisions.U_Code);
            }
        }

        /// <summary>
        /// Returns true when a BOM code exists for the item and revision, false when the lookup
        /// returns null or empty.
        /// </summary>
        private bool CheckBillOfMaterials(string itemCode, string revCode)
        {
            // Empty input throws instead of returning false, so callers must check both codes
            // first, as the CM_CrOpBm branch does.
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revCode))
            {
                throw new Exception("Item code and revision code must be specified.");
            }
            try
            {
                if (string.IsNullOrEmpty((API.Tools.ItemUtils.Technology.GetBomCode(string.Empty, itemCode, revCode))))
                {
                    return false;
                }
            }

            catch (Exception ex)
            {
                // Lookup errors are rethrown wrapped, with the original as inner exception.
                throw new Exception(ex.Message, ex);
            }

            return true;
        }
    }
}
