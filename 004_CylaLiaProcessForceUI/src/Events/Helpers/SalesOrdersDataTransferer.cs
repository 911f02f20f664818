/*
 * Collects, per form UID, a list of sales order entries (DocEntry and DocNo) and one MOR doc
 * entry, held in static dictionaries shared across the process. Add creates or extends a form's
 * entry, the Get methods and GetMorDocEntry read it back, Remove drops one form, and ClearData
 * resets everything.
 */
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    [Log]
    internal static class SalesOrdersDataTransferer
    {
        public static String ManufacturingOrderFormUid = String.Empty;
        static SalesOrdersDataTransferer()
        {
            salesOrders = new Dictionary<string, List<SalesOrderData>>();
            morDocEntries = new Dictionary<string, int>();
        }

        /// <summary>
        /// Both dictionaries are keyed by form UID and kept in step: Add writes both and Remove
        /// drops both.
        /// </summary>
        static Dictionary<String, List<SalesOrderData>> salesOrders;
        static Dictionary<String, Int32> morDocEntries;
        internal static void ClearData()
        {
            salesOrders = new Dictionary<string, List<SalesOrderData>>();
            morDocEntries = new Dictionary<string, int>();
            // Unlike Remove, ClearData also resets ManufacturingOrderFormUid.
            ManufacturingOrderFormUid = string.Empty;
        }

        internal static void Add(String formUid, Int32 morDocEntry, int docEntry, int docNo)
        {
            if (salesOrders.Keys.Contains(formUid))
            {
                salesOrders[formUid].Add(new SalesOrderData(docEntry, docNo));
                // A repeated Add for the same form appends the order but overwrites the MOR doc
                // entry, so the last call wins.
                morDocEntries[formUid] = morDocEntry;
            }
            else
            {
                salesOrders.Add(formUid, new List<SalesOrderData>());
                salesOrders[formUid].Add(new SalesOrderData(docEntry, docNo));
                morDocEntries.Add(formUid, morDocEntry);
            }
        }

        internal static SalesOrderData Get(String formUid, Int32 docEntry)
        {
            Int32 tmp = docEntry;
            if (salesOrders.Keys.Contains(formUid))
                return salesOrders[formUid].Where(child => child.DocEntry == tmp).FirstOrDefault();
            return null;
        }

        internal static List<SalesOrderData> Get(String formUid)
        {
            if (salesOrders.Keys.Contains(formUid))
                return salesOrders[formUid];
            return null;
        }
        public static int GetMorDocEntry(String formUid)
        {
            // Throws KeyNotFoundException for a form UID that was never added or was removed.
            return morDocEntries[formUid];
        }
        public static void Remove(String formUid)
        {
            salesOrders.Remove(formUid);
            morDocEntries.Remove(formUid);
        }
    }
}
