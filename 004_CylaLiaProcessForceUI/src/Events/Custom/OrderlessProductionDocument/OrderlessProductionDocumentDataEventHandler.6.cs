/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_OlProd". After a load, it reads the
 * form into a new document bean and writes it back with the form frozen. Updates are cancelled
 * with a translated message, and adding or post-update events do nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form f = businessObjectInfo.CurrentForm;
            try
            {
                f.Freeze(true);
                // A new bean is built on every load and filled from the form's current data before
                // it writes back into the same form.
                IOrderlessProductionDocument doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOlProdEntry) as IOrderlessProductionDocument;
                doc.Clean();
                (doc as UIUDOBean).LoadFromForm(f);
                (doc as UIUDOBean).LoadToFormAfterLoad(f);
            }
            finally
            {
                // Unfreezing in finally keeps the form responsive even if loading throws.
                f.Freeze(false);
            }
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passing false stops the update, so existing documents cannot be changed.
            SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Case-sensitive match that limits these handlers to this one form type.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }



    }
}
