/*
 * Handles item events for the form named in the EnableEvent attribute, which deals with ingredient
 * categories. Most overrides just pass through to the base handler. After validation, the handler
 * builds a fresh ingredient-category document, loads it from the form and writes it back, keeping
 * the form frozen during that round trip. Failures go to the status bar and the exception handler.
 */
using System;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Data.DataService;
using CylaLia.ProcessForce.Application;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Events.EventArgs.Matrix;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	[EnableEvent("DORBEFEN_IdgCategory")]
	class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{
		public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnDoubleClickAfter(FormUID, ref itemEvent);
		}


		public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);			
		}

		public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnMatrixCollapsePressedAfter(FormUID, ref itemEvent);
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;

			// Only a changed value in an item listed in validatingControls triggers the refresh,
			// and this override never calls the base handler.
			if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
			{
				IIngredientCategory docIngredientCategory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
				try
				{
					// Freezing stops the form from redrawing between reading the form and writing
					// it back.
					form.Freeze(true);
					(docIngredientCategory as UIUDOBean).LoadFromForm(form);		
					(docIngredientCategory as UIUDOBean).LoadToForm(form);
				}
				catch (Exception ex)
				{
					CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					// Unfreezing in finally keeps an exception from leaving the form frozen.
					form.Freeze(false);
				}
			}
		}

		public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnMatrixLoadAfter(FormUID, ref itemEvent);
		}

	}
}
