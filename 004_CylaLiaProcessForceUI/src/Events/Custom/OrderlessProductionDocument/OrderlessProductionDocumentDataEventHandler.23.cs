/*
 * Handles data events for the orderless production document form: after a record loads, it
 * rebuilds the document object from the form and writes it back, and it refuses every update.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds off redraws while the form is repopulated, and the finally block
                // thaws it even when loading throws.
                form.Freeze(true);
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionDocument) as IOrderlessProductionDocument;
                // A new document is cleared, filled from the loaded form, then written back to the
                // form in its after-load state.
                doc.Clean();
                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToFormAfterLoad(form);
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
            // Passing false cancels the update, so a saved document cannot be changed, and the
            // translated message tells the user why.
            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_OlProd form are handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
