/*
 * Keeps the data of the orderless production document form in step with its document object and
 * stops saved documents from being changed. After a load, a new document object is cleared, filled
 * from the form and then written back to the form with the after-load step. The form is frozen for
 * that work so it redraws once. An update is rejected with a translated message, and add-before
 * and update-after do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using SAPbouiCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    using Events = global::CylaLia.Core.UI.Events;

    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : Events.ApplicationDataEvent
    {
        /// <summary>
        /// A new document object is built on each load; Clean empties it before LoadFromForm, so
        /// nothing carries over from earlier use.
        /// </summary>
        public override void OnFormDataLoadAfter(ref Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while values are written; the finally
                // block unfreezes it even if loading throws.
                form.Freeze(true);
                IOrderlessProductionDocument udoDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OlProdDoc) as IOrderlessProductionDocument;
                udoDocument.Clean();
                (udoDocument as API.Core.UIUDOBean).LoadFromForm(form);
                (udoDocument as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddBefore(ref Events.PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Each update is cancelled, so a saved document cannot be changed from this form.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }
        public override void OnFormDataUpdateAfter(ref Events.PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match on the form type, so other forms' data events pass this
            // handler by.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }

    }
}
