/*
 * Handles data events for forms of type "DORBEFEN_OlProd". After a document loads, it builds a
 * document object from the form's data and writes it back to the form while the form is frozen.
 * Updates are refused with a translated message, and the add and after-update events do nothing.
 */
using CylaLia.ProcessForce.UI.Events.Custom;
using CylaLia.ProcessForce.UI.Events.Custom.ResourceTypes;
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.ProcessForce.Database;
using CylaLia.Core.ManagerClasses;
using CylaLia.Core.DataBinding;
using SAPbouiCOM;
using CylaLia.Core.Messaging;
using CylaLia.Core.Translations;
namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A fresh document object is made for each load; Clean resets it before
                // LoadFromForm reads the form, and LoadToFormAfterLoad then writes back.
                IOrderlessProductionDocument orderlessProductionDocument = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.DORBEFEN_OLPROD) as IOrderlessProductionDocument;
                orderlessProductionDocument.Clean();
                (orderlessProductionDocument as UIUDOBean).LoadFromForm(form);
                (orderlessProductionDocument as UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally
            {

                // Runs even if loading throws, so the form never stays frozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Passing false cancels the update and shows the translated message, so these
            // documents cannot be changed once saved.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal, case-sensitive match of the form type.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
