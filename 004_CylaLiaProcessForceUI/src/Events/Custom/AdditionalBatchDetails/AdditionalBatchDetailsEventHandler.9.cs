/*
 * Handles SAP Business One item events for the form type named in the EnableEvent attribute:
 * double-clicks on the attachment matrix path column, presses on tab items, and form load. The two
 * double-click phases share a static flag on the form class. The before phase sets the flag when
 * the clicked row has no path. The after phase clears the flag and reassigns the path so the cell
 * refreshes. Each phase loads a new document object from the form while the form is frozen. Form
 * load sizes a resizer from the form's XML definition, falling back to 330 by 520.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tables;
using CylaLia.ProcessForce.API.Documents.Issue;
using CylaLia.ProcessForce.API.Documents.Return;
using CylaLia.ProcessForce.UI.Events.Helpers;



using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.SPExtensions;
using CylaLia.Core.PS;
using CylaLia.Core.DI.Constants;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.CostAccounting;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public class AdditionalBatchDetailsEventHandler : ApplicationItemEvent
    {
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
                        IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.AddionalBatchDetails);
                        (udo as UIUDOBean).LoadFromForm(form);
                        udo.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        if (string.IsNullOrEmpty(udo.Attachments.U_FullPath))
                        {
                            // An empty path only raises the flag and writes nothing back; the
                            // after handler reads the flag and resets it.
                            CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails.AddtitionalBatchDetailsForm.IsFileDialogDisplayed = true;
                        }
                        else
                        {
                            (udo as UIUDOBean).LoadToForm(form);
                        }
                    }
                    finally
                    {
                        // The unfreeze sits in finally so the form is released even if loading or
                        // writing the document throws.
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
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
                        IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.AddionalBatchDetails);
                        (udo as UIUDOBean).LoadFromForm(form);
                        // This branch runs only when the before phase found an empty path on the
                        // same double-click.
                        if (CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails.AddtitionalBatchDetailsForm.IsFileDialogDisplayed)
                        {
                            CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails.AddtitionalBatchDetailsForm.IsFileDialogDisplayed = false;
                            udo.Attachments.SetCurrentLine(itemEvent.Row - 1);
                            if (!string.IsNullOrEmpty(udo.Attachments.U_FullPath))
                            {
                                var path = udo.Attachments.U_FullPath;
                                // Writing an empty string and then the saved value registers a
                                // change on the line even though the final value is the same;
                                // update mode then marks the form as modified.
                                udo.Attachments.U_FullPath = "";
                                udo.Attachments.U_FullPath = path;
                                //hack for refreshing editabled cell
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else
                        {
                            // Without the flag the row is only selected, and the data is written
                            // back unchanged.
                            udo.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        }
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Scans rows 1 through RowCount and returns the first selected row number; returns -1 when
        /// the matrix is empty or no row is selected.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            var matrix = form.Items.Item(matrixUid).Specific as Matrix;
            int selectedRow = -1;
            for (int i = 1; i <= matrix.RowCount; i++)
                if (matrix.IsRowSelected(i))
                {
                    selectedRow = i;
                    break;
                }
            return selectedRow;
        }

        /// <summary>
        /// Reads the item code from the form's current data through a new document object, so
        /// unsaved edits on the form are included.
        /// </summary>
        private static string GetItemCodeValue(Form form)
        {
            var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.AddionalBatchDetails) as IAdditionalBatchDetails;
            (udo as UIUDOBean).LoadFromForm(form);
            return udo.U_ItemCode;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only these seven tab item IDs switch panels; presses on any other item are
                // ignored.
                if (itemEvent.ItemUID == "idtBatTab" ||
                    itemEvent.ItemUID == "idtGrpTab" ||
                    itemEvent.ItemUID == "idtQCTab" ||
                    itemEvent.ItemUID == "idtATTab" ||
                    itemEvent.ItemUID == "idtCMPTab" ||
                    itemEvent.ItemUID=="idtRetTab"||
                    itemEvent.ItemUID=="idtInvTab")
                {
                    SwitchPanel(ref itemEvent);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = 0, width = 0;
                try
                {
                    // Both dimensions come from the same XML file under the working directory and
                    // are looked up by this form's UID.
                    height = Helpers.RectangleResizer.GetDefaultHeight(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\AdditionalBatchDetails\\DORBEFEN_AdditionalBatchDetailsForm.xml"), FormUID);
                    width = Helpers.RectangleResizer.GetDefaultWidth(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\AdditionalBatchDetails\\DORBEFEN_AdditionalBatchDetailsForm.xml"), FormUID);
                    // A zero in either dimension is treated as missing, so a height of 400 with a
                    // width of 0 still gives the 330 by 520 default.
                    if (height == 0 || width == 0)
                        rectangleResizer = new Helpers.RectangleResizer(330, 520);
                    else
                        rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
                catch (Exception ex)
                {
                    // If reading the XML throws, the same default size is used so the form load
                    // continues.
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                // The flag is set after a resizer has been assigned on every path above.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
