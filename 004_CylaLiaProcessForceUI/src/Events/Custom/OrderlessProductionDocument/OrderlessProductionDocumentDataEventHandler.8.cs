/*
 * Handles data events for forms of type DORBEFEN_OlProd. After a load, it builds a new orderless
 * production document from the form's contents and writes it back to the form while the form is
 * frozen. Every update attempt is refused with a translated message. Add and after-update handlers
 * do nothing.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
         
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // The form stays frozen while the document is rebuilt, and the finally block
                    // unfreezes it even if a step throws.
                    form.Freeze(true);

                    IOrderlessProductionDocument onj = UdoFactoryClass.CreateDocument("", ObjectTypes.Document_OrderlessProduction) as IOrderlessProductionDocument;

                    onj.Clean();

                    (onj as UIUDOBean).LoadFromForm(form);

                    (onj as UIUDOBean).LoadToFormAfterLoad(form);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch
            {
                throw;
            }

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {


        }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passing false with the translated message rejects the update before it is saved, so
            // these documents cannot be changed once stored.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals is an exact, case-sensitive match, so any other form type is left to other
            // handlers.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }

    }

}
