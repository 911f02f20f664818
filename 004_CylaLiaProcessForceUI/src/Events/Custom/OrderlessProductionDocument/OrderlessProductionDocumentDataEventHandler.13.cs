/*
 * Handles data events for forms of type "DORBEFEN_OlProd". After a record loads, a document object
 * is filled from the form and written back to it while the form is frozen. Every update is
 * answered with a translated message, and add and post-update events do nothing.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block unfreezes the form even if creating or loading the document
                // throws.
                form.Freeze(true);
                // The "as" cast yields null if the factory returns another type, and the next call
                // would then throw.
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OlProd) as IOrderlessProductionDocument;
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
            // Answers every update with false and the translated message, without checking
            // anything first.
            base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals is ordinal and case-sensitive, so only the exact form type is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
