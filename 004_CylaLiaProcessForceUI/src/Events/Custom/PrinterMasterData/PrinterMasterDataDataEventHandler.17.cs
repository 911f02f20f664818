/*
 * Handles data events of the form whose FormTypeEx is "DORBEFEN_PrintMstData" by building a new
 * PrinterMasterData document from the factory and copying the form's data into it. Before add,
 * update and delete, the document validates the data; on failure a status-bar error is shown and
 * SetBubbleEvent(false) stops the operation. Update spans two events: the Before handler stores
 * the form and document in class-level tempForm and tempUdo, and the After handler writes that
 * document back to the form. After a load, the data goes from form to document and back, and the
 * form is set to OK mode.
 */
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.ProcessForce.Core.UI.Events;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
	partial class PrinterMasterDataDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
	{
		public PrinterMasterDataDataEventHandler() : base() { }

		public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			Form e;
			IPrinterMasterData tempUdo;
			e = businessObjectInfo.CurrentForm;
			try
			{
				// Freezing suspends redraw while the document reads and writes the form, and the
				// finally block unfreezes it even if an exception is thrown.
				e.Freeze(true);
				tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
				(tempUdo as UIUDOBean).LoadFromForm(e);
				// A false result means the document rejected the data, so its own ErrorDescription
				// is shown instead of an exception message.
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(e))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (System.Exception e1)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e1.Message);
				SetBubbleEvent(false);
			}
			finally
			{
				e.Freeze(false);
			}
		}

		public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{

		}

		public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (System.Exception e)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
				SetBubbleEvent(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			// Unlike the Before handlers, this catch only reports the error and does not call
			// SetBubbleEvent.
			try
			{
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
			}
			catch (System.Exception e)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
			}
		}

		public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			Form e;
			IPrinterMasterData tempUdo;
			e = businessObjectInfo.CurrentForm;
			try
			{
				e.Freeze(true);
				tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.PrinterMasterData) as IPrinterMasterData;
				(tempUdo as UIUDOBean).LoadFromForm(e);
				// Delete is checked with CanDelete on the loaded document; nothing is written back
				// to the form.
				if (!tempUdo.CanDelete())
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (System.Exception e1)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e1.Message);
				SetBubbleEvent(false);
			}
			finally
			{
				e.Freeze(false);
			}
		}

		public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			Form e;
			e = businessObjectInfo.CurrentForm;
			try
			{
				e.Freeze(true);
				IPrinterMasterData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
				(tempUdo as UIUDOBean).LoadFromForm(e);
				(tempUdo as UIUDOBean).LoadToForm(e);
				// LoadToForm writes values into the form, so the mode is reset to OK afterwards to
				// show the form as unchanged.
				e.Mode = BoFormMode.fm_OK_MODE;
			}
			catch (System.Exception e1)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e1.Message);
			}
			finally
			{
				e.Freeze(false);
			}
		}


		public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			bool handled;
			// Returns true only for forms whose FormTypeEx matches this string exactly, with a
			// case-sensitive comparison.
			handled = businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";  
			return handled;
		}
	}
}
