/*
 * Handles data events on the orderless production document form, which HandleEvent picks out by
 * form type. After a record loads, a new document object reads the form's values and writes them
 * back in its after-load step. Updates are refused before they happen, while add and after-update
 * events pass through with no action.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Logging.Attributes;
using CylaLia.Core.Messages;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [LogDebug]
    [LogWarning]
    [LogError(typeof(Exception))]
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                    // Freezing stops the form from redrawing while values are written; the finally
                    // block unfreezes it even if loading throws.
                    form.Freeze(true);

                    var orderlessProductionDocument =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionDocument) as
                            IOrderlessProductionDocument;
            
                    // The new document is cleaned first, then filled from the form, then written
                    // back to the form in the after-load step.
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
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passing false cancels every update of this form and shows the translated message, so
            // a saved document cannot be edited.
            base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        { 
            // Only forms of type DORBEFEN_OlProd are handled; the match is exact and case-sensitive,
            // so events from any other form pass this handler by.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");            
        }
    }
}
