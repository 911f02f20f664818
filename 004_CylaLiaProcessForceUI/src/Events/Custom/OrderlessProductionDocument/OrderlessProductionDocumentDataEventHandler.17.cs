/*
 * Handles data events for forms of type DORBEFEN_OlProd: after a record loads, it rebuilds the
 * document object from the form and writes it back, and it cancels every update with a translated
 * message.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Custom;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.Core.Logging;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while its fields are rewritten; the finally
                // block unfreezes it even if loading throws, so the form never stays frozen.
                form.Freeze(true);
                IOrderlessProductionDocument orderlessProductionDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionDocuments) as IOrderlessProductionDocument;
                // The new document is cleared before the form is read into it.
                orderlessProductionDocument.Clean();
                
                (orderlessProductionDocument as UIUDOBean).LoadFromForm(form);
                (orderlessProductionDocument as UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }      

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            ;           
        }

  

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passing false stops the update, so a saved document cannot be changed from this
            // form; the message is looked up by its translation key.
            base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_OlProd are handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }


    }

}
