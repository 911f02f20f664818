/*
 * Before a layout is chosen for printing, the form that raised the event is looked up, the routing
 * document is loaded from it, and that routing's code is passed back as the layout key. The
 * after-callback does nothing. HandleEvent compares the form's type with the routing form type.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    /// <summary>
    /// Handles layout-key print events only for forms of type DORBEFEN_Routing; HandleEvent repeats
    /// the same type check per event.
    /// </summary>
    [EnableEvent("DORBEFEN_Routing")]
    class RoutingPrintEventHandler : ApplicationLayoutEvent
    {
        public override void OnBeforeLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
            try
            {
                Form activeForm = Core.Connection.ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);
                CylaLia.ProcessForce.API.Documents.Routing.IRouting routing;
                // Any failure creating or loading the routing sets BubbleEvent to false rather
                // than throwing. The outer catch only rethrows errors from the form lookup.
                try { 
                // If the factory result is not an IRouting, the cast yields null. LoadFromForm
                // then throws, and the event is stopped.
                routing = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationRouting)) as CylaLia.ProcessForce.API.Documents.Routing.IRouting;
                routing.LoadFromForm(activeForm);
                eventInfo.LayoutKey = routing.Code;
                BubbleEvent = true;
                }
                catch (Exception ex) { BubbleEvent = false; }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnAfterLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref LayoutKeyInfo eventInfo)
        {
            try
            {
                // Equals here is an exact, case-sensitive ordinal match on TypeEx.
                return (Core.Connection.ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx.Equals("DORBEFEN_Routing"));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
