/*
 * Reacts to SAP Business One data events on the orderless production document form. After a record
 * loads, it builds a document object from the form's values and writes them back through the
 * after-load step. Before any update, it sets the bubble event to false with a translated message.
 * HandleEvent compares the form type so that only this form reaches the overrides.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using System;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form Form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the bean reads values from it and
                // writes them back.
                Form.Freeze(true);
                IOrderlessProductionDocument doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionDocument) as IOrderlessProductionDocument;
                doc.Clean();
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(Form);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(Form);
            }
            finally
            {
                // Running this in finally unfreezes the form even if creating or loading the
                // document throws.
                Form.Freeze(false);
            }
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This runs on every update attempt, whatever the form holds.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// Only forms whose FormTypeEx is exactly "DORBEFEN_OlProd" reach the overrides; the
        /// comparison is case-sensitive and must match the EnableEvent id.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
