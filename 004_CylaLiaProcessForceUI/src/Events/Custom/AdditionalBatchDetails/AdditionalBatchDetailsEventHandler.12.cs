/*
 * Handles item events for the form named in the EnableEvent attribute, covering its attachments
 * matrix, its tab buttons and its initial size. Double-clicking the file path column runs two
 * handlers in turn that share the static AddtitionalBatchDetailsForm.IsFileDialogDisplayed flag.
 * The Before handler sets the flag when the clicked line has no path. The After handler consumes
 * the flag, and if a path is then present it moves the form into update mode. On form load, a
 * default height and width are read from the form's XML definition, with 330 by 520 as the
 * fallback.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    using System;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
    using CylaLia.ProcessForce.Application;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails;
    using SAPbouiCOM;
    using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_AdtBtch")]
    public class AdditionalBatchDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the document from the form's current data and points it at the clicked attachment
        /// line. A line that already has a path is written back to the form as is. An empty path
        /// only raises the flag for OnDoubleClickAfter. The form stays frozen throughout, and the
        /// finally block unfreezes it even if loading fails.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "attMtx" && itemEvent.ColUID == "fpathCol")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        IAdditionalBatchDetails additionalBatchDetailsDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OADTD);
                        (additionalBatchDetailsDocument as UIUDOBean).LoadFromForm(form);
                        additionalBatchDetailsDocument.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(additionalBatchDetailsDocument.Attachments.U_FullPath))
                        {
                            (additionalBatchDetailsDocument as UIUDOBean).LoadToForm(form);
                        }
                        else
                        {
                            // The flag is accessed through the form's class name, so it carries
                            // over to the After handler for this same double-click.
                            AddtitionalBatchDetailsForm.IsFileDialogDisplayed = true;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reloads the document from the form, because the form may have changed since the Before
        /// handler ran. It then writes the document back to the form whether or not the flag was
        /// set.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "attMtx" && itemEvent.ColUID == "fpathCol")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        IAdditionalBatchDetails additionalBatchDetailsDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OADTD);
                        (additionalBatchDetailsDocument as UIUDOBean).LoadFromForm(form);
                        // Clearing the flag here ensures that a set flag is handled once only, by
                        // the next After event on this column.
                        if (AddtitionalBatchDetailsForm.IsFileDialogDisplayed)
                        {
                            AddtitionalBatchDetailsForm.IsFileDialogDisplayed = false;
                     
                            additionalBatchDetailsDocument.Attachments.SetCurrentLine(itemEvent.Row-1);
                            if (!string.IsNullOrEmpty(additionalBatchDetailsDocument.Attachments.U_FullPath))
                            {
                           
                                {
                                    // The path ends up with its original value. It is blanked and
                                    // then reassigned, after which the form is put in update mode.
                                    var temp = additionalBatchDetailsDocument.Attachments.U_FullPath;
                                    additionalBatchDetailsDocument.Attachments.U_FullPath = "";
                                    additionalBatchDetailsDocument.Attachments.U_FullPath = temp;
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        else
                        {
                            // The flag was not set, so the line already had a path before the
                            // double-click. The line is only selected before the unchanged
                            // document is written back.
                            additionalBatchDetailsDocument.Attachments.SetCurrentLine(itemEvent.Row-1);
                          
                        }

                        (additionalBatchDetailsDocument as UIUDOBean).LoadToForm(form);

                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the first selected row as a 1-based index. It returns -1 when no row is selected
        /// or the matrix is empty.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            Matrix oMatrix = form.Items.Item(matrixUid).Specific as Matrix;
            int selectedMatrixRowIndex = -1;
            for (int i = 1; i <= oMatrix.RowCount; i++)
            {
                if (oMatrix.IsRowSelected(i))
                {
                    selectedMatrixRowIndex = i;
                    break;
                }
            }

            return selectedMatrixRowIndex;
        }

        /// <summary>
        /// Loads a fresh document from the form just to read its item code, so the result reflects
        /// the form's data at the time of the call.
        /// </summary>
        private static string GetItemCodeValue(Form form)
        {
            var additionalBatchDetailsDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OADTD) as IAdditionalBatchDetails;
            (additionalBatchDetailsDocument as UIUDOBean).LoadFromForm(form);
            return additionalBatchDetailsDocument.U_ItemCode;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only these seven tab items switch the visible panel. Presses on any other item
                // are ignored.
                if (itemEvent.ItemUID == "idtBatTab" || itemEvent.ItemUID == "idtGrpTab" || itemEvent.ItemUID == "idtQCTab" || itemEvent.ItemUID == "idtATTab" || itemEvent.ItemUID == "idtCMPTab" || itemEvent.ItemUID == "idtRetTab" || itemEvent.ItemUID == "idtInvTab")
                {
                    SwitchPanel(ref itemEvent);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Both dimensions come from the form XML under the process's current
                    // directory, looked up by FormUID.
                    var height = Helpers.RectangleResizer.GetDefaultHeight(
                        Environment.CurrentDirectory + @"\UI\Forms\Custom\AdditionalBatchDetails\DORBEFEN_AdditionalBatchDetailsForm.xml",
                        FormUID);
                    var width =
                        Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\AdditionalBatchDetails\DORBEFEN_AdditionalBatchDetailsForm.xml", FormUID);
                    // A zero for either dimension discards both values. For example, a height of
                    // 400 with a width of 0 still results in 330 by 520.
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception)
                {
                    // Any failure while reading the XML falls back to the same 330 by 520 size, so
                    // form load does not fail because of sizing.
                    rectangleResizer = new RectangleResizer(330, 520);
                }
        // The flag is set on every path through this method, whether the size came from the XML or
        // from the fallback.
        isFormResizedForInitialization = true;
        }
            catch (Exception)
            {
                throw;
            }
        }



    }
}
