/*
 * Supplies the layout key when a layout is printed from a form of type "DORBEFEN_ManufacOrd".
 * HandleEvent limits the handler to that form type. Before the key is requested, the handler fills
 * a manufacturing order from the open form and hands over its DocEntry as the key.
 */
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Forms.Documents.ProductionDocuments;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Items;

using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes.Extension;
using CylaLia.Core.UI.CrystalReports;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using Factory = CylaLia.ProcessForce.API.Core.Factory;



namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    public class ManufacturingOrderPrintEventHandlercs : ApplicationLayoutEvent
    {
        public override void OnBeforeLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
            // Setting BubbleEvent to true lets the standard layout processing go on after this
            // handler sets the key.
            base.BubbleEvent = true;
            var frm = ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);
            // The document object exists only to read the form's current values, so that the key
            // matches the record on screen.
            IManufacturingOrder manufacturingOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            (manufacturingOrder as UIUDOBean).LoadFromForm(frm);
            // The key is the DocEntry as text. For example, DocEntry 125 gives "125".
            eventInfo.LayoutKey = manufacturingOrder.DocEntry.ToString();
        }

        public override void OnAfterLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
        }

        public override bool HandleEvent(ref LayoutKeyInfo eventInfo)
        {
            return ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx == "DORBEFEN_ManufacOrd";
        }
    }
}
