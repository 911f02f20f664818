/*
 * Runs cost-accounting work when business objects are added or updated, doing it all through
 * CostAccounting constructors whose instances and IsValid flags are discarded. After an add, a
 * successful action builds CostAccounting from the event info. After an update, form type 10000005
 * with object type 10000003 triggers a batch pass over query rows; otherwise types 46 and 24 go
 * through an update check first. Every exception is swallowed, so the host never sees failures.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.CostAccounting;
using Microsoft.CSharp.RuntimeBinder;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalJournalEntries
{


    [EnableEvent]
    [ApplyFilter("10000005", "10000003", "720", "721", "940", "700001", "65214", "65213", "142", "143", "182", "141", "181", "60092", "139", "140", "180", "133", "179", "6091", "392", "170", "171", "172", "426", "427")]
    public class AdditionalJournalEntriesDataEventHandler : ApplicationDataEvent
    {

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool IsValid;
            try
            {
                // Failed actions are skipped; the constructor does the work and its IsValid result
                // is ignored.
                if (businessObjectInfo.ActionSuccess)
                {
                    CostAccounting.CostAccounting costAccounting = new CostAccounting.CostAccounting(businessObjectInfo, out IsValid);
                }
            }
            catch (System.Exception)
            {
            };
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool IsValid;
            try
            {

                if (businessObjectInfo.FormTypeEx == "10000005" && businessObjectInfo.Type == "10000003")
                {
                    // The empty-string query argument means each returned row is reprocessed, not
                    // only the object that raised this event.
                    CTRecordset recordset = Query.SystemQueries.GetAdtJeForCompicatedTypes("");
                    try
                    {
                        if (recordset.RecordCount > 0)
                        {
                            recordset.MoveFirst();
                            while (!recordset.EoF)
                            {
                                // A direct cast: if PmntID is not boxed as an int, the exception
                                // ends the loop early and is swallowed by the outer catch.
                                int docEntry = (int)recordset.Fields.Item("PmntID").Value;
                                string docType = Convert.ToString(recordset.Fields.Item("ObjCrtType").Value);
                                CostAccounting.CostAccounting costAccounting = new CostAccounting.CostAccounting("", docEntry, docType, out IsValid);
                                recordset.MoveNext();
                            }
                        }
                    }
                    finally
                    {
                        // Runs even when the loop throws, so the recordset is released before the
                        // outer catch discards the error.
                        if (recordset != null)
                            ((System.IDisposable)recordset).Dispose();
                    }
                }
                else
                {
                    // Type 30 is excluded here even when the action succeeded.
                    if (businessObjectInfo.ActionSuccess && (businessObjectInfo.Type != "30"))
                    {
                        if (businessObjectInfo.Type == "46" || businessObjectInfo.Type == "24")
                        {
                            CostAccounting.CostAccounting costAccounting = new CostAccounting.CostAccounting(out IsValid);
                            int ObjctCrtType = Convert.ToInt32(businessObjectInfo.Type);
                            int DocEntry = costAccounting.GetDocEntryFromXML(businessObjectInfo.ObjectKey);
                            // The full constructor from the event runs only when this update call
                            // reports true.
                            if (costAccounting.UpdatePaymentDocumentAdditionalJournalEntries(ObjctCrtType, DocEntry))
                                new CostAccounting.CostAccounting(businessObjectInfo, out IsValid);
                        }
                    }
                }
            }
            catch
            {
            };
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result = false;
            return result;
        }
    }
}
