/*
 * Handles item events for the DORBEFEN_ComplaintGrp form type by accepting only events whose
 * FormTypeEx matches it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupEventHandler : ApplicationItemEvent
    {
        [Log(AttributeExclude = true)]
        public ComplaintGroupEventHandler() : base()
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The comparison is exact and case-sensitive, and repeats the FormTypeEx constant's
            // value.
            return itemEvent.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }

        private const string FormTypeEx = "DORBEFEN_ComplaintGrp";
    }
}
