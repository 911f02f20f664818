using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        #region Methods

        #region Data Event Methods
        /// <summary>
        /// Override OnFormDataAdd
        /// Call base function
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {



            base.OnFormDataAddBefore(ref businessObjectInfo);
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while it is refilled; the finally block always
                // unfreezes it, even if loading throws, so the form cannot be left frozen.
                form.Freeze(true);
                var document = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.OrderlessProduction) as API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument;
                // The bean is cleaned before it reads the form, so no values are left over from an
                // earlier state.
                document.Clean();
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                (document as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Every update of this form is vetoed before it reaches the database;
        /// SetBubbleEvent(false, ...) cancels the event and shows the translated
        /// "DORBEFEN_CannotUpdateDocument" message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        #endregion

        /// <summary>
        /// Override HandleEvent to take FormTypeEx code and DataEvent parameter. 
        /// Will return true(handled) if it equals the orderless production form type
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx is exactly "DORBEFEN_OlProd" are claimed, which matches
            // the EnableEvent registration; the comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }

        #endregion
    }
}
