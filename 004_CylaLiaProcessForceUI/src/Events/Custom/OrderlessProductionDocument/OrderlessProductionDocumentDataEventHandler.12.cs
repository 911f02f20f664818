/*
 * Handles data events for forms of type "DORBEFEN_OlProd". After a load it refills the form
 * through a new orderless production document, and it rejects every update with a translated
 * message.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent

    {
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while it is refilled, and the finally block unfreezes it even
                // if loading throws, so the form is never left frozen.
                form.Freeze(true);
                IOrderlessProductionDocument orderlessProductionDocument =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.F_RunMemDocHeader) as
                        IOrderlessProductionDocument;
                // The new object is cleaned first, then reads the form's values, then writes them
                // back to the form, in that order.
                orderlessProductionDocument.Clean();
                (orderlessProductionDocument as API.Core.UIUDOBean).LoadFromForm(form);
                (orderlessProductionDocument as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            // Passing false vetoes the update, so loaded documents cannot be changed from this
            // form.
            this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and case-sensitive against the same string given to
            // EnableEvent.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
