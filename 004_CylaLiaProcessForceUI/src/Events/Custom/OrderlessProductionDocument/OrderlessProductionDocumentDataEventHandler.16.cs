namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument {
    using System;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
    using SAPbouiCOM;
    
    
    /// <summary>
    /// Class OrderlessProductionDocumentDataEventHandler.
    /// Implements the <see cref="CylaLia.Core.UI.Events.ApplicationDataEvent" />
    /// </summary>
    /// <seealso cref="CylaLia.Core.UI.Events.ApplicationDataEvent" />
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent {
        
        /// <summary>
        /// Called when [form data load after].
        /// </summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        /// <inheritdoc />
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;
            try {
                // Freezing holds back repainting while the document is rebuilt into the form, so
                // the user sees one refresh instead of each field changing.
                form.Freeze(true);

                // An empty key creates a blank bean; Clean then clears any defaults so only data
                // read from the form is written back.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OrderlessProductionDocument) as IOrderlessProductionDocument;
                doc.Clean();

                doc.LoadFromForm(form);
                doc.LoadToFormAfterLoad(form);
            } finally {
                // Runs even when the reload throws, so the form is never left frozen and
                // unresponsive.
                form.Freeze(false);
            }
        }
        
        /// <summary>
        /// Called when [form data add before].
        /// </summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        /// <inheritdoc />
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
        }
        
        /// <summary>
        /// Called when [form data update before].
        /// </summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        /// <inheritdoc />
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            // Cancels every update of an existing orderless production document; the translated
            // message tells the user why the save was stopped.
            base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }
        
        /// <summary>
        /// Called when [form data update after].
        /// </summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        /// <inheritdoc />
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
        }

        /// <summary>
        /// Handles the event.
        /// </summary>
        /// <param name="businessObjectInfo">The business object information.</param>
        /// <returns>System.Boolean.</returns>
        /// <inheritdoc />
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            // Must match the form type given in the EnableEvent attribute, or the handlers here
            // never run for this screen.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
