/*
 * Reacts to the complaint form's data-selector results and tab clicks, and tracks the form size.
 * OnDataSelectionAfter reads the shared fields dataSelectorType and dataSelectorRow to decide
 * which complaint field or line the selected rows go into. It writes them through a complaint bean
 * that is loaded from the form, changed, and loaded back. It then disposes the selector and resets
 * both fields so the next selection starts clean. CalculateMatrixWidth keeps the last known form
 * size in currentFormWidth and currentFormHeight between calls, and SwitchFolder changes the
 * visible pane for each tab.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Controls.GridControl;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.Database.Locking;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using SBOCF = SAPbouiCOM.Framework;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Complaint;
using CylaLia.Core.UI.Controls.WithDataSource;
using CylaLia.ProcessForce.Utils.Extensions;
using ApplicationArea = CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.ApplicationArea;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    [EnableEvent("DORBEFEN_Complaint")]
    internal partial class ComplaintEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// The data argument is keyed by int and sorted, so data.Keys[0] is the lowest key, the
        /// first selected row. Each value maps column names such as "U_Code" or "empID" to that
        /// row's value.
        /// </summary>
        [LogExtreeme]
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Acts only while a data selector is registered in DataSelectorHolder; otherwise
                // the selection is ignored and nothing is disposed or reset.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    // Forms of any other type are left alone, so the selector state stays as it is
                    // for them.
                    if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_Complaint")
                    {
                        SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);

                        try
                        {
                            // Freezing stops the form from redrawing while several fields are
                            // written back; the finally block unfreezes it even when a branch
                            // throws.
                            form.Freeze(true);

                            if (dataSelectorType == "revision")
                            {
                                // Requires at least one selected row that has at least one column
                                // before reading the "U_Code" entry.
                                if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                                {
                                    // Each branch works as a round trip: a fresh complaint bean
                                    // takes every current form value, one or two fields are
                                    // changed, and the whole bean is written back, so unrelated
                                    // unsaved edits on the form survive.
                                    IComplaint object_ = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaint);
                                    (object_ as UIUDOBean).LoadFromForm(form);
                                    object_.U_RevCode = (string)data[data.Keys[0]]["U_Code"];
                                    (object_ as UIUDOBean).LoadToForm(form);
                                }
                            }
                            else if (dataSelectorType == "batch")
                            {
                                // dataSelectorRow is 1-based and must be positive; a value of 0
                                // means no target row was recorded.
                                if (dataSelectorRow > 0 && data.Count > 0 && data[data.Keys[0]].Count > 0)
                                {
                                    IComplaint object_ = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaint);
                                    (object_ as UIUDOBean).LoadFromForm(form);
                                    object_.Batches.SetCurrentLine(dataSelectorRow - 1);
                                    // Only the first selected row's "DistNumber" is used, even
                                    // when several batches were picked.
                                    object_.Batches.U_Batch = (string)data[data.Keys[0]]["DistNumber"];
                                    (object_ as UIUDOBean).LoadToForm(form);
                                }
                            }
                            else if (dataSelectorType == "serial")
                            {
                                // Same row guard as the batch branch, but every selected row is
                                // used here, not just the first.
                                if (dataSelectorRow > 0 && data.Count > 0 && data[data.Keys[0]].Count > 0)
                                {
                                    IComplaint object_ = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaint);
                                    (object_ as UIUDOBean).LoadFromForm(form);
                                    // Positions at the clicked row, then writes each selection's
                                    // SysNumber and calls Add after each one. Three selected
                                    // serials starting at row 2 therefore begin writing at line
                                    // index 1.
                                    object_.SerialNumbers.SetCurrentLine(dataSelectorRow - 1);
                                    for (int i = 0; i < data.Count; i++)
                                    {
                                        // The cast needs the boxed value to be an int. Any other
                                        // type throws InvalidCastException, which the catch below
                                        // reports.
                                        object_.SerialNumbers.U_SysNumber = (int)data[data.Keys[i]]["SysNumber"];
                                        object_.SerialNumbers.Add();
                                    }
                                    (object_ as UIUDOBean).LoadToForm(form);
                                }
                            }
                            else if (dataSelectorType == "CFL_Originator" && data.Count == 1)
                            {
                                // The choose-from-list branches require exactly one selected row;
                                // a multi-row selection skips them and only cleans up.
                                var object_ = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaint) as IComplaint;
                                (object_ as UIUDOBean).LoadFromForm(form);
                                object_.U_Originator = (int)data[data.Keys[0]]["empID"];
                                // The employee id is stored twice: as an int in U_Originator and
                                // as text in the display field.
                                object_.DS_OriginatorId = (data[data.Keys[0]]["empID"]).ToString();
                                object_.DS_OriginatorFirstName = (string)data[data.Keys[0]]["firstName"];
                                object_.DS_OriginatorLastName = (string)data[data.Keys[0]]["lastName"];

                                // The stored name is built as first name, a space, then last name.
                                // For example, "Ann" and "Lee" become "Ann Lee".
                                object_.U_OriginNam = object_.DS_OriginatorFirstName + " " + object_.DS_OriginatorLastName;
                                object_.SetDefaultSeries();
                                (object_ as UIUDOBean).LoadToForm(form);
                                // Moves an existing document into update mode so the change counts
                                // as unsaved; a document being added stays in add mode.
                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (dataSelectorType == "CFL_Owner" && data.Count == 1)
                            {
                                var object_ = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaint) as IComplaint;
                                (object_ as UIUDOBean).LoadFromForm(form);
                                // Mirrors the originator branch for the owner fields, including
                                // the series reset and the mode change.
                                object_.U_Owner = (int)data[data.Keys[0]]["empID"];
                                object_.DS_OwnerId = (data[data.Keys[0]]["empID"]).ToString();
                                object_.DS_OwnerFirstName = (string)data[data.Keys[0]]["firstName"];
                                object_.DS_OwnerLastName = (string)data[data.Keys[0]]["lastName"];
                                object_.U_OwnerNam = object_.DS_OwnerFirstName + " " + object_.DS_OwnerLastName;
                                object_.SetDefaultSeries();
                                (object_ as UIUDOBean).LoadToForm(form);
                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            else if (dataSelectorType.Equals("CFL_PurchasingGoodsReceipt", StringComparison.InvariantCultureIgnoreCase) && data.Count == 1)
                            {
                                var object_ = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaint) as IComplaint;
                                (object_ as UIUDOBean).LoadFromForm(form);
                                // U_DocNo keeps the receipt's DocEntry, the internal key, while
                                // DS_DocNum keeps the number shown to users.
                                object_.U_DocNo = (data[data.Keys[0]]["DocEntry"]).ToString();
                                object_.DS_DocNum = (data[data.Keys[0]]["DocNum"]).ToString();

                                (object_ as UIUDOBean).LoadToForm(form);
                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors from any branch are reported here rather than thrown, so the
                            // finally block still runs.
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            form.Freeze(false);
                            // The selector form and holder are released after every handled
                            // selection, whether or not a branch matched.
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                            // Clearing the type and row means a later selection without new
                            // settings matches no branch.
                            dataSelectorType = "";
                            dataSelectorRow = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #region HandleEvents
        [LogExtreeme]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Every item event on a DORBEFEN_Complaint form is claimed, whatever the item or
                // event type.
                return string.Equals(itemEvent.FormTypeEx, "DORBEFEN_Complaint");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogExtreeme]
        public int CalculateMatrixWidth(SAPbouiCOM.Form form)
        {
            try
            {
                int result = 0;
                // newFormWidth and newFormHeight are scratch values for this call and are zeroed
                // before returning.
                newFormHeight = form.Height;
                newFormWidth = form.Width;
                int tmpCurrentFormHeight = form.Height;
                int tmpCurrentFormWidth = form.Width;
                // Clamps the size to the default minimum, so the layout is computed for at least
                // the default dimensions.
                if (newFormHeight < defaultFormHeight)
                {
                    newFormHeight = defaultFormHeight;
                }
                if (newFormWidth < defaultFormWidth)
                {
                    newFormWidth = defaultFormWidth;
                }
                #region column width
                // The result from this region is replaced further down; the returned width comes
                // from the Form Width and Height region.
                if (newFormWidth > currentFormWidth)
                {
                    result = result + newFormWidth - currentFormWidth - 35;
                }
                else
                {
                    result = result - (currentFormWidth - newFormWidth - 35);
                }
                #endregion

                #region Form Width and Height
                if (newFormHeight < defaultFormHeight)
                {
                    currentFormHeight = tmpCurrentFormHeight;
                }
                else
                {
                    currentFormHeight = newFormHeight;
                }
                if (newFormWidth < defaultFormWidth)
                {
                    currentFormWidth = tmpCurrentFormWidth;
                    result = 565;
                }
                else
                {
                    currentFormWidth = newFormWidth;
                    // The matrix width is the form width less a 35-pixel margin. For example, a
                    // form 800 wide returns 765 and records 800 as currentFormWidth.
                    result = newFormWidth - 35;
                }
                #endregion

                // Only currentFormWidth and currentFormHeight carry over to the next call.
                newFormHeight = 0;
                newFormWidth = 0;

                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Each tab shows its pane by setting PaneLevel, which is 1 to 4 or 21 for the dashboard
        /// tab. The form settings dialog is enabled only for panes with a matrix, and MatrixUID
        /// points it at that matrix. Clicks on any other item change nothing.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "cplTrsTab")
                {
                    // Each switch is wrapped in Freeze so the pane change and settings update
                    // appear as one redraw.
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "cplRsnMtx";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "cplActTab")
                {
                    form.Freeze(true);
                    // The actions pane has no matrix registered here, so the settings dialog is
                    // turned off.
                    form.Settings.Enabled = false;
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "cplNotTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 3;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "cplAttTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "cplAttMtx";
                    form.PaneLevel = 4;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == ComplaintForm.Controls.Attachments.tabDash)
                {
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 21;
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported through ExceptionHandler instead of being passed to the
                // caller.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        #endregion HandleEvents
    }
}
