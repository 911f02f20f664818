using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.ForceCode;
using CylaLia.MasterData;
using CylaLia.MasterData.Enums;
using CylaLia.MasterData.Helper;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Events.EventArgs.QualityControl;
using PostSharp.Patterns.Diagnostics;

    namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
    {
        
        // QC Defect Groups event handler
    [EnableEvent("DORBEFEN_DefectGrp")]
    class DefectGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Instantiates a Defect Groups event handler
        /// </summary>
        public DefectGroupEventHandler()
        {

        }


        // Handles only events of the QC Defect Groups form
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The literal must stay identical to the form type in the EnableEvent attribute above;
            // if the two drift apart, this returns false for the form the handler is registered
            // for. The comparison is ordinal and case-sensitive, and a null FormTypeEx simply
            // yields false rather than throwing.
            return itemEvent.FormTypeEx == "DORBEFEN_DefectGrp";
        }
    }

    }
