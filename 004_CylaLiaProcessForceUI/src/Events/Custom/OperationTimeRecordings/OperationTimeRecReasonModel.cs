/*
 * Moves the reason rows of one operation time recording line between the recording object and a
 * reason form, and hands the result back to the parent form. LoadToForm shows the line's resource
 * and fills the "Reasons" table with the reasons whose U_BaseLine equals LineNum. LoadFromForm
 * writes the table back onto the reasons with the same U_LineNum. Save does not read the table, so
 * edits reach the parent form only if LoadFromForm ran before it.
 */
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Tools;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    internal class OperationTimeRecReasonModel
    {
        public SAPbouiCOM.Form ParentForm { get; set; }
        public IOperationTimeRecording Udo { get; set; }
        public SAPbouiCOM.Form ReasonForm { get; set; }
        /// <summary>
        /// Line number of the operation line whose reasons are edited; it matches Lines.U_LineNum
        /// and Reasons.U_BaseLine.
        /// </summary>
        public int LineNum { get; set; }

        public void LoadToForm()
        {
            SAPbouiCOM.DataTable tbl = ReasonForm.DataSources.DataTables.Item("Reasons");
            ReasonForm.DataSources.UserDataSources.Item("ResCode").ValueEx = this.Udo.Lines.FirstOrDefault(p => p.U_LineNum == LineNum).U_RscCode;
            ReasonForm.DataSources.UserDataSources.Item("RscName").ValueEx = ItemUtils.Technology.GetResourceName("", this.Udo.Lines.FirstOrDefault(p => p.U_LineNum == LineNum).U_RscCode);       
            var rows = this.Udo.Reasons.Where(p => p.U_BaseLine == LineNum);
            // If no reason row for this line is unfilled, including when there are none, a new one
            // tied to LineNum is added, so the user always gets an empty row to type into.
            if (rows.Count(p => !(p as API.Documents.OperationTimeRecording.OperationTimeRecordingReasons).IsRowFilled()) == 0)
            {
                this.Udo.Reasons.Add();
                this.Udo.Reasons.U_BaseLine = LineNum;
                rows = this.Udo.Reasons.Where(p => p.U_BaseLine == LineNum);
            }
            
            // Clearing first makes the table match the filtered rows exactly; table rows are
            // indexed from 0, apart from U_LineNum.
            tbl.Rows.Clear();
            int index = 0;
            foreach (var r in rows)
            {
                tbl.Rows.Add();
                tbl.SetValue("U_LineNum", index, r.U_LineNum);
                tbl.SetValue("U_BaseLine", index, LineNum);
                tbl.SetValue("U_Qty", index, r.U_Qty);
                tbl.SetValue("U_ReasonType", index, r.U_ReasonType);
                tbl.SetValue("U_ReasonCode", index, r.U_ReasonCode);
                tbl.SetValue("ReasonName", index, GetReasonName(r.U_ReasonType, r.U_ReasonCode));
                tbl.SetValue("U_Remarks", index, r.U_Remarks);
                // Each user-defined field name is used as a column name, so the table needs a
                // column for every one.
                foreach (string nm in r.UDFItems.getUDFNames())
                {
                    tbl.SetValue(nm, index, r.UDFItems.Item(nm).Value);
                }
                index++;
            }
        }
        private string GetReasonName(string reasonType, string ReasonCode)
        {
            // Only "SC" is looked up as a scrap reason; any other type, empty included, is looked
            // up as rework.
            if (reasonType == "SC")
                return ItemUtils.GetScrapReasonName(string.Empty, ReasonCode);
            else
                return ItemUtils.GetReworkReasonName(string.Empty, ReasonCode);
        }

        public void LoadFromForm()
        {
            SAPbouiCOM.DataTable tbl = ReasonForm.DataSources.DataTables.Item("Reasons");
            for (int index = 0; index < tbl.Rows.Count; index++)
            {
                int ln = tbl.GetValue("U_LineNum", index);
                // Rows are matched by U_LineNum, not by table position; a table row with no
                // matching reason is skipped.
                var row = this.Udo.Reasons.FirstOrDefault(p => p.U_LineNum == ln);
                if (row != null)
                {
                    row.U_BaseLine = tbl.GetValue("U_BaseLine", index);
                    row.U_Qty = tbl.GetValue("U_Qty", index);
                    row.U_ReasonType = tbl.GetValue("U_ReasonType", index);
                    row.U_ReasonCode = tbl.GetValue("U_ReasonCode", index);
                    row.U_Remarks = tbl.GetValue("U_Remarks", index);
                    foreach (string nm in row.UDFItems.getUDFNames())
                    {
                        row.UDFItems.Item(nm).Value = tbl.GetValue(nm, index);
                    }
                }
            }

        }

        internal void Save()
        {
            this.Udo.LoadToForm(this.ParentForm);
            this.ReasonForm.Close();
        }
    }
}
