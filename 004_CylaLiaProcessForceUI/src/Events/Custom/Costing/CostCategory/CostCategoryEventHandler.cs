/*
 * Saves the cost-category form itself when its item "1" is pressed in update mode. If a per-form
 * deletion flag is set, it first asks the user to confirm and stops on "No". It then flushes the
 * matrix, writes the categories, reloads them and rebinds the form, then clears the flag. On
 * success it returns the form to OK mode. Standard handling of that press is always cancelled, and
 * closing a form resets or creates its flag.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostCategory;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostCategory
{
    [EnableEvent("DORBEFEN_CostCategory")]
    internal class CostCategoryEventHandler : ApplicationItemEvent
    {
        public CostCategoryEventHandler()
        { }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                // A set flag means rows were removed, so the user must confirm before data is
                // deleted.
                if (CostCategoryForm.DeletionStates[FormUID])
                {
                    String msg = Translation.GetTranslatedMessage("DORBEFEN_CostCategory_DeleteData");
                    // The default button is 2 ("No"), and the return value is the 1-based index of
                    // the pressed button, so 2 means the user declined.
                    int msgR = ConnectionHolder.Application.MessageBox(msg, 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "");

                    if (msgR == 2)
                    {
                        // Cancelling here leaves the form in update mode with its edits intact.
                        SetBubbleEvent(false);
                        return;
                    }
                }

                try
                {
                    // Freezing stops redraws while the matrix is reloaded; the finally block
                    // always unfreezes.
                    form.Freeze(true);
                    bool hasError = false;
                    (form.Items.Item("CstCatMtx").Specific as SAPbouiCOM.Matrix).FlushToDataSource();
                    // The matrix is flushed first so that GetCostCategories reads the rows as
                    // currently edited.
                    try
                    {
                        CostCategoryTools.UpdateCostCategories(CostCategoryTools.GetCostCategories(form));
                    }
                    catch (Exception ex1)
                    {
                        // A failed save skips the reload and the mode change, so the user's
                        // unsaved rows stay on screen.
                        hasError = true;
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostCategoryCouldNotBeSaved", new object[] { ex1.Message, CostCategoryTools.LastCostCategoryCodeProcessed, CostCategoryTools.LastCostCategoryNameProcessed });
                        ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                    }

                    if (!hasError)
                    {
                        try
                        {
                            // Reloading and then rebinding makes the form show the stored state
                            // after a save.
                            CostCategoryTools.LoadCostCategories(form);
                            CostCategoryTools.SetBindings(form);
                        }
                        catch (Exception ex1)
                        {
                            StatusBarTools.DisplayErrorMessage(ex1.Message);
                            ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                        }
                    }

                    // The flag is cleared even when saving failed.
                    CostCategoryForm.DeletionStates[itemEvent.FormUID] = false;

                    if (!hasError)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_CostCategories_OperationCompleted"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostCategoryCouldNotBeSaved", new object[] { ex.Message, CostCategoryTools.LastCostCategoryCodeProcessed, CostCategoryTools.LastCostCategoryNameProcessed });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Cancelling the bubble stops the standard button action from running, because
                    // this handler has already done the save.
                    SetBubbleEvent(false);
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is reset or created here so that later lookups by this form UID find an
            // entry.
            if (CostCategoryForm.DeletionStates.ContainsKey(FormUID))
                CostCategoryForm.DeletionStates[FormUID] = false;
            else
                CostCategoryForm.DeletionStates.Add(FormUID, false);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_CostCategory");
        }
    }
}
