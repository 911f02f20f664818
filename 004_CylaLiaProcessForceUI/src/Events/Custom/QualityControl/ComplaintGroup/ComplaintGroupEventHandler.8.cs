/*
 * Limits which item events this handler takes by form type. Its one override, HandleEvent, accepts
 * an event only when the event's FormTypeEx equals "DORBEFEN_ComplaintGrp", the same string given
 * to EnableEvent. The class has no per-item logic of its own, so the base ApplicationItemEvent
 * decides what happens to events that pass this check.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Controls;
using CylaLia.ProcessForce.Forms;
using PostSharp.Aspects;
using PostSharp.Serialization;
using PItemEvent = CylaLia.Core.UI.Events.PItemEvent;
using PFormDataEvent = CylaLia.Core.UI.Events.PFormDataEvent;
using PBeforeAction = CylaLia.Core.UI.Events.PBeforeAction;
using PAfterAction = CylaLia.Core.UI.Events.PAfterAction;
using PMenuEvent = CylaLia.Core.UI.Events.PMenuEvent;
using PMouseEvent = CylaLia.Core.UI.Events.PMouseEvent;
using PSBOApplication = CylaLia.Core.UI.Events.PSBOApplication;
using PRightClickEvent = CylaLia.Core.UI.Events.PRightClickEvent;
using EnableEvent = CylaLia.Core.UI.Attributes.EnableEvent;
using ApplicationItemEvent = CylaLia.Core.UI.Events.ApplicationItemEvent;
using ApplicationFormDataEvent = CylaLia.Core.UI.Events.ApplicationFormDataEvent;
using ApplicationMenuEvent = CylaLia.Core.UI.Events.ApplicationMenuEvent;
using ApplicationSBOEvent = CylaLia.Core.UI.Events.ApplicationSBOEvent;
using ApplicationContextMenuEvent = CylaLia.Core.UI.Events.ApplicationContextMenuEvent;
using ApplicationRightClickEvent = CylaLia.Core.UI.Events.ApplicationRightClickEvent;
using ProcessForce.Code;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Models.Utils;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupEventHandler: ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only on an exact, case-sensitive string match: a FormTypeEx of
        /// "DORBEFEN_ComplaintGrp" passes, while any other value returns false.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // This literal repeats the EnableEvent argument, so both strings must be changed
            // together or the filter will reject every event.
            return itemEvent.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
