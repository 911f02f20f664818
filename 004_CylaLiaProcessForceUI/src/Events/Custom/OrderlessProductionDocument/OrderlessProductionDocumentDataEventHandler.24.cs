/*
 * Handles SAP Business One data events for forms whose FormTypeEx is "DORBEFEN_OlProd". After a
 * load it builds a document from the form's data and writes it back while the form is frozen;
 * updates are answered with a false bubble flag and a translated message.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using IDocument = CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form f = businessObjectInfo.CurrentForm;
            try
            {
                f.Freeze(true);

                // A fresh document is created, cleaned, filled from the form, then loaded back
                // into it, in that order.
                IDocument document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionDocument) as IDocument;
                (document as IUDOBean).Clean();
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(f);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(f);
            }
            finally
            {
                // The finally block unfreezes the form even when loading throws, so it is not left
                // frozen.
                f.Freeze(false);
            }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is exact and case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
