/*
 * Supplies the layout key when a maintainable item form is printed. HandleEvent restricts the
 * handler to forms whose type is DORBEFEN_MainItem. Before the key is used, the form's data is
 * loaded into a maintainable item document, and that document's DocEntry becomes the key.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Windows.Forms;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_MainItem")]
    [ExtremeLogging]
    public class MaintainableItemPrintEventHandler : ApplicationLayoutEvent
    {
        public override void OnBeforeLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
            var maintainableItem = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                ObjectTypes.DORBEFEN_MAINTAINABLE_ITEM) as IMaintainableItem;
            // The event proceeds by default. If loading from the form or reading DocEntry throws,
            // the catch turns this off so the layout key event is stopped.
            BubbleEvent = true;
            var form = Core.Connection.ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);
            try
            {
                maintainableItem.LoadFromForm(form);
                eventInfo.LayoutKey = maintainableItem.DocEntry.ToString();
            }
            catch
            {
                BubbleEvent = false;
            }
        }

        public override void OnAfterLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
        }

        /// <summary>
        /// The form is looked up by the event's own FormUID, so the match depends on the form that
        /// raised the event.
        /// </summary>
        public override bool HandleEvent(ref LayoutKeyInfo eventInfo)
        {
            return Core.Connection.ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx ==
                   "DORBEFEN_MainItem";
        }
    }
}
