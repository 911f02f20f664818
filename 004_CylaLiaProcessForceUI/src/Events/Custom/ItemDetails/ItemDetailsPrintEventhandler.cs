/*
 * Supplies the layout key for printing from an item details form in the SAP Business One UI.
 * HandleEvent selects the forms this handler serves, and OnBeforeLayoutKeyPressed then fills an
 * item details document from that form and uses its Code as the layout key.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Helpers;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    class ItemDetailsPrintEventhandler : ApplicationLayoutEvent
    {
        public ItemDetailsPrintEventhandler()
        {
        }

        public override void OnBeforeLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);

                try
                {
                    // The document is built empty, then populated from the form's current fields,
                    // so the key reflects what the form shows.
                    var itemDetailsDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetail) as IItemDetails;
                    (itemDetailsDoc as UIUDOBean).LoadFromForm(form);

                    eventInfo.LayoutKey = itemDetailsDoc.Code;

                    this.BubbleEvent = true;
                }
                catch (Exception ex)
                {
                    // Errors creating or loading the document are swallowed here, and BubbleEvent
                    // is set to false instead of rethrowing.
                    this.BubbleEvent = false;
                }
            }
            catch (Exception exp)
            {
                // Only failures of the form lookup reach this catch, and they are rethrown
                // unchanged.
                throw;
            }
        }

        public override void OnAfterLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
            try
            {
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref LayoutKeyInfo eventInfo)
        {
            try
            {
                // Only forms whose type is DORBEFEN_ItemDetails reach this handler, matching the
                // EnableEvent registration.
                return ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx == "DORBEFEN_ItemDetails";
            }
            catch (Exception exp)
            {
                throw;
            }
        }
    }
}
