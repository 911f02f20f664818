/*
 * Marks item events from a single custom form type as handled, returning true only when the
 * event's form type equals the attribute's name.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
    [EnableEvent("DORBEFEN_Shift")]
    class ShiftEventHandler: Core.UI.Events.ApplicationItemEvent
    {
        public ShiftEventHandler():base()
        {
   
        }
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // C# string equality is ordinal and case-sensitive, so any other casing returns false.
            return itemEvent.FormTypeEx == "DORBEFEN_Shift";
        }


    }
}
