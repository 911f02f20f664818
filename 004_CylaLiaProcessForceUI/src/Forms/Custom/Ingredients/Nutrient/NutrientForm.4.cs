/*
 * Fills the nutrient form's category combo from the database when the form opens. InitializeForm
 * calls LooadCategories and reports any error in the status bar and to ExceptionHandler. It always
 * unfreezes and shows the form, so a failed load still opens the form with whatever values the
 * combo holds.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.Nutrient
{
	[LoadForm("UI/Forms/Custom/Ingredients/Nutrient/DORBEFEN_NutrientForm.xml", new[] { "DORBEFEN_IDTNUT" }, RequiredLicenceType.Maximal, RequiredLicenceType.Basic)]
	class NutrientForm : AbstractFormInitializer
	{
		public NutrientForm(SAPbouiCOM.Application application) : base(application)
		{
		}

		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			try
			{
				LooadCategories(form);
			}
			catch (System.Exception ex)
			{
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError",new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
                form.Visible = true;
            }
		}

		// Replaces all valid values of tbcCatCode with a blank entry followed by every row of
		// @DORBEFEN_OIGC.
		internal static void LooadCategories(SAPbouiCOM.Form frm)
		{
			var vavCategory = (frm.Items.Item("tbcCatCode").Specific as SAPbouiCOM.ComboBox).ValidValues;

			// Each pass removes the entry at index 0, so i only counts passes; e.g. with 3 values,
			// i goes 2, 1, 0 and the list ends empty.
			for (int i = vavCategory.Count - 1; i >= 0; i--)
				vavCategory.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);

			// The blank entry is added first, so it always heads the list, ahead of the table
			// rows.
			vavCategory.Add("", "");

			QueryManager qm = new QueryManager();

			qm.SimpleTableName = "@DORBEFEN_OIGC";

			qm.SetSimpleResultFields(new string[] { "U_Code", "U_Name" });

			// The using block disposes the recordset. Rows are read in order with MoveNext after
			// each, field 0 giving the value and field 1 the description.
			using (CTRecordset rec = qm.ExecuteSimpleParameters(""))
			{
				for (int i = 0; i < rec.RecordCount; ++i)
				{
					vavCategory.Add(rec.Fields.Item(0).Value, rec.Fields.Item(1).Value);
					rec.MoveNext();
				}
			}
		}

		public class Controls
		{
		}

		public class DataSources
		{
			public class DataTables
			{
			}

			public class DbDataSources
			{
			}

			public class UserDataSources
			{
			}
		}

		public class ChooseFromLists
		{
		}

		public class ContextMenuItems
		{
		}
	}
}
