/*
 * Sets the print layout key for pick order forms. Before the key event continues, it loads a pick
 * order document from the open form and uses that document's DocEntry as the key. HandleEvent
 * limits this to pick order forms.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    public class PickOrderPrintEventhandler : ApplicationLayoutEvent
    {
        public override void OnBeforeLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
            BubbleEvent = true;
            var form = ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);
            // Creates an empty pick order document so that LoadFromForm can fill it from the
            // form's current values.
            var document = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.cPickOrder) as API.Documents.PickOrder.IPickOrder);
            ((object)document as API.Core.UIUDOBean).LoadFromForm(form);
            // The key is the DocEntry as text, so DocEntry 42 gives the key "42".
            eventInfo.LayoutKey = document.DocEntry.ToString();
        }

        public override void OnAfterLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
        }

        public override bool HandleEvent(ref LayoutKeyInfo eventInfo)
        {
            // Only forms whose TypeEx is exactly "DORBEFEN_PickOrder" are handled, so the layout key
            // is only set for pick order forms.
            return ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx == "DORBEFEN_PickOrder";
        }
    }
}
