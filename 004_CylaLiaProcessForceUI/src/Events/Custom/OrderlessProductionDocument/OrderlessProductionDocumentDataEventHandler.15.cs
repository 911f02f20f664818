/*
 * Reacts to SAP Business One data events on the orderless production document form, which the
 * attribute and HandleEvent both select by form type. After a record loads, it builds an empty
 * document object, fills it from the form and writes it back while the form is frozen. Every
 * update request calls SetBubbleEvent with false and a translated message. Add-before and
 * update-after do nothing.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentDataEventHandler:ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Freezing happens before the try block so that the finally block always unfreezes the
            // form, even if creating or loading the document throws.
            form.Freeze(true);
            try
            {
                IOrderlessProductionDocument doc = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OrderlessProductionDocument) as IOrderlessProductionDocument;
                doc.Clean();
                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally { form.Freeze(false); }
        }
       
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // No condition is checked, so this runs the same way for every update of this form
            // type.
            base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_OlProd reach the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
