/*
 * Handles events for the form bound by the attribute below: double-clicks in the attachment matrix
 * path column, tab button presses, form load and form resize. A double-click copies the form into
 * a document bean, moves to the clicked attachment line, and writes the bean back to the form.
 * Form load builds a rectangle resizer from the form XML's default size. Resizes then use that
 * resizer together with shared helpers. The isFormResizedForInitialization flag, set on load,
 * makes the first resize after load skip the rectangle resize.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.UDTObjects;
using System;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public class AdditionalBatchDetailsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnDoubleClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only the file path column of the attachment matrix reacts; other double-clicks do
            // nothing.
            if (itemEvent.ItemUID == "attMtx" && itemEvent.ColUID == "fpathCol")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Redraw stays suspended while the bean reads and writes the form, and the
                    // finally block unfreezes it even if loading throws.
                    form.Freeze(true);
                    IAdditionalBatchDetails batchRequest = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdtBtchDetails);

                    (batchRequest as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    // The flag is static on the form class and is cleared here, so a later
                    // double-click only selects the line unless the flag is set again.
                    if (AddtitionalBatchDetailsForm.IsFileDialogDisplayed)
                    {
                        AddtitionalBatchDetailsForm.IsFileDialogDisplayed = false;

                        batchRequest.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(batchRequest.Attachments.U_FullPath))
                        {
                            var path = batchRequest.Attachments.U_FullPath;
                            // The path is cleared and set back to the same value, so the field
                            // receives a fresh assignment rather than staying untouched.
                            batchRequest.Attachments.U_FullPath = "";
                            batchRequest.Attachments.U_FullPath = path;

                            // Only OK mode is switched to update mode; add or find modes are left
                            // as they are.
                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                        }


                    }
                    else
                    {
                        batchRequest.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    }
                    (batchRequest as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Returns the first selected 1-based row, or -1 when no row is selected or the matrix is
        /// empty.
        /// </summary>
        private int GetSelectedRow(SAPbouiCOM.Form form, string matrixUid)
        {
            var matrix = form.Items.Item(matrixUid).Specific as SAPbouiCOM.Matrix;
            int selectedRow = -1;
            for (int i = 1; i <= matrix.RowCount; i++)
            {
                if (matrix.IsRowSelected(i))
                {
                    selectedRow = i;
                    break;
                }
            }

            return selectedRow;
        }

        /// <summary>
        /// Loads a fresh bean from the form only to read its item code.
        /// </summary>
        private static string GetItemCodeValue(SAPbouiCOM.Form form)
        {
            var ItemCode = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.AdtBtchDetails) as CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;
            (ItemCode as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            return ItemCode.U_ItemCode;
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Any of the seven tab buttons switches the visible panel.
            if (itemEvent.ItemUID == "idtBatTab" || itemEvent.ItemUID == "idtGrpTab" || itemEvent.ItemUID == "idtQCTab" || itemEvent.ItemUID == "idtATTab" || itemEvent.ItemUID == "idtCMPTab" || itemEvent.ItemUID == "idtRetTab" || itemEvent.ItemUID == "idtInvTab")
            {
                SwitchPanel(ref itemEvent);
            }
        }



        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The XML path is built from the process's current directory, so a different
                // working directory makes the lookup fail.
                var defaultheight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\AdditionalBatchDetails\\DORBEFEN_AdditionalBatchDetailsForm.xml", FormUID);
                var defaultwidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\AdditionalBatchDetails\\DORBEFEN_AdditionalBatchDetailsForm.xml", FormUID);
                // A zero height or width falls back to 330 by 520, the same size used when reading
                // throws.
                if (defaultheight == 0 || defaultwidth == 0)
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                else
                    rectangleResizer = new Helpers.RectangleResizer(defaultheight, defaultwidth);

            }
            catch (Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(330, 520);
                
            }
            // The next resize event reads and clears this flag.
            isFormResizedForInitialization = true;

        }
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // When the restore helper disables post-resize handling, none of the resizing below
            // runs.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;

            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // The rectangle is resized only on after-action events that are not the first resize
            // following load.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form2 = itemEvent.CurrentForm;
                rectangleResizer.Resize(form2, new string[] { "idtPrpRct"});
            }

            // The general resizer runs only while the form is visible.
            if (form.Visible)
                formresizer.Resize(ref form);
            // Cleared on every resize that gets past the early return.
            isFormResizedForInitialization = false;
        }
    }
}
