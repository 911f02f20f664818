/*
 * This handles choose-from-list events on the rework reason codes form, but only for list "CFL_1".
 * It takes the Code and Name of the first selected row and loads a rework reason object from the
 * current form. It sets the object's reason group code and group name to those values, then writes
 * the object back to the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.XmlHandler;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    class ReworkReasonEventHandler : ApplicationItemEvent
    {
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = itemEvent.FormTypeEx == "DORBEFEN_RWReasonCodes";
            return result;
        }

        [Log]
        public override void OnChooseFromListAfter(String FormUID, ref PItemEvent itemEvent)
        {
            // Other lists are ignored, and nothing happens when SelectedObjects is null.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
                if (itemEvent.CFL_Event.SelectedObjects != null)
                {
                    // Row index 0 is read, so if several rows were selected, only the first one is
                    // used.
                    var reasonGroupCode = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                    var reasonGroupName = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);
                    var reworkReason = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ReworkReason) as IReworkReason;

                    ((API.Core.UIUDOBean)(reworkReason as API.Core.UIUDOBean)).LoadFromForm(itemEvent.CurrentForm);
                    // The object was filled from the form before these two fields are set. The
                    // values written back therefore start from what the form already held.
                    reworkReason.U_ReasonGroup = reasonGroupCode;
                    reworkReason.GroupName = reasonGroupName;
                    ((API.Core.UIUDOBean)(reworkReason as API.Core.UIUDOBean)).LoadToForm(itemEvent.CurrentForm);
                }
        }
    }
}
