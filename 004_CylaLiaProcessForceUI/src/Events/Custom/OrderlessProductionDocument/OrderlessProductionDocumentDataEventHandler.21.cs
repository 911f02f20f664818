/*
 * Handles data events for forms of type DORBEFEN_OlProd. After a record loads, it builds a
 * document object from the form and writes it back. Updates are always refused with a translated
 * message.
 */
using CylaLia.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
	[EnableEvent("DORBEFEN_OlProd")]
	internal class OrderlessProductionDocumentDataEventHandler : ApplicationDataEvent
	{
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				// Freezing stops the form redrawing while it is read and rewritten; the finally
				// block unfreezes it even if loading throws.
				form.Freeze(true);
				IOrderlessProductionDocument olProductionOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProdDoc) as IOrderlessProductionDocument;
				olProductionOrder.Clean();
				(olProductionOrder as UIUDOBean).LoadFromForm(form);
				(olProductionOrder as UIUDOBean).LoadToFormAfterLoad(form);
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
			// Cancels every update of an existing document and shows the translated text instead.
			SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{

		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Ordinal, case-sensitive match on the form type, so only this form's events reach the
			// handlers above.
			return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
		}
	}
}
