/*
 * Handles data events on the orderless production document form. After a record loads, it builds a
 * fresh document object, fills it from the form and writes it back to the form. It blocks every
 * update with a translated message. The add and post-update hooks do nothing.
 */
#region

using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while it is read and rewritten, and the
                // finally block unfreezes it even if a step throws.
                currentForm.Freeze(true);
                var document =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionDocument) as
                        IOrderlessProductionDocument;
                // The document is cleaned before LoadFromForm reads the form's current values into
                // it.
                document.Clean();

                (document as UIUDOBean).LoadFromForm(currentForm);
                (document as UIUDOBean).LoadToFormAfterLoad(currentForm);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Adds go ahead with no check here.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passing false cancels the update and shows the translated message, so a saved
            // document cannot be changed through this form.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OlProd" are handled, the same type named in the
            // EnableEvent attribute; every other form's data events pass through untouched.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
