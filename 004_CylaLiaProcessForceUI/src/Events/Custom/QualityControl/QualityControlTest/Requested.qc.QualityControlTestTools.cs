using CylaLia.Core.Connection;
using SAPbobsCOM;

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
