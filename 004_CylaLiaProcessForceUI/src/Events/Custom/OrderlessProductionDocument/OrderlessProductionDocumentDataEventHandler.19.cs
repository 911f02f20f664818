/*
 * Reacts to data events on orderless production document forms. After a record loads, it builds a
 * fresh document object, fills it from the form and lets it write its post-load state back, all
 * while the form is frozen. Updates are refused with a translated message, while add and
 * post-update events pass with no extra work.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using CylaLia.ProcessForce.API.Facades.GUIFacade;
using CylaLia.ProcessForce.UI.Enums;
using CylaLia.ProcessForce.UI.Helpers.Forms.Common;
using CylaLia.ProcessForce.UI.Helpers.Forms.Items;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing during the read and writeback, and the finally
                // block unfreezes it even if a step throws.
                form.Freeze(true);
                IOrderlessProductionDocument document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.olProdDoc) as IOrderlessProductionDocument;
                // The object is cleaned before LoadFromForm, so the form's values are read in
                // after that reset.
                document.Clean();
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Left empty, so adding a document proceeds without extra checks.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
         
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Setting the bubble event to false cancels the update in SAP Business One, so a
            // loaded document cannot be saved again.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_OlProd are handled, which matches the form named in the
            // EnableEvent attribute.
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd"));
        }
    }
}
