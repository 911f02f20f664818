/*
 * After a record loads into a form of type "60150", reads the item code and the serial number
 * field from row 0 of the OINS data source. It then looks up the matching row of the
 * @DORBEFEN_OMIT table and writes its Code, U_Description and U_ItemType into the user data
 * sources MICode, MIName and AppType. HandleEvent limits the handler to that form type. When
 * either key is empty or no row matches, all three user data sources receive empty strings, so
 * values shown for the previous record are overwritten. Each COM object is released in nested
 * finally blocks, the last fetched first.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;

namespace CylaLia.ProcessForce.UI.Events.SAP.EquipmentCard
{
    using SAPbouiCOM;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("60150")]
    public class EquipmentCardDataEventHandler : ApplicationDataEvent
    {
        public EquipmentCardDataEventHandler() : base()
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                var DataSources = Form.DataSources;
                var DBDataSources = DataSources.DBDataSources;
                var DBDataSource_OINS = DBDataSources.Item("OINS");
                try
                {
                    // TrimEnd strips trailing spaces, so a value made only of spaces counts as
                    // empty in the check below and the lookup is skipped.
                    var itemCode = DBDataSource_OINS.GetValue("itemCode", 0).TrimEnd();
                    var equipmentCard = DBDataSource_OINS.GetValue(MaintainableItemUITools.GetEquipmentCardSerialNumberFieldName(), 0).TrimEnd();
                    // These empty defaults are what get written when the lookup is skipped, which
                    // clears the three fields for a record without an item code or serial number.
                    var miCode = "";
                    var miName = "";
                    var appType = "";
                    if (!string.IsNullOrEmpty(itemCode) && !string.IsNullOrEmpty(equipmentCard))
                    {
                        // The bool result is not used, because on no match the out values are
                        // already empty strings and writing them clears the fields.
                        GetMaintainableItemData(itemCode, equipmentCard, out miCode, out miName, out appType);
                    }

                    var UserDataSources = DataSources.UserDataSources;
                    var UserDataSource_MiCode = UserDataSources.Item("MICode");
                    var UserDataSource_MiName = UserDataSources.Item("MIName");
                    var UserDataSource_AppType = UserDataSources.Item("AppType");

                    try
                    {
                        // ValueEx takes the strings as they are; an empty string leaves the field
                        // blank.
                        UserDataSource_MiCode.ValueEx = miCode;
                        UserDataSource_MiName.ValueEx = miName;
                        UserDataSource_AppType.ValueEx = appType;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(UserDataSource_AppType);
                        Memory.ReleaseComObject(UserDataSource_MiName);
                        Memory.ReleaseComObject(UserDataSource_MiCode);
                        Memory.ReleaseComObject(UserDataSources);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(DBDataSource_OINS);
                    Memory.ReleaseComObject(DBDataSources);
                    Memory.ReleaseComObject(DataSources);
                }
            }
            finally
            {
                Memory.ReleaseComObject(Form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "60150" are handled; the class attribute names the same type.
            return businessObjectInfo.FormTypeEx == "60150";
        }

        private bool GetMaintainableItemData(string itemCode, string equipmentCard, out string miCode, out string miName, out string appType)
        {
            var query = new CylaLia.Core.DI.Database.QueryManager();
            query.SimpleTableName = "@DORBEFEN_OMIT";
            query.SetSimpleResultFields(new[] { "Code", "U_Description", "U_ItemType" });
            query.SetSimpleWhereFields(new[] { "U_ItemCode", "U_EquipmentCard" });
            using (var recordSet = query.ExecuteSimpleParameters("", itemCode, equipmentCard))
            {
                if (recordSet.RecordCount == 0)
                {
                    miCode = "";
                    miName = "";
                    appType = "";
                    return false;
                }
                miCode = recordSet.Fields.Item("Code").Value.ToString();
                miName = recordSet.Fields.Item("U_Description").Value.ToString();
                appType = recordSet.Fields.Item("U_ItemType").Value.ToString();
                return true;
            }
        }
    }
}
