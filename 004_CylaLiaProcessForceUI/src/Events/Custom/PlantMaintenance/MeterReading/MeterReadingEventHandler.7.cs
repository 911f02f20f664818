/*
 * Handles two jobs for the meter reading form: cancelling the open document and filling its
 * findings combo box. CancelDocument reads the form into a document object, loads the stored
 * record by key, sets its status to canceled and updates it; on success it reopens the document
 * and closes the current form. FillFindingsComboBox clears the combo and refills it from
 * GetFindings, using the check code shown on the form. GetCheckpointData reads the template,
 * status and priority for a check code. Both readers pass their where-values in the same order as
 * the where-field names.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

#region using directives 

using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;

#endregion using directives

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingEventHandler : ApplicationItemEvent
    {
        private void CancelDocument(SAPbouiCOM.Form form)
        {
            // The form's values are read first to get the current status and DocEntry before any
            // change is made.
            IMeterReading mr = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterRead);

            (mr as UIUDOBean).LoadFromForm(form);

            // An already canceled document returns here, before SetBubbleEvent is called.
            if (mr.U_Status == MeterReadingStatus.Canceled)
                return;

            int docEntry = mr.DocEntry;
            int mo = mr.U_MaintenanceOrder;

            bool canceled = false;

            try
            {
                form.Freeze(true);

                // A second object loaded by key is updated, so only the stored record's status
                // changes and other unsaved values on the form are not written.
                IMeterReading mrCancel = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterRead);

                mrCancel.GetByKey(docEntry.ToString());

                mrCancel.U_Status = MeterReadingStatus.Canceled;

                // An Update result of 0 counts as success; any other value leaves canceled false.
                canceled = mrCancel.Update() == 0;
            }
            catch(Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                canceled = false;
            }
            finally
            {
                // SetBubbleEvent(false) runs on both success and failure.
                SetBubbleEvent(false);
                if (canceled)
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", docEntry.ToString(), ObjectTypes.MeterRead);
                    ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Updated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    // The form is set to OK mode before Close so that it closes as unchanged.
                    form.Mode = BoFormMode.fm_OK_MODE;
                    form.Close();
                }
                else
                    form.Freeze(false);
            }

        }
        private Dictionary<string, string> GetCheckpointData(string code)
        {
            Dictionary<string, string> data = new Dictionary<string, string>(1);
            // All three keys start as empty strings, so callers get every key even when no row
            // matches the code.
            data.Add("Template", "");
            data.Add("Status", "");
            data.Add("Priority", "");

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OTCH";
            qm.SetSimpleResultFields("U_TemplateMainOrder", "U_MainOrderStatus", "U_MainOrderPriority");
            qm.SetSimpleWhereFields("Code");
            using (CylaLia.Core.DI.Database.CTRecordset rs = qm.ExecuteSimpleParameters("", code))
            {
                if (rs.RecordCount == 0)
                    return data;

                data["Template"] = rs.Fields.Item("U_TemplateMainOrder").Value.ToString();
                data["Status"] = rs.Fields.Item("U_MainOrderStatus").Value.ToString();
                data["Priority"] = rs.Fields.Item("U_MainOrderPriority").Value.ToString();

                return data;
            }
        }
        private Dictionary<string, string> GetFindings(string code)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_TCH1";
            qm.SetSimpleResultFields("U_FindCode", "U_Description");
            // Only rows for this code whose U_Select is "Y" are returned.
            qm.SetSimpleWhereFields("Code", "U_Select");
            using (CylaLia.Core.DI.Database.CTRecordset rs = qm.ExecuteSimpleParameters("", code, "Y"))
            {
                int count = rs.RecordCount;
                if (count == 0)
                    return data;

                for (int i = 0; i < count; i++)
                {

                    string finCode = rs.Fields.Item("U_FindCode").Value.ToString();
                    string finDec = rs.Fields.Item("U_Description").Value.ToString();
                    // With duplicate finding codes, the first row's description is kept. For rows
                    // F1/"Leak" then F1/"Drip", the map holds F1 → "Leak".
                    if (!data.Keys.Contains(finCode))
                    {
                        data.Add(finCode, finDec);
                    }
                    // MoveNext runs on every pass, including skipped duplicates, so the loop
                    // visits each of the count rows once.
                    rs.MoveNext();
                }

                return data;
            }
        }
        private void FillFindingsComboBox(SAPbouiCOM.Form form)
        {
            form.Freeze(true);
            Items items = form.Items;
            Item item = items.Item("FindingCmb");
            ComboBox cmb = item.Specific as ComboBox;
            ValidValues cmbValidValues = cmb.ValidValues;

            try
            {
                int count = cmbValidValues.Count;
                if (count > 0)
                {
                    // Removing index 0 count times empties the list, because each removal shifts
                    // the rest down. With 3 values, three removals at index 0 clear it.
                    for (int i = 0; i < count; i++)
                    {
                        cmbValidValues.Remove(0, BoSearchKey.psk_Index);
                    }
                }
                IMeterReading mr = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterRead);
                (mr as UIUDOBean).LoadFromForm(form);
                // Without a check code the combo is left empty, and the finally block still
                // unfreezes the form and releases the COM objects.
                if (String.IsNullOrWhiteSpace(mr.U_CheckCode))
                    return;
                foreach (var kv in GetFindings(mr.U_CheckCode))
                {

                    cmbValidValues.Add(kv.Key.ToString(), kv.Value);
                }
            }
            finally
            {
                form.Freeze(false);
                // The COM objects are released in the reverse order from how they were obtained.
                Memory.ReleaseComObject(cmbValidValues);
                Memory.ReleaseComObject(cmb);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
