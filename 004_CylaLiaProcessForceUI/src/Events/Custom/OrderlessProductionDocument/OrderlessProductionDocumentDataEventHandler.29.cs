/*
 * Handles data events for the orderless production document form. After a load, it builds a
 * document object from the form and writes its after-load values back, with the form frozen
 * meanwhile. Updates are refused with a translated message. The add and update-after hooks do
 * nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraws while the form is rewritten; the finally block
                    // unfreezes it even if loading throws.
                    form.Freeze(true);
                    IOrderlessProductionDocument olProdDocument = UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.OrderlessProductionDocument) as IOrderlessProductionDocument;
                    // The order matters: the object is cleaned, then filled from the form, then
                    // its after-load values are written back to that same form.
                    olProdDocument.Clean();
                    (olProdDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (olProdDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch { throw; }
        }
        /// <summary>
        /// No checks run here, so adds go ahead unchanged.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch { throw; }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Passing false cancels the update and shows the message, so saved documents
                // cannot be changed through this form.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
            }
            catch { throw; }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose type is "DORBEFEN_OlProd" are handled; this must match the EnableEvent
            // key.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
