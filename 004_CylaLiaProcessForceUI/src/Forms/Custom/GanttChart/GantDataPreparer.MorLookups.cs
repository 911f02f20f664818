/*
 * Loads manufacturing orders and converts them for the Gantt chart, and supplies the name lookups
 * and relation mapping used when the chart data is built. The getMor here loads a production-order
 * document by its key and hands it to another getMor overload, which does the conversion. The name
 * helpers read static dictionaries shared across this partial class and fall back to a direct
 * lookup when a code is missing or maps to an empty name.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    #region Using
    using CylaLia.Core.DI.Com;
    using CylaLia.Core.Helpers;
    using CylaLia.Core.MultiLanguage;
    using CylaLia.Core.UI;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Database.Attribute;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Scheduling.Gantt;
    using CylaLia.ProcessForce.API.Scheduling.Helpers;
    using CylaLia.ProcessForce.API.Tools;
    using CylaLia.ProcessForce.Gantt.NEW.Data;
    using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
    using CylaLia.ProcessForce.Scheduling.Task.Realtions;
    using CylaLia.ProcessForce.Scheduling.Task.SchedulingTasks;
    using System;
    using System.Collections.Generic;

    #endregion Using

    internal partial class GantDataPreparer
    {
        internal static CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder getMor(int docentry, Dictionary<string, ExctendedInformations> extendedInformations, List<SalesOrder> salesReference, TaskStatusHelper taskStatuses, List<TaskStatusHelper> ts)
        {
            try
            {
                // A new production-order document is created on each call, and GetByKey fills it
                // using the entry number converted to text.
                API.Documents.ManufacturingOrder.IManufacturingOrder document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CT_ProductionOrder);
                document.GetByKey(docentry.ToString());
                return getMor(document, extendedInformations, salesReference, ts);
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the caught exception with its original stack trace, so
                // callers see the same failure.
                throw;
            }
        }

        internal static void ClearTimeBookings()
        {
            try
            {
                // Only the static field is cleared; a list a caller already holds a reference to
                // is left as it is.
                _bookedTimeList = null;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private static string GetOperationName(string oprCode)
        {
            string appName = string.Empty;
            // On a miss, TryGetValue sets appName to null, so the check below covers both a
            // missing code and a cached empty name. For example, an unknown code goes to the
            // Technology lookup.
            _operations.TryGetValue(oprCode, out appName);
            if (string.IsNullOrEmpty(appName))
                appName = API.Tools.ItemUtils.Technology.GetOperationName(String.Empty, oprCode);
            return appName;
        }

        private static string GetResourceName(string oprCode)
        {
            string appName = string.Empty;
            // Same pattern as GetOperationName, using the cached resource names.
            _resources.TryGetValue(oprCode, out appName);
            if (string.IsNullOrEmpty(appName))
                appName = API.Tools.ItemUtils.Technology.GetResourceName(String.Empty, oprCode);
            return appName;
        }

        private static string GetItemName(string oprCode)
        {
            string appName = String.Empty;
            // Same pattern, but the fallback uses the core item lookup instead of Technology.
            _itemcodes.TryGetValue(oprCode, out appName);
            if (string.IsNullOrEmpty(appName))
                appName = Core.DI.Tools.ItemUtils.GetItemName(String.Empty, oprCode);
            return appName;
        }

        private static RelationType Exchange(API.Enumerators.OperationRelationType relation)
        {
            switch (relation)
            {
                case API.Enumerators.OperationRelationType.finishstart: return RelationType.FinishStart;
                case API.Enumerators.OperationRelationType.startfinish: return RelationType.StartFinish;
                case API.Enumerators.OperationRelationType.startstart: return RelationType.StartStart;
                case API.Enumerators.OperationRelationType.finishfinish: return RelationType.FinishFinish;
                case API.Enumerators.OperationRelationType.Sequence: return RelationType.SequenceOnSameResource;
                // Any other relation value is treated as finish-to-start.
                default: return RelationType.FinishStart;
            }
        }
    }
}
