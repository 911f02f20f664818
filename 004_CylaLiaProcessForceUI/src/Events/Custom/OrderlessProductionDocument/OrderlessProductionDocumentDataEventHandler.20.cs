/*
 * Handles SAP Business One data events for the orderless production document form. After a load it
 * builds a document object from the form's data and writes it back, and on update it passes false
 * and a translated message to SetBubbleEvent. HandleEvent limits these handlers to the matching
 * form type, and the add and post-update handlers do nothing.
 */
using CylaLia.Core.DependencyInjection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentDataEventHandler: ApplicationDataEvent
    {
        #region OnFormDataLoadAfter (DataEvent)

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds back redraws while fields are rewritten, and the finally block
                // unfreezes the form even if loading throws.
                form.Freeze(true);
                var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OrderlessProductionDocument) as IOrderlessProductionDocument;
                // The new document is cleared first, so it holds only what LoadFromForm reads
                // before LoadToFormAfterLoad writes it back.
                document.Clean();
                (document as API.Core.UIUDOBean).LoadFromForm(form: form);
                (document as API.Core.UIUDOBean).LoadToFormAfterLoad(form: form);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion

        #region OnFormDataAddBefore (DataEvent)
        /// <summary>
        /// Left empty, so adds get no extra handling here.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        #endregion

        #region OnFormDataUpdateBefore (DataEvent)

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This runs for every update on this form, with no condition.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }
        #endregion

        #region OnFormDataUpdateAfter (DataEvent)
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        #endregion

        #region HandleEvent (handling event)
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_OlProd" are handled, matching the form
            // type given to EnableEvent. Any other form returns false and is ignored.
            if (!businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd"))
                return false;
            return true;
        }

        #endregion
    }
}
