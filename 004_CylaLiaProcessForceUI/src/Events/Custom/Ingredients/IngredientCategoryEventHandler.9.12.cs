/*
 * Handles item events on forms enabled under the DORBEFEN_IdgCategory key. Double-clicks, matrix
 * link presses and matrix collapse presses all go to one redirect helper. Matrix loads go to a row
 * filter, and validation rebuilds the form from an ingredient category document.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.WindowManagement;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Searching.Ingredients;
using CylaLia.ProcessForce.Model;
using CylaLia.ProcessForce.UI.Forms.Documents.BaseForms;
using SAPbouiCOM;
using System.Linq;
using static CylaLia.ProcessForce.UI.Forms.Documents.IngredientsCategory.ConfigurationToSearchCriteriaConverter;
using Table = CylaLia.Core.UI.WindowManagement.Table;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	[EnableEvent("DORBEFEN_IdgCategory")]
	class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
			RedirectToItemAgentSetup(itemEvent, FormUID);
		}

		public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			RedirectToItemAgentSetup(itemEvent, FormUID);
		}

		public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			RedirectToItemAgentSetup(itemEvent, FormUID);
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;

			// The refresh runs only when the value changed in one of the listed validating
			// controls.
			if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
			{
				var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
				try
				{
					// Freezing stops repainting while the document reads the form and writes its
					// values back. The finally block unfreezes the form even if loading fails.
					form.Freeze(true);
					(document as UIUDOBean).LoadFromForm(form);
					(document as UIUDOBean).LoadToForm(form);
				}
				catch (System.Exception ex)
				{
					// A failed refresh is reported on the status bar and registered rather than
					// rethrown.
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					form.Freeze(false);
				}
			}
		}

		public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			FilterIngredientLookUpMatrixRowsByItem(itemEvent, FormUID);
		}
	}
}
