/*
 * Replaces the standard save of the cost category form with its own save when item "1" is pressed
 * in update mode. It flushes the "CstCatMtx" matrix, reads the categories from the form and writes
 * them through CostCategoryTools. After a successful write it reloads and rebinds the form. A
 * static DeletionStates map, keyed by form UID, records whether rows are pending deletion. It
 * triggers a confirmation before saving, is cleared after each save attempt, and is reset or
 * created when the form closes. The press is always cancelled on this path, so the platform's own
 * handling of item "1" never runs.
 */
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostCategory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostCategory
{
    [EnableEvent("DORBEFEN_CostCategory")]
    class CostCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                // When a deletion is pending, the user must confirm it. The message box returns
                // the 1-based index of the clicked button, so 2 means "No", and the press is
                // cancelled with the form left in update mode. This return happens before the try,
                // so the finally below does not run for it.
                if ((CostCategoryForm.DeletionStates[FormUID]) && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_CostCategory_DeleteData"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 2)
                {
                    this.SetBubbleEvent(false);
                    return;
                }
                try
                {
                    // Only a failed write sets this flag. A failure while reloading is reported,
                    // but the form still moves to OK mode, because nothing was left unsaved.
                    bool isErrorOccured = false;

                    (form.Items.Item("CstCatMtx").Specific as Matrix).FlushToDataSource();

                    try
                    {
                        // If this fails, the error message includes
                        // CostCategoryTools.LastCostCategoryCodeProcessed and
                        // LastCostCategoryNameProcessed as the code and name of the category being
                        // handled when it stopped.
                        CostCategoryTools.UpdateCostCategories(CostCategoryTools.GetCostCategories(form));
                    }
                    catch (Exception ex)
                    {
                        isErrorOccured = true;

                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostCategoryCouldNotBeSaved", ex.Message, CostCategoryTools.LastCostCategoryCodeProcessed, CostCategoryTools.LastCostCategoryNameProcessed);

                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }

                    if (!isErrorOccured)
                    {
                        try
                        {
                            // The form is reloaded and rebound only after a successful write, so
                            // it shows the stored categories.
                            CostCategoryTools.LoadCostCategories(form);
                            CostCategoryTools.SetBindings(form);
                        }
                        catch (Exception ex)
                        {
                            StatusBarTools.DisplayErrorMessage(ex.Message);
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                    }

                    // The pending-deletion flag is cleared whether or not the write succeeded, so
                    // the next press will not ask for confirmation again.
                    CostCategoryForm.DeletionStates[itemEvent.FormUID] = false;

                    if (!isErrorOccured)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_CostCategories_OperationCompleted"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostCategoryCouldNotBeSaved", ex.Message, CostCategoryTools.LastCostCategoryCodeProcessed, CostCategoryTools.LastCostCategoryNameProcessed);

                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Cancelling here in every case, success included, is what keeps the
                    // platform's standard update from running after this handler has already
                    // saved.
                    this.SetBubbleEvent(false);
                }
            }
        }
        /// <summary>
        /// Closing leaves an entry set to false for this UID: an existing one is overwritten and a
        /// missing one is added. A form later opened under the same UID therefore starts with no
        /// pending deletion.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (CostCategoryForm.DeletionStates.ContainsKey(FormUID))
                CostCategoryForm.DeletionStates[FormUID] = false;
            else
                CostCategoryForm.DeletionStates.Add(FormUID, false);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CostCategory";
        }
    }
}
