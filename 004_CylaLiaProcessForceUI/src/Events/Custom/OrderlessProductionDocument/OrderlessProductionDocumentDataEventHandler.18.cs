/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_OlProd", which HandleEvent
 * checks on each event. After a record loads, a new orderless production document object is reset,
 * filled from the form and then used to refresh the form while it is frozen. Updates to a saved
 * record are rejected with a translated message; the add and after-update hooks do nothing here.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
using ObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;
using Translation = CylaLia.Core.Translations.Translation;
using IOrderlessProductionDocument = CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument;
using UxFactory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Interfaces;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while fields are rewritten; the finally block unfreezes
                // the form even if loading throws.
                form.Freeze(true);

                // A new object is created on every load, so no object state carries over between
                // records.
                IOrderlessProductionDocument baseObject =
                    UxFactory.CreateDocument(string.Empty, ObjectTypes.oOrderlessProductionDocument) as
                        IOrderlessProductionDocument;
                baseObject.Clean();
                (baseObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (baseObject as CylaLia.ProcessForce.API.Core.UIUDOBean)?.LoadToFormAfterLoad(form);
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
            
            // Passing false cancels the update, so this form cannot change a saved document.
            SetBubbleEvent(false,Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals here is an ordinal, case-sensitive comparison, so only the exact form type
            // string matches.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
