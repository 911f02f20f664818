using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using static CylaLia.ProcessForce.API.Queries.QualityControl.QualityControlBaseQueries;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Pool;
using CylaLia.ProcessForce.API.Generators;
using static CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTools;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Queries.Documents.QualityControl;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Generators.Metadata;
using CylaLia.ProcessForce.API.Generators.Metadata.Basic;
using static CylaLia.ProcessForce.API.Documents.DocumentTables;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    partial class QualityControlTestTools
    {
        #region QCOpenProtocol
        /// <summary>
        /// Open the test pool form or the test protocol form<br></br>
        /// for the first selected document
        /// </summary>
        internal static void OpenQCTestOrPool(CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            try
            {
                // With no selected rows nothing is opened and the method returns quietly.
                if (evargs.Values.Count > 0)
                {
                    // Only the first selected row is used; further selections are ignored.
                    var doc = (from a in evargs.Values select a).FirstOrDefault();
                    bool qcPool;
                    // Only the exact value "Y" selects the pool form; any other value, including
                    // lowercase or blank, opens the single test form.
                    qcPool = doc.Value["QCPool"].ToString() == "Y" ? true : false;
                    doc = (from a in evargs.Values select a).FirstOrDefault();
                    string docEntry = doc.Value["DocEntry"].ToString();
                    // The form type and the object type must both come from the same flag, so the
                    // pool form is never opened with a test object type.
                    FormOpener.OpenDocumentForm(qcPool ? "DORBEFEN_QCPool" : "DORBEFEN_OQCT", docEntry, qcPool ? ObjectTypes.QualityControlPool : ObjectTypes.OperationQualityControlTest);
                }
                return;
            }
            catch (Exception ex) { throw; }
        }
        /// <summary>
        /// Get test protocol document data batches or serial numbers by DocEntry
        /// </summary>
        [Log(AttributeExclude = true)]
        private static Object GetBatchSerialData(string itemCode, string mngType, int docEntry, string transactionType)
        {
            // The transaction type decides which document properties are used to look up the
            // batch, lot or serial data.
            var qcBatchSerialLotData = GetBatchLotSerialData("", itemCode, docEntry, "", CylaLia.ProcessForce.API.Generators.QCTestDocumentsGenerator.GetDocumentPropertiesByTransactionType(transactionType));
            // "B" returns batches and "S" returns serial IDs; any other management type, such as
            // an item with no batch or serial tracking, gives null.
            switch (mngType)
            {
                case "B": return qcBatchSerialLotData.Batches;
                case "S": return qcBatchSerialLotData.SerialsIDs;
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Test protocol exists.
        /// </summary>
        internal static bool TestProtocolExists(string itemCode, string revisionCode, string operationCode, string transactionTypeField, string businessPartnerTypeField, string businessPartnerCode, bool isPickReceipt = false)
        {
            try
            {

                // The recordset is disposed when the check ends, whichever way it returns.
                using (CylaLia.Core.DI.Database.CTRecordset recordset = new QualityControlBaseQueries().CountOfQualityControlTestProtocols("", itemCode, revisionCode, operationCode, transactionTypeField, businessPartnerTypeField, businessPartnerCode, isPickReceipt))
                    if ( (recordset.RecordCount > 0 && recordset.Fields.Item("Count").Value > 0))
                        return true;
                return false;
            }
            catch (Exception ex) { throw; }
        }
        internal class QcData
        {
            public string TransactionType { get; set; }
            public string ItemCode { get; set; }
            public string RevisionCode { get; set; }
            public string OperationCode { get; set; }
            public string BpCode { get; set; }
            public int DocEntry { get; set;}
            public List<string> Batches {get; set;}
            public List<int> SerialNo { get; set; }
            public bool DisableQCPool { get; set; }
            public QCTestOrigin Origin { get; set; }

            /// <summary>
            /// The lists start empty rather than null, so callers can add to them without a null
            /// check.
            /// </summary>
            public QcData()
            {
                Batches = new List<string>(1);
                SerialNo = new List<int>(1);
            }
        }

        internal enum QCTestTypeAnswer
        {
            Test,
            Pool,
            Cancel
        }
    }
}
