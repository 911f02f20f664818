/*
 * Validates the allergen form's data events and syncs the form with an Allergen document. Before
 * add, update or delete, it builds that document from the form and checks it, cancelling the
 * action with a status-bar error when the check fails or throws. Update spans two events: the
 * before handler stores the form and document in the shared tempForm and tempUdo fields, and the
 * after handler writes that document back, so the before call must run first.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
	[EnableEvent("DORBEFEN_Allergen")]
	internal partial class AllergenDataEventHandler: ApplicationDataEvent
	{
		#region Constructors
		public AllergenDataEventHandler()
			: base()
		{
		}
		#endregion
		#region PF
		/// <summary>
		/// Freezing the form stops redraws while data moves between form and document; the finally
		/// block unfreezes it even when validation throws.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
				(udo as API.Core.UIUDOBean).LoadFromForm(form);
				// LoadToFormBeforeAdd returns false when the add must not proceed; the document's
				// ErrorDescription is then shown and bubbling is turned off, which cancels the
				// add.
				if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				// Any exception also cancels the add, after being shown and registered with
				// ExceptionHandler.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
			finally
			{
				form.Freeze(false);
			}
		}
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Kept in fields rather than locals because OnFormDataUpdateAfter reuses this same
				// form and document once the update has gone through.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
				(tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
				if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
		}
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					// Creates a user data source named Load; errors from Add are swallowed so the
					// reload below still runs.
					tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
				}
				catch (Exception) { }
				// Writes the document kept by the before handler back to the form and unfreezes it
				// on both paths; a failure is shown and registered but not rethrown.
				try
				{
					(tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
					tempForm.Freeze(false);
				}
				catch (Exception ex)
				{
					tempForm.Freeze(false);
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				try
				{
					// Sets Load to 1 once the reload has been attempted; a failure to set it is
					// ignored.
					tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
				}
				catch (Exception) { }
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
				(udo as API.Core.UIUDOBean).LoadFromForm(form);
				// Delete only asks the document whether it may be removed; nothing is written back
				// to the form.
				if (!udo.CanDelete())
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
			finally
			{
				form.Freeze(false);
			}
		}
		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				// The document is filled from the freshly loaded form and then written back, so
				// its LoadToForm logic runs on every load.
				var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
				(udo as API.Core.UIUDOBean).LoadFromForm(form);
				(udo as API.Core.UIUDOBean).LoadToForm(form);
				// View mode is left unchanged; any other mode becomes OK mode after the values are
				// written back.
				if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
				{
					form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
				}
			}
			catch (Exception ex)
			{
				// Unlike the before handlers, a load failure does not turn off bubbling; it is
				// only shown and registered.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
			}
		}
		#endregion
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only forms of type "DORBEFEN_Allergen" are handled by this class.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
		}
	}
}
