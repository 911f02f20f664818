/*
 * Handles the layout-key event for forms whose TypeEx is "DORBEFEN_PickReceipt". HandleEvent
 * filters on that form type. The before-handler then loads the pick receipt from the open form and
 * sets the layout key to that document's DocEntry.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    public class PickReceiptPrintEventHandler : ApplicationLayoutEvent
    {
        
        public override void OnBeforeLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
            try
            {
                // Keeps the event going so the platform continues its own layout handling after
                // the key is set.
                BubbleEvent = true;
                var form = ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);

                IPickReceipt pr = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document_PickReceipt) as IPickReceipt;
                pr.LoadFromForm(form);

                // For example, a receipt with DocEntry 42 yields the layout key "42".
                eventInfo.LayoutKey = pr.DocEntry.ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        public override void OnAfterLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
        }

        public override bool HandleEvent(ref LayoutKeyInfo eventInfo)
        {
            // Compares against the same type string as the EnableEvent attribute above.
            return ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx == "DORBEFEN_PickReceipt";
        }
    }
}
