/*
 * After a form of type "60150" loads its data, reads the item code and equipment-card serial value
 * from the OINS data source and looks up a matching row in the @DORBEFEN_OMIT table. The row's
 * code, description and item type are written into the form's MICode, MIName and AppType user data
 * sources. HandleEvent accepts only events whose form type is "60150". Nested try/finally blocks
 * release each COM object taken from the form, the innermost ones first.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;

namespace CylaLia.ProcessForce.UI.Events.SAP.EquipmentCard
{
    [EnableEvent("60150")]
    public class EquipmentCardDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                var dataSource = form.DataSources;
                var dbDS = dataSource.DBDataSources;
                var oins = dbDS.Item("OINS");
                try
                {
                    // The serial-number column name comes from this call rather than being fixed
                    // here, so the lookup below reads whichever OINS field it names.
                    string equipmentCardTableField = CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintainableItemTools.GetEquipmentCardSerialNumberFieldName("");
                    // TrimEnd removes trailing padding, so the empty checks below treat a value of
                    // only trailing spaces as missing.
                    var itemCode = oins.GetValue("itemCode", 0).TrimEnd();
                    var equipmentCard = oins.GetValue(equipmentCardTableField, 0).TrimEnd();

                    var miCode = "";
                    var miName = "";
                    var appType = "";

                    // When either value is empty the query is skipped and the three user fields
                    // are still assigned empty strings, which clears whatever they held before.
                    if (!string.IsNullOrEmpty(itemCode) && !string.IsNullOrEmpty(equipmentCard))
                    {
                        // The boolean result is ignored; when no row matches, the out values come
                        // back as empty strings.
                        GetMaintainableItemData(itemCode, equipmentCard, out miCode, out miName, out appType);
                    }
                    var userDataSources = dataSource.UserDataSources;
                    var miCodeUF = userDataSources.Item("MICode");
                    var miNameUF = userDataSources.Item("MIName");
                    var appTypeUF = userDataSources.Item("AppType");

                    try
                    {
                        miCodeUF.ValueEx = miCode;
                        miNameUF.ValueEx = miName;
                        appTypeUF.ValueEx = appType;
                    }
                    finally
                    {
                        // The objects are released in the reverse of the order they were obtained.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(appTypeUF, miNameUF, miCodeUF, userDataSources);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oins, dbDS, dataSource);
                }

            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var ret = (businessObjectInfo.FormTypeEx == "60150");

            return ret;
        }

        private bool GetMaintainableItemData(string itemCode, string equipmentCard, out string miCode, out string miName, out string appType)
        {
            var qm = new CylaLia.Core.DI.Database.QueryManager()
            {
                SimpleTableName = "@DORBEFEN_OMIT"
            };
            qm.SetSimpleResultFields(new string[]
            {
                "Code",
                "U_Description",
                "U_ItemType"
            });

            qm.SetSimpleWhereFields(new string[] {
                "U_ItemCode",
                "U_EquipmentCard"
            });

            // Parameters bind by position to the where fields: itemCode to U_ItemCode and
            // equipmentCard to U_EquipmentCard.
            using (var rs = qm.ExecuteSimpleParameters("", new object[] { itemCode, equipmentCard }))
            {
                if (rs.RecordCount == 0)
                {
                    miCode = "";
                    miName = "";
                    appType = "";
                    return false;
                }
                // If several rows match, only the first record is read.
                miCode = rs.Fields.Item("Code").Value.ToString();
                miName = rs.Fields.Item("U_Description").Value.ToString();
                appType = rs.Fields.Item("U_ItemType").Value.ToString();

                return true;
            }
        }
    }
}
