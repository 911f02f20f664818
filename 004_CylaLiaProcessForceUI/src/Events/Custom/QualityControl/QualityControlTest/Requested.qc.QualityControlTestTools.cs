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
    }
}
