/*
 * Handles item events on the routing form. It opens or fills distribution-rule selection for
 * resource lines, and it picks single- or multi-select choose-from-lists for operation cells. It
 * also toggles whether cycle capacity can be edited, sends row-header clicks to the operation or
 * resource row handlers, refreshes the form after validation in add mode, and passes on resize.
 * Most handlers build an IRouting from the form with UdoFactoryClass.CreateDocument and
 * LoadFromForm, then read its operation or resource lines. The handlers share fields such as
 * application, gridUids, ItemsToValidate, formRestoreAdjHelper and formresizer.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;

using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.LogDiff;

using SAPbouiCOM;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.UI.Events.Custom;
#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    partial class RoutingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Tries to apply distribution codes already typed into the matrix first. The selection
        /// dialog opens only when there are no such codes or they could not be stored.
        /// </summary>
        private void OpenSelectDistributionRuleForm(String cflUID, int row, string ParentForm, Form form, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form MainForm = application.Forms.Item(ParentForm);
            var ocrCodes = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);

            var wasOcrCodesSet = false;
            // Codes are written straight into the document only for the rtgOprRsc item; for any
            // other item wasOcrCodesSet stays false.
            if (!String.IsNullOrEmpty(ocrCodes) && itemEvent.ItemUID.Equals("rtgOprRsc"))
            {
                wasOcrCodesSet = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.Routing, "rtgOprRsc", itemEvent.Row, MainForm, ocrCodes);
            }

            // Falls back to the dialog in two cases: the matrix held no codes, or storing them
            // failed.
            if (String.IsNullOrEmpty(ocrCodes) || !wasOcrCodesSet)
            {
                var formDispatcher = FormDispatcher.Dispatch("DORBEFEN_SDRF");

                formDispatcher.LoadForm();
                // The dialog is found as the active form right after LoadForm. It is read before
                // the try block so the finally block can always unfreeze it.
                Form dfrmx = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    Form resfrm = ConnectionHolder.Application.Forms.Item(ParentForm);
                    dfrmx.Freeze(true);
                    // These data sources tell the dialog which form and row opened it. BaseRowDS
                    // is replaced further down with the position of the matching resource line.
                    dfrmx.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = form.UniqueID;
                    dfrmx.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                    List<String> OcrCodesList = new List<string>();

                    //Selecting distribution rule inside grid will reference to routing resource lines
                    IRouting rtg = UdoFactoryClass.CreateDocument("", ObjectTypes.Routing);

                    DataTable origDataTable = resfrm.DataSources.DataTables.Item("OprRscDT");
                    DBDataSource scrDataSource = resfrm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");

                    List<string> fieldsToCopy = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                    // Copies only the four key fields from the grid's data table into the
                    // @DORBEFEN_RTG3 source, and does so before the document is loaded from the
                    // form.
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(origDataTable, scrDataSource, fieldsToCopy);

                    rtg.LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));
                    Grid grid = resfrm.Items.Item("rtgRscGrd").Specific as Grid;

                    // The grid row is first mapped to its data table index, and that row's
                    // U_LineNum is then used to find the matching resource line in the document.
                    int formline = grid.DataTable.GetValue("U_LineNum", grid.GetDataTableRowIndex(row));
                    IRoutingOperationResources rto = rtg.OperationResources.Where(p => p.U_LineNum == formline).FirstOrDefault();

                    // Turns the line's position into a one-based pointer, so a CurrentPos of 2 is
                    // sent as 3.
                    int pointer = (rto as ChildBeans).CurrentPos + 1;

                    dfrmx.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = pointer.ToString();
                    // The five distribution codes are added in dimension order (1 to 5).
                    // LoadDistributionRules then receives them as the current selection.
                    OcrCodesList.Add(rto.U_OcrCode);
                    OcrCodesList.Add(rto.U_OcrCode2);
                    OcrCodesList.Add(rto.U_OcrCode3);
                    OcrCodesList.Add(rto.U_OcrCode4);
                    OcrCodesList.Add(rto.U_OcrCode5);


                    dfrmx.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.GeneralResource.ToString();
                    SelectDistributionRuleEventHandler.LoadDistributionRules(dfrmx, OcrCodesList.ToArray());
                }
                finally
                {
                    dfrmx.Freeze(false);
                    // Runs even when an exception occurs, so the dialog never stays frozen and the
                    // event is always cancelled.
                    SetBubbleEvent(false, "");
                }
            }           
        }

        /// <summary>
        /// Chooses a choose-from-list for the operation code and name columns based on the clicked
        /// row. For example, with 3 operations, clicking row 3 gets the multi-select lists, while
        /// rows 1 and 2 get the single-select ones.
        /// </summary>
        public override void OnPickerClickedBefore(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form mainForm = itemEvent.CurrentForm;
            if (itemEvent.ColUID == "oprCodCol" || itemEvent.ColUID == "oprNamCol")
            {
                IRouting rtg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                rtg.LoadFromForm(mainForm);

                var matrix = mainForm.Items.Item("rtgOprMtx").Specific as Matrix;
                var oprCodCol = matrix.Columns.Item("oprCodCol");
                var oprNamCol = matrix.Columns.Item("oprNamCol");

                if (itemEvent.Row == rtg.Operations.Count)
                {
                    oprCodCol.ChooseFromListUID = "CFL_OPR_CODE_MULTI";
                    oprNamCol.ChooseFromListUID = "CFL_OPR_NAME_MULTI";
                }
                else
                {
                    oprCodCol.ChooseFromListUID = "CFL_OPR_CODE";
                    oprNamCol.ChooseFromListUID = "CFL_OPR_NAME";
                }
                // The aliases are set on every click, whichever list was chosen.
                oprCodCol.ChooseFromListAlias = "U_OprCode";
                oprNamCol.ChooseFromListAlias = "U_OprName";
            }
        }

        public override void OnItemPressedAfter(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Row >= 0 skips clicks that have no data row. The cycle-capacity cell becomes
            // editable only when the row's cycles box is checked.
            if (itemEvent.ItemUID.Equals("rtgRscGrd") && itemEvent.ColUID.Equals("U_HasCycles") && itemEvent.Row >= 0)
            {
                Form frm = itemEvent.CurrentForm;
                var row = itemEvent.Row;
                var grid = frm.Items.Item(itemEvent.ItemUID).Specific as Grid;
                var dataTable = grid.DataTable;

                var coHasCicles = dataTable.Columns.Item("U_HasCycles");
                var coCyclesCapacity = dataTable.Columns.Item("U_CycleCap");

                // The checkbox value is read at the data table index of the row. The editable
                // setting is given row+1, so event row 0 becomes setting row 1.
                grid.CommonSetting.SetCellEditable(row+1, GetGridColumnNumber(grid, "U_CycleCap"), CyclesChecked(coHasCicles.Cells.Item(grid.GetDataTableRowIndex(row))));
            }
            if (gridUids.Contains(itemEvent.ItemUID))
            {
                // Only clicks on the row header or row-number column count as a row change, and
                // each grid is sent to its own handler.
                if ((itemEvent.ColUID == "RowsHeader" || "rowNoCol" == itemEvent.ColUID) && itemEvent.Row >= 0)
                {
                    switch (itemEvent.ItemUID)
                    {
                        case "rtgOprMtx":
                            OperationsRowChanged(ConnectionHolder.Application.Forms.Item(FormUID), itemEvent.Row);
                            break;
                        case "rtgRscGrd":
                            ResourcesRowChanged(ConnectionHolder.Application.Forms.Item(FormUID), itemEvent.Row, true);
                            break;
                    }
                }
            }
        }
       
        public override void OnGotFocusAfter(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectAfter(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rtgOprCbx")
            {
                Form frm = itemEvent.CurrentForm;
                // Remembers whether the form was in OK mode so that mode can be restored after the
                // resource combo is reloaded.
                bool oldmodeok = frm.Mode == BoFormMode.fm_OK_MODE;
                Object value;
                value = frm.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx;
                // The selected operation code is read from the OprCdCbxDS user data source, not
                // from the combo item.
                ResourceComboBoxChanged(frm, Convert.ToString(value), true);

                if (oldmodeok)
                    frm.Mode = BoFormMode.fm_OK_MODE;
            }
        }

        public override void OnValidateAfter(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form frm = itemEvent.CurrentForm;
                // In add mode the routing is loaded from the form and written straight back, so
                // the form shows the document's view of the new values.
                if (frm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    IRouting rtg = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Routing) as IRouting;
                    rtg.LoadFromForm(frm);
                    rtg.LoadToForm(frm);
                }

                // Editing the distribution-code column clears the stored codes for that row.
                if (itemEvent.ItemUID.Equals("rtgOprRsc") && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    Form MainForm = application.Forms.Item(itemEvent.FormUID);
                    SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.Routing, "rtgOprRsc", itemEvent.Row, MainForm);
                }
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Returns early while the restore helper has resize handling turned off. Otherwise the
            // helper adjusts the form first, then the resizer lays out its items.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            formresizer.Resize(ref form);
        }

        /// <summary>
        /// Marks a form as changed unless it is in find mode. It does this by clicking the
        /// dataChdChx checkbox; if the click throws, it sets update mode directly instead.
        /// </summary>
        internal static void SetUpdateFormModeHelper(Form form)
        {
            if (form.Mode != BoFormMode.fm_FIND_MODE)
                try
                {
                    CylaLia.ProcessForce.Tools.FormTools.ClickOnCheckBox(form, "dataChdChx");
                }
                catch
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
        }
    }
}
