/*
 * After a record loads into a form of this type, fills a fresh document from the form and writes
 * its values back while the form is frozen; updates are rejected with a translated message.
 */
using CylaLia.Core.DI.Database.TableRegister;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ApplicationEvents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.DI.Database;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument {
	[EnableEvent("DORBEFEN_OlProd")]
	class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent {

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
			var form = businessObjectInfo.CurrentForm;
			try {
				// The finally block always unfreezes the form, even if loading throws.
				form.Freeze(true);
				API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_OlProd) as API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument;
				// Clean clears the document before it reads the form; the two load calls must run
				// in this order because the second writes back what the first read.
				doc.Clean();
				(doc as UIUDOBean).LoadFromForm(form);
				(doc as UIUDOBean).LoadToFormAfterLoad(form);
			} finally {
				form.Freeze(false);
			}
		}
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
		}
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
			// Passing false stops every update of this form type from going ahead.
			SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
		}
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {
		}
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
			// Only forms of type "DORBEFEN_OlProd" reach the handlers above; the comparison is
			// case-sensitive.
			return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
		}
	}
}
