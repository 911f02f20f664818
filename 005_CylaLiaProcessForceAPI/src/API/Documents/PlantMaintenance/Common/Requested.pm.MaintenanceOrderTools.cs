using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    public static partial class MaintenanceOrderTools
    {
        /// <summary>What triggered a scheduled order (the valid values of the orders' U_PmSchTriggeredBy, as installed).</summary>
        public static Dictionary<string, string> GetTriggeredBy(string token = "")
        {
            return GetFieldValidValues(token, "@DORBEFEN_OMTR", "PmSchTriggeredBy");
        }

        /// <summary>
        /// Moves the given maintenance orders (by DocEntry) from the status fromStatus to toStatus
        /// (codes of U_MOStatus). An order in another status is left as it is (a warning); an order
        /// that cannot be read or saved gives an error.
        /// </summary>
        public static Result UpdateMOStatuses(string token, List<string> docEntries, string fromStatus, string toStatus)
        {
            var result = new Result();
            var newStatus = (MaintenanceOrderStatus)FieldValueConverter.ToFieldType(toStatus, typeof(MaintenanceOrderStatus));
            foreach (string docEntry in docEntries)
            {
                IMaintenanceOrder order = UdoFactoryClass.CreateDocument(token, ObjectTypes.MaintenanceOrder);
                if (order.GetByKey(docEntry) != 0)
                {
                    result.Add(new Error(order.ErrorDescription));
                    continue;
                }
                if ((string)FieldValueConverter.ToDatabase(order.U_MOStatus) != fromStatus)
                {
                    result.Add(new Error(string.Format("Maintenance order {0} is not in status {1}.", order.DocNum, fromStatus)) { IsWarning = true });
                    continue;
                }
                order.U_MOStatus = newStatus;
                if (order.Update() != 0)
                {
                    result.Add(new Error(order.ErrorDescription));
                }
            }
            return result;
        }
    }
}
