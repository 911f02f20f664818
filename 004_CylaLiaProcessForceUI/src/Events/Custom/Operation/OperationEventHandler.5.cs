/*
 * Handles item events for the form registered by the attribute, reacting only after a field has
 * been validated. When the operation code box changes, an operation object is built through the
 * factory, filled from the form and then written back to it. When the OcrCodeDS column of the
 * Resources matrix changes, the cleanup of that row is handed to the distribution rule handler.
 * Validation before the change is always allowed to proceed. Two private helpers move rows between
 * data sources: one matches rows by property and operation code, and the other filters rows by
 * resource code.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Operation;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// For each table row, the first data source row whose trimmed U_PrpCode and parsed
        /// U_OprRscCode both match receives the three condition values, and the search for that row
        /// then stops. A non-numeric RscOprCode makes Convert.ToInt32 throw. For example, the pair
        /// "3"/"A" matches a source row holding "A  " and "3", but PrpCode itself is not trimmed.
        /// </summary>
        private void SaveToDbDataSource(DataTable datat, DBDataSource dbdatas)
        {
            for (int i = 0; i < datat.Rows.Count; i++)
            {
                int oprcode = Convert.ToInt32(datat.GetValue("RscOprCode", i));
                string prpcode = datat.GetValue("PrpCode", i);
                for (int a = 0; a < dbdatas.Size; a++)
                {
                    string prpCodeFromDbDs = dbdatas.GetValue("U_PrpCode", a).Trim();
                    // A blank or non-numeric cell cannot match any table row, so it is skipped.
                    int oprCodeFromDbDs;
                    if (!int.TryParse(dbdatas.GetValue("U_OprRscCode", a), out oprCodeFromDbDs))
                        continue;
                    if (prpcode == prpCodeFromDbDs && oprcode == oprCodeFromDbDs)
                    {
                        dbdatas.SetValue("U_PrpConType", a, datat.GetValue("PrpConType", i).Trim());
                        dbdatas.SetValue("U_PrpConValue", a, datat.GetValue("PrpConValue", i));
                        dbdatas.SetValue("U_PrpConValueTo", a, datat.GetValue("PrpConValueTo", i));
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Fields are copied by index, so both sources need the same field order. Kept rows stay
        /// contiguous: if rows 0 and 2 match, they land at 0 and 1, and no match leaves outdb
        /// empty.
        /// </summary>
        private void CopyDataSources(DBDataSource indb, ref DBDataSource outdb, string ResCode)
        {
            // Clearing first stops rows from an earlier call from staying in the result.
            outdb.Clear();
            int outRow = 0;
            for (int i = 0; i < indb.Size; i++)
            {
                string OprRsCode = indb.GetValue("U_ResCode", i).Trim();
                if (OprRsCode == ResCode)
                {
                    outdb.InsertRecord(outRow);
                    for (int k = 0; k < indb.Fields.Count; k++)
                    {
                        string val = indb.GetValue(k, i).Trim();
                        outdb.SetValue(k, outRow, val);
                    }
                    outRow++;
                }
            }
        }
        private bool LoadAttributesToSeperateForm(IOperation operUdo, SAPbouiCOM.Form frm, string ResCode)
        {
            return false;
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "oprCodBox")
                {
                    frm = itemEvent.CurrentForm;

                    // The form is read into the object first and then written back, so the form
                    // shows whatever the object holds after loading.
                    IOperation operUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.jobOperation) as IOperation;
                    (operUdo as UIUDOBean).LoadFromForm(frm);
                    (operUdo as UIUDOBean).LoadToForm(frm);
                }
                if (itemEvent.ItemChanged && itemEvent.ItemUID.Equals("Resources") && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    SAPbouiCOM.Form form = this.application.Forms.Item(itemEvent.FormUID);
                    // The changed row number is passed so the handler can work on the matrix row
                    // that was just edited.
                    SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.jobOperation, "Resources", itemEvent.Row, form);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Setting the bubble flag to true lets the validation event carry on.
                SetBubbleEvent(true);
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
