/*
 * Reacts to data events on forms whose type is exactly DORBEFEN_OlProd, as HandleEvent filters
 * them. After a record loads, it builds an orderless production document, fills it from the form
 * and writes it back. It turns away every update with a translated message, and leaves the add and
 * after-update events empty.
 */
using System;
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Translations;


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
                // Freezing stops the form from repainting while it reloads, and the finally block
                // unfreezes it even if a load step throws.
                form.Freeze(true);

            IOrderlessProductionDocument document = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.idOrderlessProductionDocument) as IOrderlessProductionDocument;
            // The new document is cleared first, then filled from the form, then written back to
            // the form, in that order.
            document.Clean();
            (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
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
            // Bubbling is set to false with a translated message, so every update attempt on this
            // form is rejected.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals is case-sensitive, so only this exact form type reaches the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
