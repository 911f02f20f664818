/*
 * Edits the reasons attached to one line of an operation time recording adjustment in a separate
 * reason form. LoadToForm copies that line's resource and its reasons (those whose U_BaseLine
 * equals LineNum) into the form's "Reasons" data table. LoadFromForm writes edited rows back into
 * the matching UDO reasons. Save refreshes ParentForm from the UDO and closes the reason form.
 */
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    internal class OperationTimeRecAdjustmentReasonModel
    {
        public SAPbouiCOM.Form ParentForm { get; set; }
        public API.Documents.OperationTimeRecordingAdjustment
            .IOperationTimeRecordingAdjustment Udo { get; set; }
        internal void Save()
        {
            // ParentForm is refreshed from the UDO before the reason form closes, so reason values
            // already in the UDO show in the parent.
            Udo.LoadToForm(ParentForm);
            ReasonForm.Close();
        }
        public SAPbouiCOM.Form ReasonForm { get; set; }
        /// <summary>
        /// Matched against U_LineNum of UDO lines and U_BaseLine of reasons.
        /// </summary>
        public int LineNum { get; set; }
        public void LoadToForm()
        {
            var dt = ReasonForm.DataSources.DataTables.Item("Reasons");
            ReasonForm.DataSources.UserDataSources.Item("ResCode").ValueEx = Udo.Lines.FirstOrDefault(p => p.U_LineNum == LineNum).U_RscCode;
            ReasonForm.DataSources.UserDataSources.Item("RscName").ValueEx = Technology.GetResourceName("",Udo.Lines.FirstOrDefault(p => p.U_LineNum == LineNum).U_RscCode);
            var udo_reasons = Udo.Reasons.Where(p => p.U_BaseLine == LineNum);
            // Keeps one blank reason row for input: if every reason of this line is filled (say
            // two of two), a new reason tied to LineNum is added, giving three rows.
            if (udo_reasons.Count(p => !(p as API.Documents.OperationTimeRecordingAdjustment.OperationTimeRecordingAdjustmentReasons).IsRowFilled()) == 0)
            {
                Udo.Reasons.Add();
                Udo.Reasons.U_BaseLine = LineNum;
                udo_reasons = Udo.Reasons.Where(p => p.U_BaseLine == LineNum);
            }
            // Clearing first keeps row index i aligned with the position in udo_reasons.
            dt.Rows.Clear();


            int i = 0;
            foreach (IOperationTimeRecordingAdjustmentReasons reason in udo_reasons)
            {
                dt.Rows.Add();
                dt.SetValue("U_LineNum", i, reason.U_LineNum);
                dt.SetValue("U_BaseLine", i, LineNum);
                dt.SetValue("U_Qty", i, reason.U_Qty);
                dt.SetValue("U_ReasonType", i, reason.U_ReasonType);
                dt.SetValue("U_ReasonCode", i, reason.U_ReasonCode);
                dt.SetValue("ReasonName", i, reason.U_ReasonCode);
                dt.SetValue("U_Remarks", i, reason.U_Remarks);

                // Each user-defined field is copied to a data table column of the same name.
                foreach (string item in reason.UDFItems.getUDFNames())
                {
                    dt.SetValue(item, i, reason.UDFItems.Item(item).Value);
                }
                i++;
            }
        }

        public void LoadFromForm()
        {
            var dt = ReasonForm.DataSources.DataTables.Item("Reasons");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Rows are matched to UDO reasons by U_LineNum, not by position; a row with no
                // matching reason is skipped.
                int ln = dt.GetValue("U_LineNum", i);
                var reason = Udo.Reasons.FirstOrDefault(p => p.U_LineNum == ln);
                if (reason != null)
                {
                    reason.U_BaseLine = dt.GetValue("U_BaseLine", i);
                    reason.U_Qty = dt.GetValue("U_Qty", i);
                    reason.U_ReasonType = dt.GetValue("U_ReasonType", i);
                    reason.U_ReasonCode = dt.GetValue("U_ReasonCode", i);
                    reason.U_Remarks = dt.GetValue("U_Remarks", i);

                    foreach (string item in reason.UDFItems.getUDFNames())
                    {
                        reason.UDFItems.Item(item).Value = dt.GetValue(item, i);
                    }
                }

            }
        }
    }
}
