/*
 * Handles SAP Business One form data events for the form type "DORBEFEN_VehInspGrp" by routing
 * each add, update, delete and load through a freshly created vehicle inspection group UDO
 * document. Each handler asks the factory for an empty document and fills it from the form with
 * LoadFromForm. The document then decides the outcome: its before-add and before-update results go
 * to SetBubbleEvent, CanDelete gates deletion, and after a load it writes values back to the form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    [EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionGroupDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
			var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
            (document as UIUDOBean).LoadFromForm(form);
			try
			{
				// The boolean the document returns decides whether the add goes ahead; if it
				// throws instead, no bubble value is set here and only a status bar error is
				// shown.
				SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
			}
			catch (Exception e)
			{
				ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
			}
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
			var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
			(document as UIUDOBean).LoadFromForm(form);
			try
			{
				// Same pattern as the add path: the document's result gates the update, and an
				// exception only produces a status bar message.
				SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeUpdate(form));
			}
			catch (Exception e)
			{
				ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
			}
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form rather than businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
			IVehicleInspectionGroup document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup);

			try
			{
				// Freezing stops redraws while the document reads the form; the finally block
				// unfreezes even when loading or CanDelete throws.
				form.Freeze(true);
				(document as UIUDOBean).LoadFromForm(form);
				if (!document.CanDelete())
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
				}
			}
			catch (Exception e)
			{
				// Any exception here cancels the delete and shows its message.
				SetBubbleEvent(false, e.Message);
			}
			finally
			{
				form.Freeze(false);
			}
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

			var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionGroup) as IVehicleInspectionGroup;
			(document as UIUDOBean).LoadFromForm(form);
			(document as UIUDOBean).LoadToFormAfterLoad(form);
			// A form opened read-only stays in view mode; otherwise it is reset to OK mode after
			// the load.
			if (form.Mode != BoFormMode.fm_VIEW_MODE)
			{
				form.Mode = BoFormMode.fm_OK_MODE;
			}
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match on the form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }
    }
}
