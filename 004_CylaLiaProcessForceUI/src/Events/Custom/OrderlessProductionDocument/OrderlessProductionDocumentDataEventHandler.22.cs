/*
 * Handles SAP Business One data events for the orderless production document form: after data
 * loads, a document object is filled from the form and written back to it while the form is
 * frozen, and every update is refused with a translated message. HandleEvent limits all of this to
 * one form type.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;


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
                // Freezing stops redraws while the form is rewritten, and the finally block
                // unfreezes it even if loading throws.
                form.Freeze(true);

                var orderlessProductionDocumentDB = 
                    UdoFactoryClass.CreateDocument("", ObjectTypes.otOrderlessProductionDocument) as
                        IOrderlessProductionDocument;


                // The object is cleaned, filled from the form, then written back, in that order;
                // the "as" casts give null if the factory returns another type.
                orderlessProductionDocumentDB.Clean();

                (orderlessProductionDocumentDB as UIUDOBean).LoadFromForm(form);
                (orderlessProductionDocumentDB as UIUDOBean).LoadToFormAfterLoad(form);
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
            // Passing false stops the update from bubbling on, so saved documents can't be changed
            // through this form.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_OlProd" are handled; the comparison is
            // case-sensitive, so any other form type is passed over.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
