/*
 * Runs after a context-menu click on the item details form and branches on which menu was chosen.
 * Matrix add and delete go through MatrixContextMenuManager, a business partner relations entry
 * builds a relations model for one property row, Find mode clears and disables fields, and the
 * remaining entries open or create a bill of materials or its technology for one revision. Each
 * branch makes a new empty item details document and fills it from the current form before reading
 * any rows. The add, delete and relations branches exclude each other, but the Find mode,
 * bill-of-materials and technology checks are separate ifs that follow them.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using CylaLia.Core.Connection;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
    using CylaLia.ProcessForce.API.Documents.ItemDetails;
    using CylaLia.ProcessForce.API.Tools;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemDetails")]
    internal class ItemDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// The results of MatrixContextMenuManager.AddRow and DeleteRow are discarded below, and
        /// these attributes declare that to code analysis.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DeleteRow(SAPbouiCOM.ContextMenuInfo,CylaLia.ProcessForce.API.Documents.ItemDetails.IItemDetails)")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.AddRow(SAPbouiCOM.ContextMenuInfo,CylaLia.ProcessForce.API.Documents.ItemDetails.IItemDetails)")]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // GetContextMenuEventType may be called twice for one event, once per comparison.
                // Only the first matching branch of this add, delete and relations chain runs.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // A new empty item details document is handed to AddRow, and the context menu
                    // is disposed afterwards.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // For the revision matrix "idtRevMtx", the row is first deleted from a
                    // document loaded from the form. This checks the document's rules before the
                    // matrix row itself is removed.
                    if (MatrixContextMenuManager.GetMatrixUid(menuEvent) == "idtRevMtx")
                    {
                        try
                        {
                            var itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                            (itemDetails as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                            try
                            {
                                // Matrix row numbers start at 1 and document positions start at 0,
                                // so matrix row 3 becomes position 2. If that revision is used as
                                // a parent in a bill of materials,
                                // ItemDetailsUsedInBOMAsParentException stops the deletion, and
                                // its message goes to the status bar.
                                itemDetails.Revisions.DelRowAtPos(MatrixContextMenuManager.GetMatrixRowNo(menuEvent) - 1);
                            }
                            catch (CylaLia.ProcessForce.API.Documents.ItemDetails.ItemDetailsUsedInBOMAsParentException exc)
                            {
                                // Each early return disposes the context menu first, just as the
                                // success paths do.
                                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                                ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                return;
                            }
                        }
                        catch (Exception exc)
                        {
                            // Any other failure while loading or checking cancels the delete. The
                            // translated message, filled in with the exception text, is both shown
                            // and registered.
                            MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_CannotValidateRevisionForDeletingError", exc.Message);
                            ExceptionHandler.RegisterError(string.Format(Translation.GetTranslatedMessage("DORBEFEN_ItemDetails_CannotValidateRevisionForDeletingError"), exc.Message), true, exc);
                            return;
                        }
                    }

                    // This is reached for any other matrix, or for the revision matrix once the
                    // trial deletion passed. The trial document is dropped, and a fresh one goes
                    // to DeleteRow.
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID.StartsWith("DORBEFEN_BusinessPartnerRel"))
                {
                    var itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                    (itemDetails as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                    int row = BusinessPartnerRelationsForm.GetRowNumberMenuEvent(menuEvent);
                    if (row == 0)
                        return;
                    itemDetails.Properties.SetCurrentLine(row - 1);
                    // The model is scoped to the selected property through its U_LineNum, and it
                    // works on the document's BusinessPartnerRelations collection.
                    var manager = new BusinessPartnerRelationsThirdLevelModel<IItemDetails, IBusinessPartnerRelationsThridLevel>(
                        menuEvent.CurrentForm,
                        ObjectTypes.BusinessPartnerRelationsThirdLevel,
                        itemDetails.BusinessPartnerRelations,
                        itemDetails.Properties.U_LineNum);
                    manager.Initialize();

                    // The initialized model is stored in FormDataHolder under the form's UniqueID
                    // and the key "manager".
                    FormDataHolder.SetResource(menuEvent.CurrentForm.UniqueID, "manager", manager);
                }
                if (menuEvent.MenuUID == "1281") /* Find Mode */
                {
                    // Only the item details form type is handled, even though menu 1281 can arrive
                    // here too.
                    if (menuEvent.FormTypeEx == "DORBEFEN_ItemDetails")
                    {
                        try
                        {
                            // The name and unit of measure user data sources are blanked when Find
                            // mode starts.
                            menuEvent.CurrentForm.DataSources.UserDataSources.Item("ItmNamDs").Value = "";
                            menuEvent.CurrentForm.DataSources.UserDataSources.Item("ItmUoMDs").Value = "";

                            // These items are disabled one by one. If one item is missing, the
                            // error is registered and the items after it are left unchanged.
                            string[] fieldsToDisableNames ={
                                                               "ExpDateCbx","ExpDsE","ConDateCbx","ConDsE","ShelfEdt","InsEdt","wpexEdt","wpcoEdt","HierCbx"
                                                           };

                            foreach (string item in fieldsToDisableNames)
                            {
                                menuEvent.CurrentForm.Items.Item(item).Enabled = false;
                            }
                        }
                        catch (Exception exc)
                        {
                            ExceptionHandler.RegisterError(exc.Message, true, exc);
                        }
                    }
                }
                // This creates or opens a bill of materials for the revision row held in
                // ItemDetailsForm.RevisionRowNo.
                if (menuEvent.MenuUID == "CM_CrOpBm")
                {
                    try
                    {
                        var form = menuEvent.CurrentForm;
                        var itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;

                        (itemDetails as UIUDOBean).LoadFromForm(form);
                        // RevisionRowNo is used as a 0-based revision line. Nothing happens unless
                        // it is below the revision count.
                        if (ItemDetailsForm.RevisionRowNo < itemDetails.Revisions.Count)
                        {
                            itemDetails.Revisions.SetCurrentLine(ItemDetailsForm.RevisionRowNo);
                            // Both the item code and the revision code of the selected line are
                            // required before any bill of materials is looked up.
                            if (string.IsNullOrEmpty(itemDetails.U_ItemCode) || string.IsNullOrEmpty(itemDetails.Revisions.U_Code))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItemCodeRevisionMustBeDefinedError");
                                return;
                            }

                            // If no bill of materials exists for this item and revision, form
                            // "DORBEFEN_2" is opened and prefilled in add mode. Otherwise
                            // FormOpener opens the existing one.
                            if (!CheckBillOfMaterials(itemDetails.U_ItemCode, itemDetails.Revisions.U_Code))
                            {
                                var otherForm = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
                                try
                                {
                                    // The new form is frozen while it is filled, and the finally
                                    // block unfreezes it even if filling fails.
                                    otherForm.Freeze(true);

                                    var otherBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;

                                    otherBean.LoadFromForm(otherForm);
                                    // Only the item code and revision of the loaded bean are
                                    // overwritten. Its other values come from the newly opened
                                    // form.
                                    otherBean.U_ItemCode = itemDetails.U_ItemCode;
                                    otherBean.U_Revision = itemDetails.Revisions.U_Code;

                                    string data = string.Empty;
                                    BillOfMaterialsEventHandler.GetRevisions(itemDetails.U_ItemCode, otherForm.Items.Item("13").Specific, out data);

                                    // Add mode is set before LoadToForm writes the item code and
                                    // revision into the form's fields.
                                    otherForm.Mode = BoFormMode.fm_ADD_MODE;
                                    otherBean.LoadToForm(otherForm);
                                }
                                catch (Exception exc)
                                {
                                    // The wrapped exception reaches the outer catch, which
                                    // registers and displays it.
                                    throw new Exception(exc.Message, exc);
                                }
                                finally
                                {
                                    otherForm.Freeze(false);
                                }
                                return;
                            }
                            FormOpener.OpenBillOfMaterials(itemDetails.U_ItemCode, itemDetails.Revisions.U_Code);
                        }
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                    }
                    finally
                    {
                        // RevisionRowNo goes back to -1 on every path, including the early returns
                        // and errors.
                        ItemDetailsForm.RevisionRowNo = -1;
                    }
                }
                if (menuEvent.MenuUID.StartsWith("CM_OpBTech"))
                {
                    string[] arg = menuEvent.MenuUID.Split('|');
                    int rowNumber = 0;
                    // TryParse leaves rowNumber at 0 if the text after '|' is not a number.
                    int.TryParse(arg[1], out rowNumber);
                    IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails);
                    (itemDetails as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    itemDetails.Revisions.SetCurrentLine(rowNumber - 1);
                    FormOpener.OpenBillOfMaterialsTechnology(itemDetails.U_ItemCode, itemDetails.Revisions.U_Code);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true when a bill of materials code exists for the item and revision. Empty
        /// inputs throw, and other failures are rethrown wrapped with the same message.
        /// </summary>
        private bool CheckBillOfMaterials(string itemCode, string revCode)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revCode))
                throw new Exception("Item code and revision code must be specified.");
            try
            {
                // Only an empty or null result from GetBomCode counts as having no bill of
                // materials.
                var bomCode = ItemUtils.Technology.GetBomCode(string.Empty, itemCode, revCode);
                if (string.IsNullOrEmpty(bomCode))
                    return false;
                return true;
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message, exc);
            }
        }
    }
}
