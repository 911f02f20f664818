/*
 * Handles item events for the additional batch details form: double-clicks on the file path column
 * of the attachment matrix, presses on its tab items, and the form's load. The before and after
 * double-click handlers work together through the static
 * AddtitionalBatchDetailsForm.IsFileDialogDisplayed flag. The before handler sets the flag when
 * the clicked attachment line has no path. The after handler then clears it and, if a path is now
 * present, switches the form to update mode. Each handler builds a fresh document object from the
 * form rather than keeping one between calls.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails;
using CylaLia.ProcessForce.UI.Forms.Custom.Production;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent(ToFormType.DORBEFEN_AdtBtch)]
    public class AdditionalBatchDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a double-click in the fpathCol column of attMtx is handled; every other
                // item or column falls through untouched.
                if (itemEvent.ItemUID == "attMtx" && itemEvent.ColUID == "fpathCol")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing holds the form's redraw while it is read and rewritten, and the
                        // finally block unfreezes it even if loading throws.
                        form.Freeze(true);
                        IAdditionalBatchDetails additionalBatchDetailsUdo = (IAdditionalBatchDetails)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails);
                        (additionalBatchDetailsUdo as UIUDOBean).LoadFromForm(form);
                        additionalBatchDetailsUdo.Attachments.SetCurrentLine(itemEvent.Row - 1);

                        // With an empty path the form is left untouched and only the flag is
                        // raised for the after handler. With a path already set, the document is
                        // written back to the form as loaded.
                        if (String.IsNullOrEmpty(additionalBatchDetailsUdo.Attachments.U_FullPath))
                        {
                            AddtitionalBatchDetailsForm.IsFileDialogDisplayed = true;
                        }
                        else
                        {
                            (additionalBatchDetailsUdo as UIUDOBean).LoadToForm(form);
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
                        IAdditionalBatchDetails additionalBatchDetailsUdo = (IAdditionalBatchDetails)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails);
                        (additionalBatchDetailsUdo as UIUDOBean).LoadFromForm(form);
                        // The flag is true only when the before handler found an empty path on
                        // this double-click. Resetting it here means the next double-click starts
                        // from false.
                        if (AddtitionalBatchDetailsForm.IsFileDialogDisplayed == true)
                        {
                            AddtitionalBatchDetailsForm.IsFileDialogDisplayed = false;
                            additionalBatchDetailsUdo.Attachments.SetCurrentLine(itemEvent.Row - 1);
                            if (!String.IsNullOrEmpty(additionalBatchDetailsUdo.Attachments.U_FullPath))
                            {
                                // The path is cleared and then written back with its own value
                                // before the form is put into update mode.
                                string path = additionalBatchDetailsUdo.Attachments.U_FullPath;
                                additionalBatchDetailsUdo.Attachments.U_FullPath = "";
                                additionalBatchDetailsUdo.Attachments.U_FullPath = path;
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else
                        {
                            // Without the flag the clicked line is still selected, so the
                            // write-back below acts on that line.
                            additionalBatchDetailsUdo.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        }
                        (additionalBatchDetailsUdo as UIUDOBean).LoadToForm(form);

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
        /// Scans rows 1 to RowCount and returns the first selected 1-based row, or -1 when no row
        /// is selected or the matrix has no rows.
        /// </summary>
        int GetSelectedRow(Form form, string matrixUid)
        {
            Matrix mItem = (form.Items.Item(matrixUid).Specific as Matrix);
            int selectedRow = -1;
            for (int i = 1; i <= mItem.RowCount; i++)
            {
                if (mItem.IsRowSelected(i))
                {
                    selectedRow = i;
                    break;
                }
            }
            return selectedRow;
        }
        /// <summary>
        /// Builds a document from the form's current values and returns its U_ItemCode.
        /// </summary>
        static string GetItemCodeValue(Form form)
        {
            var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
            (udo as UIUDOBean).LoadFromForm(form);
            return udo.U_ItemCode;
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only these seven tab items are passed to SwitchPanel; any other pressed item is
                // ignored.
                if (itemEvent.ItemUID == "idtBatTab"
                   || itemEvent.ItemUID == "idtGrpTab"
                   || itemEvent.ItemUID == "idtQCTab"
                   || itemEvent.ItemUID == "idtATTab"
                   || itemEvent.ItemUID == "idtCMPTab"
                   || itemEvent.ItemUID == "idtRetTab"
                   || itemEvent.ItemUID == "idtInvTab")
                    SwitchPanel(ref itemEvent);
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
                    // Both sizes are read from the form definition XML under the process's current
                    // directory, so the result depends on the directory the process runs from.
                    var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\AdditionalBatchDetails\\DORBEFEN_AdditionalBatchDetailsForm.xml", FormUID);
                    var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\AdditionalBatchDetails\\DORBEFEN_AdditionalBatchDetailsForm.xml", FormUID);
                    // A zero height or width falls back to 330 by 520, the same size used when
                    // reading the XML throws.
                    if (defaultHeight == 0
                        || defaultWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);

                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Set only after rectangleResizer has been assigned, whether from the XML sizes or
                // the fallback.
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
