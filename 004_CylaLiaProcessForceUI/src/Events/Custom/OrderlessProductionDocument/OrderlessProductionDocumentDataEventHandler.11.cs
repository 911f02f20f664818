/*
 * Handles SAP Business One data events for the orderless production document form. After a load,
 * it builds a fresh document object, fills it from the form and writes it back while the form
 * stays frozen. Updates are refused with a translated message, and adding does nothing here.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.Translations;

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
            form.Freeze(true);
            CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument opd = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionDocument) as CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument;
            // The new document is cleaned before the form's data is read into it.
            opd.Clean();
            (opd as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            (opd as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
        }
        finally
        {
            // Unfreezing in finally keeps the form from staying frozen if loading throws.
            form.Freeze(false);
        }
    }
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

	public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
	{
		// Sets the bubble flag to false, the usual way to cancel the update, so saved documents
		// stay unchanged.
		SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
	}

	public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
        // The match is exact and case-sensitive, so other form types are ignored.
        return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
    }
}
}
