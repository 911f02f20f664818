/*
 * Item event handler for the "DORBEFEN_SamplingTbl" form that overrides only HandleEvent and adds
 * no item handling of its own.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Dtos;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.Modals.Wizards;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    class SamplingTableEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only when the event's FormTypeEx equals "DORBEFEN_SamplingTbl". Item events
        /// from any other form are passed over.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SamplingTbl";
        }

    }

}
