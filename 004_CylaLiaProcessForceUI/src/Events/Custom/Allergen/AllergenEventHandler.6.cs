/*
 * Handles item events for the allergen form. While the form's "Load" user data source holds a
 * positive count, each matrix load is cancelled and the count is lowered by one. When a watched
 * item changes, the form is copied into a new allergen document and written back. On form load, a
 * resizer is built from the form XML's default size.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Studio.UDO;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.Shared.Documents.CEI;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
	[EnableEvent("DORBEFEN_Allergen")]
	class AllergenEventHandler : ApplicationItemEvent
	{
		public AllergenEventHandler() : base()
		{
			isInitResizing = true;
			// The list starts empty, so OnValidateAfter refreshes nothing until item IDs are added
			// to it.
			validatingControls = new List<string>();
		}
		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			var form = itemEvent.CurrentForm;
			try
			{
				// For example, "2" cancels the next two matrix loads and then stops. A missing or
				// non-numeric value throws, the error is swallowed, and the load goes ahead.
				int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
				if (load > 0)
				{
					SetBubbleEvent(false);
					form.DataSources.UserDataSources.Item("Load").Value = (--load).ToString();
				}
			}
			catch (Exception) { }
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			var form = itemEvent.CurrentForm;
			if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
			{
				// The round trip from form to model and back to form refreshes the form's fields
				// from a new document. The freeze in finally is always undone, even if the refresh
				// fails.
				var model = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AllergenType) as IAllergen;
				try
				{
					form.Freeze(true);
					(model as UIUDOBean).LoadFromForm(form);
					(model as UIUDOBean).LoadToForm(form);
				}
				catch (Exception ex)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					form.Freeze(false);
				}
			}
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				int height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
				int width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
				// If the XML gives 0 for either dimension, or reading it throws, the resizer falls
				// back to 230 by 560.
				if (height == 0 || width == 0)
				{
					resizer = (new RectangleResizer(230, 560));
				}
				else
				{
					resizer = (new RectangleResizer(height, width));
				}
			}
			catch (Exception)
			{
				resizer = (new RectangleResizer(230, 560));
			}
			isInitResizing = true;
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Only events from the "DORBEFEN_Allergen" form type are accepted.
			var ok = itemEvent.FormTypeEx == "DORBEFEN_Allergen";
			return ok;
		}
	}
}
