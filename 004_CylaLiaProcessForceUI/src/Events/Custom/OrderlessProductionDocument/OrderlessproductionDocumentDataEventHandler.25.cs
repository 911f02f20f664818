/*
 * Handles SAP Business One data events for orderless production document forms. After a record
 * loads, it rebuilds a fresh document object from the form's values and writes them back. Every
 * update is rejected before it happens, and add and after-update events do nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
    using SAPbouiCOM;
    using CylaLia.Core.UI.Helpers;

    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suppresses redraws while values are rewritten, and the finally block
                // unfreezes even if loading throws.
                form.Freeze(true);
                IOrderlessProductionDocument document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoOrderlessProductionDocument) as IOrderlessProductionDocument;
                // Clean resets the new object so that only values read from the current form are
                // carried into LoadToFormAfterLoad.
                document.Clean();
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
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
            // Passing false stops the update, with the translated message as the reason.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so other form types are ignored.
            bool result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
            return result;
        }
    }
}
