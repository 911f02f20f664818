using CylaLia.Core.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.UI.Tools;
using NLog;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    internal class InspectionLevelEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only for events whose form type is "DORBEFEN_InspectionLvl"; every other form
        /// type yields false and is not claimed.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result;
            // The match on the form type is exact and case-sensitive.
            switch (itemEvent.FormTypeEx)
            {
                case "DORBEFEN_InspectionLvl":
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }
    }
}
