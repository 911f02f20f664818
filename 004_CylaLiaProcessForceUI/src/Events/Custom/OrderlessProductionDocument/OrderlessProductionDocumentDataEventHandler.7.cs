/*
 * Refreshes an orderless production form once its data loads, and refuses updates to it with a
 * translated message. After a load, a new orderless production document reads the form's values
 * and writes them back while the form is frozen.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;

using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
	[EnableEvent("DORBEFEN_OlProd")]
	class OrderlessProductionDocumentDataEventHandler:ApplicationDataEvent
	{
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var Form = businessObjectInfo.CurrentForm;
			try
			{
				// The unfreeze sits in finally, so the form is unfrozen even if loading throws.
				Form.Freeze(true);
				var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptOrderlessProduction) as IOrderlessProductionDocument;
				// The document is cleared before it takes the form's values.
				doc.Clean();
				(doc as UIUDOBean).LoadFromForm(Form);
				(doc as UIUDOBean).LoadToFormAfterLoad(Form);
			}
			finally
			{
				Form.Freeze(false);
			}
		}
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
		}
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Passing false with the message refuses every update of this form.
			SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
		}
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		}
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
            // The comparison is exact and case-sensitive, matching the form type named in the
            // attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
		}
	}
}
