/*
 * When a row is picked in choose-from-list CFL_1 on the rework reason form, copies that row's Code
 * and Name into a rework reason document built from the current form values. The document is then
 * written back, so the group code and group name fields change together.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core;

    [EnableEvent("DORBEFEN_RWReasonCodes")]
    class ReworkReasonEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RWReasonCodes";
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1") //CFL_1 --> Rework Reason Group Code
            {
                // A list closed without a choice gives no selected objects, and the form is left
                // unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                  
                // Only the first selected row, index 0, is used.
                var reasonGroupCode = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                var reasonGroupName = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);

                IReworkReason tempUDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ReworkReason) as IReworkReason;
                (tempUDO as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                tempUDO.U_ReasonGroup = reasonGroupCode;
                tempUDO.GroupName = reasonGroupName;

                (tempUDO as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
    }
}
