using CylaLia.Core.Connection;
using SAPbobsCOM;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.UI.Tools.DataSelector;
using GoodsReceiptPoQcData = CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceiptPo.QcData;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        /// <summary>
        /// Leaves the item editable only for a user with full authorization for the given user
        /// permission (a superuser has it always); read-only or no authorization disables it.
        /// </summary>
        internal static void SetControlsPermission(SAPbouiCOM.Form form, string itemUid, string permissionId)
        {
            SBObob bridge = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoBridge);
            Recordset rs = bridge.GetSystemPermission(ConnectionHolder.Company.UserName, permissionId);
            bool full = rs.RecordCount > 0 && System.Convert.ToString(rs.Fields.Item(0).Value) == "1";
            form.Items.Item(itemUid).Enabled = full;
        }

        // The pool's choose-from-list handler passes the transaction series as the user data
        // source holds it (text) and the pool's creation date as the object holds it (nullable):
        // read as the other copies of that handler read them (TryParse: 0 when not a number; no
        // date: the company's date).
        internal static SAPbouiCOM.Conditions GetManufacturingOrderDocNumConditions(string transType, string itemCode, string series)
        {
            int.TryParse(series, out int seriesId);
            return GetManufacturingOrderDocNumConditions(transType, itemCode, seriesId);
        }

        internal static SAPbouiCOM.Conditions GetTransactionDocumentConditions(string transType, string bpCode, string itemCode, string series)
        {
            int.TryParse(series, out int seriesId);
            return GetTransactionDocumentConditions(transType, bpCode, itemCode, seriesId);
        }

        internal static SAPbouiCOM.Conditions GetTestProtocolConditionsForPool(System.DateTime? createdDate)
        {
            return GetTestProtocolConditionsForPool(createdDate ?? System.DateTime.MinValue);
        }


        // The complaint's context menu asks with the item, the transaction and partner columns and
        // the partner only: any revision and operation.
        internal static bool TestProtocolExists(string itemCode, string transactionTypeField, string businessPartnerTypeField, string businessPartnerCode)
        {
            return TestProtocolExists(itemCode, "", "", transactionTypeField, businessPartnerTypeField, businessPartnerCode);
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        /// <summary>The first selected row of the matrix (from 1), or -1 when none is, as the framework's UI tools give it.</summary>
        internal static int GetSelectedRow(Form form, string matrixUid)
        {
            return UITools.GetSelectedRow(form, matrixUid);
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        /// <summary>
        /// The goods receipt PO's test protocol pick (its line's data as its context menu keeps it): a new
        /// QC test of the picked protocol for the receipt (transaction type PG), its partner, batches and
        /// serial numbers, made as for the other transactions. The receipt's protocol list has no pool
        /// column, so no pool is offered.
        /// </summary>
        internal static void CreateQCTestOrPool(DataSelectotEventArgs evargs, string FormUID, Dictionary<string, GoodsReceiptPoQcData> QualityControlData)
        {
            var qcData = new Dictionary<string, QcData>();
            GoodsReceiptPoQcData line;
            if (QualityControlData.TryGetValue(FormUID, out line))
            {
                qcData[FormUID] = new QcData
                {
                    TransactionType = "PG",
                    ItemCode = line.ItemCode,
                    BpCode = line.BpCode,
                    DocEntry = line.DocEntry,
                    Batches = line.Batches,
                    SerialNo = line.SerialNo,
                    DisableQCPool = true
                };
            }
            CreateQCTestOrPool(evargs, FormUID, qcData);
        }
    }
}
