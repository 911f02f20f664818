/*
 * Handles data events for forms whose extended type is "DORBEFEN_OlProd": after a record loads, it
 * rebuilds the form through a new orderless production document, and it blocks updates with a
 * translated message. HandleEvent limits the handler to that form type, and the add and
 * post-update hooks do nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Freezing holds back redraws while the document fills the form, and the finally block
            // unfreezes it even if loading throws.
            form.Freeze(true);
            try
            {
                IOrderlessProductionDocument document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionDocument) as IOrderlessProductionDocument;
                // The new document is cleaned first, then reads the loaded form and writes its
                // after-load values back.
                document.Clean();
                ((document as UIUDOBean)).LoadFromForm(form);
                ((document as UIUDOBean)).LoadToFormAfterLoad(form);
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
            // Clearing the bubble flag cancels the update in SAP Business One, so saved documents
            // of this type cannot be changed.
            this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form type is compared with an exact, case-sensitive string match.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
