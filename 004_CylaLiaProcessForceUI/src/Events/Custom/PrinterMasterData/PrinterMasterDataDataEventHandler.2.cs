/*
 * Validates and refreshes the printer master data form around SAP Business One data events. Each
 * before-event gets a new printer master data object from the factory and fills it from the form
 * with LoadFromForm. It then asks the object to approve the add, update or delete. If the object
 * refuses or an exception is thrown, the handler shows a status-bar error and cancels the event
 * with SetBubbleEvent(false). The update pair shares the form and object through class-level
 * fields, so OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having run first. HandleEvent
 * limits all of this to one form type.
 */
using System;
using PostSharp.Patterns.Diagnostics;

using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
	[Log]
	partial class PrinterMasterDataDataEventHandler : ApplicationDataEvent
	{
		public PrinterMasterDataDataEventHandler()
		{
		}

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				// Freezing stops the form from redrawing while the object reads and writes it, and
				// the finally block unfreezes it even after a caught exception.
				tempForm.Freeze(true);
				IPrinterMasterData tempUdo = ((IPrinterMasterData)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfPrinterMasterData));

				((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
				// LoadToFormBeforeAdd writes values back to the form and also reports whether the
				// add may go ahead; when it returns false, the reason is left in ErrorDescription.
				if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
				SetBubbleEvent(false);
			}
			finally
			{
				tempForm.Freeze(false);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{ }

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// These are assigned to class-level members rather than locals, so
				// OnFormDataUpdateAfter can reload this same object into this same form after the
				// save.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = ((IPrinterMasterData)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfPrinterMasterData));

				((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
				if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription);
					SetBubbleEvent(false);
				}

			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				SetBubbleEvent(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Pushes the object filled before the update back into the form once the update is
			// done; a failure here is only reported and the event is not cancelled.
			try
			{
				((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				tempForm.Freeze(true);
				IPrinterMasterData tempUdo = ((IPrinterMasterData)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfPrinterMasterData));

				((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
				// Deletion goes ahead only when CanDelete on the object loaded from the form
				// returns true.
				if (!((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).CanDelete())
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
				SetBubbleEvent(false);
			}
			finally
			{
				tempForm.Freeze(false);
			}

		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				tempForm.Freeze(true);
				IPrinterMasterData tempUdo = ((IPrinterMasterData)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfPrinterMasterData));

				((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
				((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);

				// After LoadToForm writes its values, the form is set back to OK mode so the
				// freshly loaded record shows as unchanged.
				tempForm.Mode = BoFormMode.fm_OK_MODE;
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
			}
			finally
			{
				tempForm.Freeze(false);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// The handler claims data events only from forms whose FormTypeEx equals this exact
			// string.
			return (businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData");
		}
	}
}
