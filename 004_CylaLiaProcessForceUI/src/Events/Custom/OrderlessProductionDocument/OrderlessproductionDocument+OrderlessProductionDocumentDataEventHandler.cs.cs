/*
 * Handles form data events for the orderless production document form "DORBEFEN_OlProd". After
 * data loads, it rebuilds a document from the form's contents and writes it back while the form is
 * frozen. Every update is refused, and the add-before and update-after hooks do nothing.
 * HandleEvent limits all of this to that one form type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    /// <summary>
    /// Registers this handler for the DORBEFEN_OlProd form.
    /// </summary>
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Creates an empty document from the factory, cleans it, fills it from the form's data and
        /// then writes it back to the form. Both casts assume the factory returns an object that is
        /// also a UIUDOBean.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // Freezing stops redraws while the form is rewritten. The finally block unfreezes it
            // even when loading throws, so the form is never left frozen.
            form.Freeze(true);
            try
            {
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfOrderlessProductionDocument) as IOrderlessProductionDocument;
                document.Clean();
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception e)
            {
                // Rethrows with the original stack trace, so the caller sees the failure.
                throw;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The try block is empty, so nothing is checked before an add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Every update is refused: passing false to SetBubbleEvent cancels the update and
                // shows the translated DORBEFEN_CannotUpdateDocument message.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Likewise empty: no work follows an update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Decides whether this handler takes the event at all.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from the DORBEFEN_OlProd form type are claimed; the comparison is
                // case-sensitive, and a null FormTypeEx would throw.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
