/*
 * Reacts to data events of the SAP Business One journal entry form, type "392". After a load, it
 * shows the "PfLink" item only when the entry's transaction id turns up in one of three tables.
 * Before a save, it snapshots the distribution rule column of the entry's JDT1 lines into a field.
 * After the save, it re-reads the same lines, compares them with the snapshot line by line, and
 * hands the changed lines with their old rules to a CostAccounting constructor. The two recordset
 * fields carry state from the before event to the after event, which expects the snapshot to
 * exist.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.ProcessForce.CostAccounting;
    using System.Collections.Generic;

    /// <summary>
    /// The attribute registers the handler for form type "392", and HandleEvent checks FormTypeEx
    /// against the same value.
    /// </summary>
    [EnableEvent("392")]
    internal class JournalEntriesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Set in OnFormDataUpdateBefore, then read and freed in OnFormDataUpdateAfter.
        /// </summary>
        private CylaLia.Core.DI.Database.CTRecordset rsOnJDT1TableBefore;
        /// <summary>
        /// Filled after the save with the same query as the before snapshot, so the rows can be
        /// paired in order.
        /// </summary>
        private CylaLia.Core.DI.Database.CTRecordset rsOnJDT1TableAfter;

        public JournalEntriesDataEventHandler()
        {
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                try 
                {
                    // TransId comes as text from the first row of the OJDT header data source.
                    string TransID = businessObjectInfo.CurrentForm.DataSources
                        .DBDataSources.Item("OJDT").GetValue("TransId", 0);
                    int iTransId = 0;
                    // TryParse leaves 0 when the text is not a number, so no lookup runs and the
                    // link is hidden.
                    int.TryParse(TransID, out iTransId);
                    Boolean isPF = false;
                    if (iTransId > 0)
                    {
                        isPF = CheckIfPFTransaction(iTransId);
                    }
                    
                    // The link is visible only when CheckIfPFTransaction found a row.
                    businessObjectInfo.CurrentForm.Items.Item("PfLink").Visible = isPF;
                }
                catch (Exception e)
                {
                    throw;
                } 
            }
        }

        /// <summary>
        /// Queries three tables in turn and returns true at the first one with a matching row, so
        /// later queries are skipped. Each recordset is freed with CleanMemory once its count is
        /// read.
        /// </summary>
        private Boolean CheckIfPFTransaction(Int32 TransID)
        {
            CylaLia.Core.DI.Database.QueryManager dataRS = new CylaLia.Core.DI.Database.QueryManager();
            dataRS.SimpleTableName = "DORBEFEN_MOR5";
            dataRS.SetSimpleResultFields(new string[] { "DocEntry" });
            dataRS.SetSimpleWhereFields(new string[] { "U_OperType", "U_OperEntry" });
            // Matches rows whose U_OperType is "30" and whose U_OperEntry equals the transaction
            // id, in the order the where fields were set.
            var drOP = dataRS.ExecuteSimpleParameters(string.Empty, "30", TransID);
            bool foundOP = drOP.RecordCount > 0;
            drOP.CleanMemory();
            if (foundOP)
            {
                return true;
            }

            // The same QueryManager is reused, keeping the DocEntry result field and swapping only
            // the filter and table.
            dataRS.SetSimpleWhereFields(new string[] { "U_TransId" });
            dataRS.SimpleTableName = "@DORBEFEN_OOTR";
            var drRoutingTransaction = dataRS.ExecuteSimpleParameters(string.Empty, TransID);
            bool foundRouting = drRoutingTransaction.RecordCount > 0;
            drRoutingTransaction.CleanMemory();
            if (foundRouting)
            {
                return true;
            }

            // The U_TransId filter set for the previous table still applies here.
            dataRS.SimpleTableName = "@DORBEFEN_OATR";
            var drAllocationTransaction = dataRS.ExecuteSimpleParameters(string.Empty, TransID);
            bool foundAllocation = drAllocationTransaction.RecordCount > 0;
            drAllocationTransaction.CleanMemory();
            if (foundAllocation)
            {
                return true;
            }
            return false;
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Boolean UsingDP = false;
                Form form = businessObjectInfo.CurrentForm;
                DataSource dataSources = form.DataSources;
                DBDataSources dbDataSources = dataSources.DBDataSources;
                DBDataSource table = dbDataSources.Item("OJDT");
                try
                {
                    // Only a "N" value in U_IsCA leads to a snapshot; any other value, blank
                    // included, skips it.
                    if (table.GetValue("U_IsCA", 0).ToString().Trim() == "N") // do not use it while automatic postings
                    {
                        // The constructor sets UsingDP through the ref argument, and the snapshot
                        // is taken only when it comes back true.
                        CostAccounting costAccounting = new CostAccounting(ref UsingDP);
                        if (UsingDP)
                        {
                            costAccounting.SetDistributionRuleColumnName(SAPbobsCOM.BoObjectTypes.oJournalEntries);
                            String distributionruleColumnName = costAccounting.DistributionRuleColumnName;
                            // The DocEntry read from the ObjectKey XML is used as the TransId
                            // filter on JDT1.
                            int intDocEntry = costAccounting.GetDocEntryFromXML(businessObjectInfo.ObjectKey);
                            if (!string.IsNullOrEmpty(distributionruleColumnName))
                            {
                                CylaLia.Core.DI.Database.QueryManager dataRS = new CylaLia.Core.DI.Database.QueryManager();
                                dataRS.SimpleTableName = "JDT1";
                                dataRS.SetSimpleResultFields(new string[] { "TransId", "Line_ID", distributionruleColumnName });
                                dataRS.SetSimpleWhereFields(new string[] { "TransId" });
                                // Kept in the field, not freed here, because the after handler
                                // compares against it and frees it.
                                rsOnJDT1TableBefore = dataRS.ExecuteSimpleParameters("", intDocEntry.ToString());
                            }
                        }

                        costAccounting = null;
                    }
                }
                finally
                {
                    // Runs even when the query throws, releasing the COM objects in reverse order
                    // of acquisition.
                    Memory.ReleaseComObject(table);
                    Memory.ReleaseComObject(dbDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Boolean UsingDP = false;
                Form form = businessObjectInfo.CurrentForm;
                DataSource dataSources = form.DataSources;
                DBDataSources dbDataSources = dataSources.DBDataSources;
                DBDataSource table = dbDataSources.Item("OJDT");
                try
                {
                    // Same checks as the before handler, so a before snapshot exists when they
                    // held there as well.
                    if (table.GetValue("U_IsCA", 0).ToString().Trim() == "N") // do not use it while automatic postings
                    {
                        CostAccounting costAccounting = new CostAccounting(ref UsingDP);
                        if (UsingDP)
                        {
                            costAccounting.SetDistributionRuleColumnName(SAPbobsCOM.BoObjectTypes.oJournalEntries);
                            String distributionruleColumnName = costAccounting.DistributionRuleColumnName;
                            int intDocEntry = costAccounting.GetDocEntryFromXML(businessObjectInfo.ObjectKey);
                            if (!string.IsNullOrEmpty(distributionruleColumnName))
                            {
                                CylaLia.Core.DI.Database.QueryManager dataRS = new CylaLia.Core.DI.Database.QueryManager();
                                dataRS.SimpleTableName = "JDT1";
                                dataRS.SetSimpleResultFields(new string[] { "TransId", "Line_ID", distributionruleColumnName });
                                dataRS.SetSimpleWhereFields(new string[] { "TransId" });
                                rsOnJDT1TableAfter = dataRS.ExecuteSimpleParameters("", intDocEntry.ToString());
                                costAccounting = null;

                                rsOnJDT1TableBefore.MoveFirst();
                                rsOnJDT1TableAfter.MoveFirst();
                                Dictionary<int, string> differnces = new Dictionary<int, string>();
                                for (int i = rsOnJDT1TableBefore.RecordCount, j = 0; j < i; j++)
                                {
                                    // The values are compared by value, not by reference. The recorded value is
                                    // the rule from before the save, keyed by Line_ID; a duplicate
                                    // Line_ID would make Add throw.
                                    if (!object.Equals(rsOnJDT1TableAfter.Fields.Item(distributionruleColumnName).Value, rsOnJDT1TableBefore.Fields.Item(distributionruleColumnName).Value))
                                    {
                                        differnces.Add((int)rsOnJDT1TableBefore.Fields.Item("Line_ID").Value, (string)rsOnJDT1TableBefore.Fields.Item(distributionruleColumnName).Value);
                                    }

                                    rsOnJDT1TableAfter.MoveNext();

                                    rsOnJDT1TableBefore.MoveNext();
                                }

                                // Rewound again so that TransId is read from the first snapshot
                                // row.
                                rsOnJDT1TableBefore.MoveFirst();

                                string noAdValue = string.Empty;
                                // Gets an empty string, the transaction id, the map of Line_ID to
                                // old rule, and UsingDP by ref.
                                costAccounting = new CostAccounting(noAdValue, (int)rsOnJDT1TableBefore.Fields.Item("TransId").Value, differnces, ref UsingDP);

                                // Reassigned from CurrentForm, so the finally block releases this
                                // reference.
                                form = businessObjectInfo.CurrentForm;
                            }
                        }

                        costAccounting = null;
                    }
                }
                finally
                {
                    // The fields can be null when the checks above never created a snapshot, hence
                    // the guards before CleanMemory.
                    if (rsOnJDT1TableBefore != null)
                    {
                        rsOnJDT1TableBefore.CleanMemory();
                    }

                    if (rsOnJDT1TableAfter != null)
                    {
                        rsOnJDT1TableAfter.CleanMemory();
                    }

                    Memory.ReleaseComObject(table);
                    Memory.ReleaseComObject(dbDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals compares ordinally and case-sensitively, so only the exact text "392"
            // returns true.
            var mycond = (businessObjectInfo.FormTypeEx.Equals("392"));

            return mycond;
        }
    }
}
