/*
 * Handles choose-from-list picks on DORBEFEN_RWReasonCodes forms: when list CFL_1 returns a
 * choice, the chosen Code and Name go into a rework reason object built from the form, which is
 * then written back to it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    class ReworkReasonEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
            => itemEvent.FormTypeEx == "DORBEFEN_RWReasonCodes";

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
            {
                // With no selected objects there is nothing to copy, so the form is left
                // unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;

                // Only row 0 is read, so if several rows are chosen, only the first is used.
                dynamic codCell = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                dynamic valueCell = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);

                // The object is filled from the form first so that its other fields survive when
                // it is written back.
                var reworkReason = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ReworkReason) as API.Documents.IReworkReason;
                (reworkReason as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                reworkReason.U_ReasonGroup = codCell;
                reworkReason.GroupName = valueCell;
                (reworkReason as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
    }
}
