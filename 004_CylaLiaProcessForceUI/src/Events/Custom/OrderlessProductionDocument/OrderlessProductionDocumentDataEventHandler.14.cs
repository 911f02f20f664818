/*
 * Handles SAP Business One data events for the form of type DORBEFEN_OlProd. After data loads, it
 * creates an orderless production document through the factory, fills it from the form and writes
 * it back, with the form frozen during that work. Updates are refused before they happen with a
 * translated message. The add and after-update hooks do nothing, and HandleEvent limits events to
 * this form type.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using OrderlessProductionDocumentAPI = CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using UIAPIRawForm = SAPbouiCOM.Form;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    /// <summary>
    /// HandleEvent compares against this same string, so renaming the form type means changing
    /// both.
    /// </summary>
    [EnableEvent(FormTypeEx: "DORBEFEN_OlProd")]
    class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                UIAPIRawForm form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraws while fields are read and rewritten; the finally
                    // block unfreezes the form even if loading throws.
                    form.Freeze(true);
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionDocument) as OrderlessProductionDocumentAPI.IOrderlessProductionDocument;
                    // Clean runs on the new document before LoadFromForm reads the form, and
                    // LoadToFormAfterLoad then writes into the same form.
                    doc.Clean();
                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToFormAfterLoad(form);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // The catch only rethrows, so exceptions reach the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            { }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Passing false cancels every update, so a saved document cannot be changed from
                // this form.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            { }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Events are handled only for forms whose FormTypeEx is exactly DORBEFEN_OlProd, the
                // same type named in the attribute; the match is case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
