/*
 * Handles item events on the operation form and its Resources matrix. A cost-center
 * choose-from-list either writes typed cost-center codes straight into the operation record or
 * opens the distribution rule selection form. That form receives the parent form, row, object type
 * and the line's five current codes through its user data sources. The test protocol link opens
 * the matching protocol master data form, and the cycles checkbox switches whether that row's
 * cycles capacity cell can be edited. The resource combo box saves the PerRes table back to
 * @DORBEFEN_OPR3 before reloading it for the newly chosen resource.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using System.Dynamic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.Operation;


namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public partial class OperationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Handles a cost-center lookup on an operation line. Codes typed into the matrix are
        /// applied directly when possible; otherwise the distribution rule selection form is opened
        /// and seeded for this row. In both paths the event stops bubbling.
        /// </summary>
        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm,ref PItemEvent itemEvent)
        {
            var OperationForm = application.Forms.Item(ParentForm);

            // An empty result means nothing was typed, so the selection form is opened instead.
            string ocrCode = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
            

            //Checking wether the inputed cost centers are valid.

            var updated = false;
            // Direct writing is attempted only for the Resources matrix, so codes typed in any
            // other item still go to the selection form.
            if (!string.IsNullOrEmpty(ocrCode) && itemEvent.ItemUID.Equals("Resources"))
             updated  = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.UDO_F_DORBEFEN_OPERATION_D, "Resources", itemEvent.Row, OperationForm, ocrCode);

            // A successful direct write ends the handling here. If the write failed, the code
            // falls through and the user picks the rules by hand.
            if (!string.IsNullOrEmpty(ocrCode) && updated)
            {
                itemEvent.BubbleEvent = false;
                return;
            }

            FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
            // The form loaded on the line above is expected to be the active form at this point,
            // so it is taken as the selection form.
            var SelForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
          
            try
            {
                SelForm.Freeze(true);

                // These three data sources tell the selection form which form, row and object type
                // to write back to.
                SelForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = ParentForm;
                SelForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                var ocrCodes = new List<string>();
                dynamic updateFields = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_F_DORBEFEN_OPERATION_D);
                updateFields.LoadFromForm(CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(ParentForm));
                SelForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = ((int)Objects.UDO_F_DORBEFEN_OPERATION_D).ToString();
                updateFields.OperationResources.SetCurrentLine(row-1);
                ocrCodes.Add(updateFields.OperationResources.U_OcrCode);
                ocrCodes.Add(updateFields.OperationResources.U_OcrCode2);
                ocrCodes.Add(updateFields.OperationResources.U_OcrCode3);
                ocrCodes.Add(updateFields.OperationResources.U_OcrCode4);
                ocrCodes.Add(updateFields.OperationResources.U_OcrCode5);
                SelectDistributionRuleEventHandler.LoadDistributionRules(SelForm, ocrCodes.ToArray());
            }
            finally
            {
                // Runs even if loading fails, so the selection form never stays frozen.
                SelForm.Freeze(false);
                //Unbubbling the cost center event to prevent its default behaviour of blanking the destination field after closing the CFL.

                SetBubbleEvent(false);
                

            }
            return;

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "TstPrNLnk")
            {
                try
                {
                    SAPbouiCOM.Form Form = itemEvent.CurrentForm;
                    // The form's current values are loaded into the operation document so the test
                    // protocol number reflects unsaved edits.
                    var TheUDO = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_F_DORBEFEN_OPERATION_D) as CylaLia.ProcessForce.API.Documents.Operation.IOperation;
                    TheUDO.LoadFromForm(Form);
                    // The default link action is suppressed before the lookup, so it stays
                    // suppressed even when no protocol is found.
                    SetBubbleEvent(false);
                    // Looks up the Code of the @DORBEFEN_OTCL row whose U_TestPrclCode equals the
                    // operation's test protocol number. An empty result opens nothing.
                    var code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", TheUDO.U_TestProtocolNo);
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_51", code, ObjectTypes.UDO_F_DORBEFEN_TESTPRC_H, false);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are reported through the shared exception handler rather than
                    // thrown back into the event loop.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }

        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only to the cycles checkbox column of the Resources matrix. SwitchPanel below
            // runs for every pressed item.
            if(itemEvent.ItemUID.Equals("Resources")&& itemEvent.ColUID.Equals("HCycCol"))
            {
                var currentForm = itemEvent.CurrentForm;
                int row = itemEvent.Row;
                Matrix matrix = currentForm.Items.Item("Resources").Specific as Matrix;
                // The handler runs after the press, so this reads the checkbox's new state.
                var isCyclesColumnChecked = (matrix.Columns.Item("HCycCol").Cells.Item(row).Specific as CheckBox).Checked;

                int CyclesColumnInternalNumber = GetCyclesCapacityColumnNumber(matrix);
                 
                var mcs = matrix.CommonSetting;
                if (isCyclesColumnChecked)
                {
                    // The pre-decrement turns the 1-based position into the 0-based column index
                    // that SetCellEditable expects. For example, position 4 becomes index 3.
                    mcs.SetCellEditable(row, --CyclesColumnInternalNumber, true);
                }
                else if (!isCyclesColumnChecked)
                {
                    mcs.SetCellEditable(row, --CyclesColumnInternalNumber, false);
                    
                }

            }


            SwitchPanel(ref itemEvent);
        }


        /// <summary>
        /// Returns the 1-based position of the CycCapCol column in matrix order, or -1 when the
        /// matrix has no such column.
        /// </summary>
        private int GetCyclesCapacityColumnNumber(SAPbouiCOM.Matrix matrix)
        {
            int i = 0;
            foreach (SAPbouiCOM.Column col in matrix.Columns)
            {
                i++;
                if (col.UniqueID.Equals("CycCapCol"))
                {
                    return i;
                }
            }
            return -1;
        }



        private string getPrpName(string prpCode)
        {
            return ProcessForce.API.Tools.ItemUtils.Technology.GetOperationPropertyName(string.Empty, prpCode);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "resCbx" && itemEvent.ItemChanged)
            {
                SAPbouiCOM.Form form1 = itemEvent.CurrentForm;
                try
                {
                    form1.Freeze(true);
                    ResourceComboBoxChanged(form1);
                }
                finally
                {
                    form1.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Makes the given row the only one with defCol checked.
        /// </summary>
        private void ResourceIsDefaultCliced(SAPbouiCOM.Form frm, int row)
        {
            SAPbouiCOM.Matrix cal = frm.Items.Item("Resources").Specific as SAPbouiCOM.Matrix;
            // Rows at or past RowCount are ignored. For example, with 4 rows, row 4 returns
            // without changing anything.
            if (row > cal.RowCount || row == cal.RowCount)
            {
                return;
            }
            try
            {
                // The clicking flag stays true while the checkboxes are changed here, and finally
                // resets it even if setting a cell fails.
                this.clicking = true;
                frm.Freeze(true);

                // Visits rows 1 through RowCount. For row 2 of 4, row 2 is checked and rows 1, 3
                // and 4 are cleared.
                for (int i = 1; i < cal.RowCount + 1; i++)
                {
                    ((CheckBox)cal.GetCellSpecific("defCol", i)).Checked = ((row) == i);
                }
            }
            finally
            {
                this.clicking = false;
                frm.Freeze(false);
            }
        }

        private void ResourceComboBoxChanged(SAPbouiCOM.Form frm)
        {

            // The PerRes table holds the properties of one resource at a time, taken out of
            // @DORBEFEN_OPR3.
            DataTable datat = frm.DataSources.DataTables.Item("PerRes");

            string prpCode = frm.DataSources.UserDataSources.Item("OPRRsc").Value.Trim();

            DBDataSource dbdatas = frm.DataSources.DBDataSources.Item("@DORBEFEN_OPR3");
            List<string> colTableToDbMap = new List<string>() { "U_OprRscCode" };
            List<string> whereKeys = new List<string>() { "U_LineNum" };

            // Before clearing, the PerRes rows of the previously shown resource are written back
            // to @DORBEFEN_OPR3, matched on U_LineNum. Reversing these steps would lose edits made
            // to that resource.
            CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDataTableToDBDataSource(datat, dbdatas, colTableToDbMap, whereKeys);

            datat.Rows.Clear();

            // An empty or "0" selection leaves the property table empty.
            if (prpCode == "" || prpCode == "0")
                return;


            Dictionary<string, string> where = new Dictionary<string, string>();
            where.Add("U_OprRscCode", prpCode);

            // Reloads only the @DORBEFEN_OPR3 rows whose U_OprRscCode equals the chosen resource.
            CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(datat, dbdatas, where);
            FillResPropname(frm);

            FillResWordName(frm);
        }


        /// <summary>
        /// Appends to the data table every data source row whose U_OprRscCode equals comboValue,
        /// also filling in the property name for each row.
        /// </summary>
        private void MoveToDataTable(DataTable datat, string comboValue, DBDataSource dbdatas)
        {
            // offset counts the rows appended so far, so it is the target row index, while i walks
            // every data source row.
            int offset = 0;
            // The values are compared as integers, so "07" matches "7". A non-numeric value on
            // either side throws FormatException.
            for (int i = 0; i < dbdatas.Size; i++)
                if (System.Convert.ToInt32(dbdatas.GetValue("U_OprRscCode", i)) == System.Convert.ToInt32(comboValue))
                {
                    datat.Rows.Add(1);
                    var prpcode = dbdatas.GetValue("U_PrpCode", i);
                    datat.SetValue("PrpCode", offset, prpcode);
                    datat.SetValue("RscOprCode", offset, dbdatas.GetValue("U_OprRscCode", i));
                    datat.SetValue("PrpName", offset, getPrpName(prpcode));
                    datat.SetValue("PrpConType", offset, dbdatas.GetValue("U_PrpConType", i));
                    datat.SetValue("PrpConValue", offset, dbdatas.GetValue("U_PrpConValue", i));
                    datat.SetValue("PrpConValueTo", offset, dbdatas.GetValue("U_PrpConValueTo", i));
                    offset++;
                }
        }

    }
}
