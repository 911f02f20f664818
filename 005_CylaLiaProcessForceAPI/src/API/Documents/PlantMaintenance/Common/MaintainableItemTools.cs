namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    /// <summary>Item helpers of the maintainable item screens (and the screens that share them).</summary>
    public static partial class MaintainableItemTools
    {
        /// <summary>The code of the item's default revision; empty when it has none.</summary>
        public static string GetDefaultRevision(string token, string itemCode)
        {
            return CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetDefaultRevision(token, itemCode).Code;
        }

        /// <summary>The item's default warehouse (element 0) and inventory unit of measure code (element 1); empty when not set.</summary>
        public static string[] GetItemDefaultWarehouseAndUoM(string token, string itemCode)
        {
            var result = new[] { string.Empty, string.Empty };
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.CommandText = "SELECT T0.\"DfltWH\", COALESCE(T1.\"UomCode\", T0.\"InvntryUom\") FROM \"OITM\" T0 LEFT JOIN \"OUOM\" T1 ON T1.\"UomEntry\" = T0.\"IUoMEntry\" WHERE T0.\"ItemCode\" = @itemCode";
            qm.AddParameter("itemCode", itemCode);
            using (var rs = qm.Execute(token))
            {
                if (!rs.EoF)
                {
                    result[0] = System.Convert.ToString(rs.Fields.Item(0).Value) ?? string.Empty;
                    result[1] = System.Convert.ToString(rs.Fields.Item(1).Value) ?? string.Empty;
                }
            }
            return result;
        }

        /// <summary>The id (insID) of the client's equipment card of the item with the serial number; empty when there is none.</summary>
        public static string GetEquipmentCardId(string token, string itemCode, string serialNo)
        {
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.CommandText = "SELECT \"insID\" FROM \"OINS\" WHERE \"itemCode\" = @itemCode AND \"internalSN\" = @serialNo";
            qm.AddParameter("itemCode", itemCode);
            qm.AddParameter("serialNo", serialNo);
            using (var rs = qm.Execute(token))
            {
                return rs.EoF ? string.Empty : System.Convert.ToString(rs.Fields.Item(0).Value);
            }
        }

        /// <summary>True when a maintenance order already names the maintainable item (its assignment is then fixed).</summary>
        public static bool IsMaintainableItemAlreadyAssigned(string miCode, string token = "")
        {
            return PlantMaintenanceDeleteManager.IsUsed(token, miCode, "DORBEFEN_OMTR", "U_MICode");
        }

        /// <summary>The column of the customer equipment card (OINS) that holds its serial number, as the screens' equipment card lists and links read it.</summary>
        public static string GetEquipmentCardSerialNumberFieldName(string token)
        {
            return "internalSN";
        }
    }
}
