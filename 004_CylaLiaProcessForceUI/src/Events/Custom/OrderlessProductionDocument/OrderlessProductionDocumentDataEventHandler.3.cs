/*
 * Handles data events of the orderless production document form. After a record loads, it builds a
 * document object from the form and writes it back to the form while the form is frozen. Every
 * update attempt is refused with a translated message, and the add-before and update-after hooks
 * do nothing.
 */
using CylaLia.Core.UI.Enums;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reloads it, and the
                // finally block unfreezes it even if loading throws.
                form.Freeze(true);
                var OlProd = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oOrderlessProductionDocument) as IOrderlessProductionDocument;
                // The new document is cleaned, then filled from the form, and that same object
                // then writes its values back to the form.
                OlProd.Clean();
                (OlProd as UIUDOBean).LoadFromForm(form);
                (OlProd as UIUDOBean).LoadToFormAfterLoad(form);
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
            // Passing false cancels the update, so a saved document cannot be changed through this
            // form.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_OlProd are handled here; events from any other form are
            // passed over, so the overrides below never run for them.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
