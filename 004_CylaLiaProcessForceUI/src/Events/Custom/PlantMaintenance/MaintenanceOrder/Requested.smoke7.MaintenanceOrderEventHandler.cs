using System.Collections.Generic;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderEventHandler : ApplicationItemEvent
    {
        // The items whose change OnValidateAfter handles (its switch), as the task handler's constructor lists its own.
        public MaintenanceOrderEventHandler()
        {
            ItemsToValidate = new List<string> { "DORBEFEN_MTR3", "DORBEFEN_MTR4", "CurrMat", "CurrTools", "MoDurTbx", "HpDTbx", "SchStDtTbx", "SchStTmTbx" };
        }
    }
}
