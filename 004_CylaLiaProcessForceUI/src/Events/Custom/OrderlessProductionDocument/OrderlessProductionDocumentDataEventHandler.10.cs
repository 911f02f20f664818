/*
 * Handles SAP Business One data events for the orderless production document form. After a record
 * loads, it builds a document object of that type, fills it from the form and writes it back, with
 * the form frozen meanwhile. Update attempts are refused beforehand with a translated message,
 * while add-before and update-after do nothing. HandleEvent decides which forms reach these
 * handlers.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.Callbacks;
using doc = CylaLia.ProcessForce.API.Documents;
using pfc = CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    [ExtremeLogging]
    class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // The matching unfreeze sits in the finally block, so the form is unfrozen
                    // even when loading or writing back throws.
                    form.Freeze(true);

                    // A fresh object is built from the object type constant, not from the loaded
                    // record's key.
                    var docClone = pfc.Factory.UdoFactoryClass.CreateDocument(string.Empty, (pfc.ObjectTypes)doc.OrderlessProductionDocument.OrderlessProductionDocumentConstants._ObjectType) as doc.OrderlessProductionDocument.IOrderlessProductionDocument;

                    docClone.Clean();
                    (docClone as pfc.UIUDOBean).LoadFromForm(form);
                    (docClone as pfc.UIUDOBean).LoadToFormAfterLoad(form);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // The bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }


        /// <summary>
        /// With no body, adding a document goes ahead unchanged.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
               
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Passing false stops the update from going ahead and shows the translated
                // message.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Stays empty because updates are already refused in the before-update handler.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Only forms whose FormTypeEx is exactly "DORBEFEN_OlProd" reach these handlers; the
        /// comparison is case-sensitive, and a null FormTypeEx would throw here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
