/*
 * Handles item events for the additional batch details form: double-clicks on the path column of
 * the attachments matrix, presses on its tab items, and form load. Each double-click handler
 * freezes the form, loads its data into a bean from the UDO factory, adjusts the clicked
 * attachment line and, except for an unchanged non-empty path in the before handler, writes the
 * bean back. The before and after handlers share the static flag
 * AddtitionalBatchDetailsForm.IsFileDialogDisplayed: before sets it when the clicked line has no
 * path, and after clears it and re-applies any path found. Form load sizes the resizer from the
 * form XML or a 330 by 520 fallback.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails;
using PostSharp.Aspects.Advices;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public class AdditionalBatchDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the path column of matrix attMtx is handled; other cells pass through
            // untouched.
            if (itemEvent.ItemUID == "attMtx" && itemEvent.ColUID == "fpathCol")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The finally block unfreezes the form even if loading or writing the bean
                    // throws.
                    form.Freeze(true);
                    var containerBean = (IAdditionalBatchDetails)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ADT_BTCH);
                    (containerBean as UIUDOBean).LoadFromForm(form);
                    containerBean.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    // With a path the bean is written back unchanged; with an empty path only the
                    // shared flag is set, for the after handler to read.
                    if (string.IsNullOrEmpty(containerBean.Attachments.U_FullPath) == false)
                        (containerBean as UIUDOBean).LoadToForm(form);
                    else
                        AddtitionalBatchDetailsForm.IsFileDialogDisplayed = true;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "attMtx" && itemEvent.ColUID == "fpathCol")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var containerBean = (IAdditionalBatchDetails)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ADT_BTCH);
                    (containerBean as UIUDOBean).LoadFromForm(form);

                    // The flag is true only after the before handler saw an empty path, and it is
                    // reset here so a later double-click starts clear.
                    if (AddtitionalBatchDetailsForm.IsFileDialogDisplayed == true)
                    {
                        AddtitionalBatchDetailsForm.IsFileDialogDisplayed = false;
                        containerBean.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        // The path is read again, so a value entered since the before handler is
                        // picked up here.
                        if (string.IsNullOrEmpty(containerBean.Attachments.U_FullPath) == false)
                        {
                            var fullPath = containerBean.Attachments.U_FullPath;
                            // The path is set to empty and then back to its own value, and the
                            // form is then switched to update mode.
                            containerBean.Attachments.U_FullPath = "";
                            containerBean.Attachments.U_FullPath = fullPath;
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else
                    {
                        // Without the flag only the line is selected; the write-back below runs in
                        // both branches.
                        containerBean.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    }
                    (containerBean as UIUDOBean).LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Returns the first selected 1-based row, or -1 when the matrix has no rows or none is
        /// selected.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            Matrix grid = (form.Items.Item(matrixUid).Specific as Matrix);
            int selectedRow = -1;
            for (int i = 1; i <= grid.RowCount; i++)
            {
                if (grid.IsRowSelected(i))
                {
                    selectedRow = i;
                    break;
                }
            }
            return selectedRow;
        }

        /// <summary>
        /// The item code comes from a bean loaded from the form's current values.
        /// </summary>
        private static string GetItemCodeValue(Form form)
        {
            var containerBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ADT_BTCH) as IAdditionalBatchDetails;
            (containerBean as UIUDOBean).LoadFromForm(form);
            return containerBean.U_ItemCode;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any of these seven tab items switches the visible panel.
            if (itemEvent.ItemUID == "idtBatTab" || itemEvent.ItemUID == "idtGrpTab" || itemEvent.ItemUID == "idtQCTab" || itemEvent.ItemUID == "idtATTab"
                || itemEvent.ItemUID == "idtCMPTab" || itemEvent.ItemUID == "idtRetTab" || itemEvent.ItemUID == "idtInvTab")
            {
                SwitchPanel(ref itemEvent);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width are both read from the same form XML under the current
                // directory, looked up by FormUID.
                var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\AdditionalBatchDetails\\DORBEFEN_AdditionalBatchDetailsForm.xml", FormUID);
                var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\AdditionalBatchDetails\\DORBEFEN_AdditionalBatchDetailsForm.xml", FormUID);
                // A zero in either dimension falls back to 330 high by 520 wide, matching the
                // height-then-width order below.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                // Any failure reading the XML uses the same fallback size.
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // The flag is set on every path, whichever size was chosen.
            isFormResizedForInitialization = true;
        }
    }
}
