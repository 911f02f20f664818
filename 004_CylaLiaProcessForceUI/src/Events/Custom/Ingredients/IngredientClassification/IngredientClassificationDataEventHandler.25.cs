/*
 * Checks and refreshes Ingredient Classification forms during SAP Business One data events. Each
 * handler gets a new IIngredientClassification document from the factory and fills it from the
 * form with LoadFromForm. It then either validates it (add, update, delete) or writes it back to
 * the form (load, after update). A failed check or any exception shows a status bar error and
 * registers the exception; in before-events it also clears the bubble flag so the operation is
 * cancelled. Update spans two calls: OnFormDataUpdateBefore stores the form and document in
 * tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the before handler must run
 * first.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
	[EnableEvent(@"DORBEFEN_IgdClass")]
	partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
	{
		public IngredientClassificationDataEventHandler()
		{
		}

		/// <summary>
		/// Freezes the form so it does not repaint while LoadToFormBeforeAdd may write to it; the
		/// finally block unfreezes it on every path, including errors.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;

			IIngredientClassification udo;

			form.Freeze(true);

			try
			{
				udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
				(udo as UIUDOBean).LoadFromForm(form);

				// A false result means validation failed, with the reason in ErrorDescription;
				// SetBubbleEvent(false) then stops the add.
				if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
				{
					StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription });
					this.SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				this.SetBubbleEvent(false);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// The form is looked up by FormUID and kept with the document in tempForm and
				// tempUdo for OnFormDataUpdateAfter; if this throws, both keep whatever they held
				// before.
				tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
				tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);

				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
					this.SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				this.SetBubbleEvent(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Adds a one-character short-number user data source named Load; any exception here is
			// swallowed so the reload below still runs.
			try { businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch { }
			try
			{

				(tempUdo as UIUDOBean).LoadToForm(tempForm);
				tempForm.Freeze(false);
			}
			catch (Exception ex)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			// Sets Load to "1" once the reload has been attempted, whether or not it succeeded;
			// failures here are ignored.
			try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1";  } catch { }
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;

			IIngredientClassification udo;

			form.Freeze(true);

			try
			{
				udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
				(udo as UIUDOBean).LoadFromForm(form);

				// Only the CanDelete check runs here and nothing is written to the form; a false
				// result blocks the delete.
				if (!udo.CanDelete())
				{
					StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
					this.SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				this.SetBubbleEvent(false);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;

			form.Freeze(true);

			try
			{
				IIngredientClassification udo;

				udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;
				(udo as UIUDOBean).LoadFromForm(form);

				(udo as UIUDOBean).LoadToForm(form);
				// View mode is left alone; otherwise the form is set back to OK mode after
				// LoadToForm has written its values.
				if (form.Mode != BoFormMode.fm_VIEW_MODE)
					form.Mode = BoFormMode.fm_OK_MODE;
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
			}
		}

        /// <summary>
        /// Lets only events from forms of type DORBEFEN_IgdClass reach the handlers, matching the
        /// string in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == @"DORBEFEN_IgdClass";
        }
    }
}
