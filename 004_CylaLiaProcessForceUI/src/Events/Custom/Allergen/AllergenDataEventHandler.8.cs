/*
 * Handles SAP Business One form data events for the allergen form by building a fresh allergen
 * object from the form's fields in each add, update, delete and load handler. The add, update and
 * delete before-events validate through that object. On a failure or an exception they show an
 * error in the status bar and clear the bubble flag, which cancels the operation. The update and
 * load after-events read the form into a new object and write it back to refresh the displayed
 * data. No handler keeps state between calls.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
	/// <summary>
	/// The same form type string is tested again in HandleEvent.
	/// </summary>
	[EnableEvent("DORBEFEN_Allergen")]

	class AllergenDataEventHandler : ApplicationDataEvent
	{


		public AllergenDataEventHandler()
			: base()
		{
		}


		public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				// Freezing stops the form from redrawing while the object reads and writes its
				// items, and the finally block unfreezes it on every path.
				tempForm.Freeze(true);
				var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);

				// A false result means the object rejected the data, and its ErrorDescription is
				// shown as the message argument.
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
				{
					CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription });
					// Clearing the bubble flag stops SAP from going on with the add.
					this.SetBubbleEvent(false);
				}
			}
			catch (Exception exc)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { exc.Message });
				ExceptionHandler.RegisterError(exc.Message, true, exc);
				SetBubbleEvent(false);
			}
			finally
			{
				tempForm.Freeze(false);
			}
		}

		public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataAddAfter(ref businessObjectInfo);
		}

		public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				// Unlike add and delete, this path does not freeze the form.
				var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);

				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
					this.SetBubbleEvent(false);
				}
			}
			catch (Exception exc)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exc.Message });
				ExceptionHandler.RegisterError(exc.Message, true, exc);
				SetBubbleEvent(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				try
				{
					// Adding a user data source that already exists throws, so the exception is
					// swallowed and the "Load" source exists after the first update.
					tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
				}
				catch (Exception)
				{
				}
				var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
				// This method has no finally block, so the form is unfrozen separately on the
				// success path and the error path.
				tempForm.Freeze(false);
			}
			catch (Exception exc)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exc.Message });
				ExceptionHandler.RegisterError(exc.Message, true, exc);
			}
			try
			{
				// The flag is written after the refresh, and any failure here is ignored so that
				// the base handler still runs.
				tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
			}
			catch (Exception) { }
			base.OnFormDataUpdateAfter(ref businessObjectInfo);
		}

		public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				tempForm.Freeze(true);
				var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				// CanDelete alone decides whether deletion may go on, and false blocks it with the
				// object's error text.
				if (!tempUdo.CanDelete())
				{
					CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { tempUdo.ErrorDescription });
					this.SetBubbleEvent(false);
				}
			}
			catch (Exception exc)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { exc.Message });
				ExceptionHandler.RegisterError(exc.Message, true, exc);
				SetBubbleEvent(false);
			}
			finally
			{
				tempForm.Freeze(false);
			}
		}

		public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataDeleteAfter(ref businessObjectInfo);
		}

		public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataLoadBefore(ref businessObjectInfo);
		}

		public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				tempForm.Freeze(true);
				var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
				// Writing values back can mark the form as changed, so any form not in view mode
				// is reset to OK mode to show no pending edits.
				if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
					tempForm.Mode = BoFormMode.fm_OK_MODE;
			}
			catch (Exception exc)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { exc.Message });
				ExceptionHandler.RegisterError(exc.Message, true, exc);
			}
			finally
			{
				tempForm.Freeze(false);
			}
		}

		public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			// The match is exact and case-sensitive, so events from any other form type are not
			// handled.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
		}
	}
}
