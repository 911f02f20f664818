/*
 * Collects item-to-vendor pairs from a query and later writes them back as preferred vendors on
 * items through the DI API. Initialize must run first: it rebuilds a dictionary keyed by item code
 * holding the distinct vendor codes. Restore walks that dictionary and hands each item to
 * ProceedItem, which loads the item, appends one preferred-vendor line per code and updates it,
 * returning a message on failure. With an add-on connection Restore reports through a progress bar
 * and status messages and carries on after a failed item; otherwise it stops at the first failure
 * and returns that message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Database;
using PostSharp.Patterns.Diagnostics.Backends.Json;

namespace CylaLia.ProcessForce.Tools.Vendors
{
    class PreferredVendorSynchronizer
    {
       
        /// <summary>
        /// Passed to ConnectionHolder.GetCompany in Restore to obtain the company connection.
        /// </summary>
        private string Token;
        private Dictionary<string, List<string>> DataToRestore;
        public PreferredVendorSynchronizer(string token)
        {
            Token = token;
            // Starts empty, so calling Restore before Initialize restores nothing instead of
            // failing on a null dictionary.
            DataToRestore = new Dictionary<string, List<string>>(1);
        }


        [Log]
        internal void Initialize()
        {
            // Replaced rather than merged, so a second call drops pairs gathered by the previous
            // one.
            DataToRestore = new Dictionary<string, List<string>>(1);

            QueryManager qryMgr = new QueryManager();
            qryMgr.CommandText = Queries.GetData;
            // The recordset is disposed when the block ends, including on the early return below.
            using (CTRecordset data = qryMgr.Execute(""))
            {
                int RecordCount = data.RecordCount;
                if (RecordCount == 0)
                    return;
                // Each pass reads the current row and then advances with MoveNext, so exactly
                // RecordCount rows are read.
                for (int i = 0; i < RecordCount; i++)
                {
                    string itemCode = data.Fields.Item("ItemCode").Value.ToString();
                    string vendorCode = data.Fields.Item("VendorCode").Value.ToString();

                    // Rows are grouped by item and a repeated vendor is kept once; rows (A,V1),
                    // (A,V1), (A,V2) give A with V1 and V2.
                    if (!DataToRestore.ContainsKey(itemCode))
                    {
                        DataToRestore.Add(itemCode, new List<string>(1));
                    }

                    if (!DataToRestore[itemCode].Contains(vendorCode))
                    {
                        DataToRestore[itemCode].Add(vendorCode);
                    }

                    data.MoveNext();
                }

            }

        }

        [Log]
        internal string Restore()
        {
            SAPbouiCOM.ProgressBar oProgessBar = null;
            // All progress bar and status bar work is gated on this flag; other connection types
            // learn the outcome only from the return value.
            bool shouldMessageBeDisplayed = ConnectionHolder.ConType == ConnectionType.Addon;
            try
            {
                var company = ConnectionHolder.GetCompany(Token);

                if (shouldMessageBeDisplayed)
                {
                    // Maximum is the item count plus one.
                    oProgessBar = ConnectionHolder.Application.StatusBar.CreateProgressBar("", DataToRestore.Count + 1, false);
                    oProgessBar.Value = 0;
                    ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("PrefferedVendors_RestorationStarted"),
                    SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);

                }


                foreach (string itemCode in DataToRestore.Keys)
                {
                    if (shouldMessageBeDisplayed)
                    {
                        oProgessBar.Text = itemCode.ToString();
                        // Value rises by one per item from 0, so with 3 items and a maximum of 4
                        // it goes 1, 2, 3; the reset to 1 applies only if Value already sits at
                        // Maximum - 1 before an item.
                        if (oProgessBar.Value == oProgessBar.Maximum - 1)
                        {
                            oProgessBar.Value = 1;
                        }
                        oProgessBar.Value++;
                    }

                    // An empty result means the item was updated or had no vendors to add.
                    string proceedResult = ProceedItem(ref company, itemCode, DataToRestore[itemCode]);
                    if (!String.IsNullOrEmpty(proceedResult))
                    {
                        // In add-on mode a failed item is only shown and the loop continues;
                        // otherwise the first failure ends Restore and later items are skipped.
                        if (shouldMessageBeDisplayed)
                        {
                            ConnectionHolder.Application.StatusBar.SetSystemMessage(proceedResult, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        }
                        else
                        {
                            return proceedResult;
                        }
                    }
                }

                if (shouldMessageBeDisplayed)
                {
                    oProgessBar.Stop();
                    Marshal.ReleaseComObject(oProgessBar);
                    ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("PrefferedVendors_RestorationCompleted"),
                     SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                }
                // Also returned in add-on mode when some items failed, since those failures were
                // only shown on the status bar.
                return "";
            }
            catch (Exception ex)
            {
                // The normal progress bar cleanup was skipped, so it is stopped and released here;
                // errors from that cleanup are swallowed so the original message is still
                // returned.
                if (shouldMessageBeDisplayed)
                {
                    ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("PrefferedVendors_RestorationInterrupted"),
                    SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    try
                    {
                        if (oProgessBar != null)
                        {
                            oProgessBar.Stop();
                            Marshal.ReleaseComObject(oProgessBar);
                        }
                    }
                    catch { }
                }
                return ex.Message;
            }


        }

        /// <summary>
        /// Returns an empty string on success or when vendors is empty, otherwise a translated
        /// message; exceptions raised while handling the item become that message instead of
        /// reaching Restore.
        /// </summary>
        private string ProceedItem(ref SAPbobsCOM.Company company, string itemCode, List<string> vendors)
        {
            if (vendors.Count == 0)
            {
                return "";
            }
            SAPbobsCOM.Items oItem = null;
            try
            {
                oItem = (SAPbobsCOM.Items)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oItems);
                // False means no item has this code; nothing is changed, and Restore then
                // continues or stops according to its mode.
                if(!oItem.GetByKey(itemCode))
                {
                    return Translation.GetTranslatedMessage("PreferredVendors_ItemDoestNotExists", itemCode);
                }

                foreach (string vendorCode in vendors)
                {
                    oItem.PreferredVendors.Add();
                    int NewLine = oItem.PreferredVendors.Count;
                    oItem.PreferredVendors.SetCurrentLine(NewLine - 1);
                    oItem.PreferredVendors.BPCode = vendorCode;
                }

                // Any nonzero result is reported with the company's last error code and
                // description.
                if (oItem.Update() != 0)
                {
                    return Translation.GetTranslatedMessage("PreferredVendors_ItemCouldNotBeUpdated", itemCode, company.GetLastErrorCode(), company.GetLastErrorDescription());
                }
                return "";
            }
            catch (Exception ex)
            {
                return Translation.GetTranslatedMessage("PreferredVendors_ExceptionOccured", ex.Message);
            }
            finally
            {
                if (oItem != null)
                {
                    // Runs on every path, including the early return for a missing item, so the
                    // COM object is always released.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oItem);
                }
            }

        }
    }

}
