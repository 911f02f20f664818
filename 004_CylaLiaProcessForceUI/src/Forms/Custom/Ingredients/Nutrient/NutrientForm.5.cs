/*
 * Fills the nutrient form's "tbcCatCode" combo with codes and names from @DORBEFEN_OIGC when the
 * form initializes, then shows it. A load failure is shown in the status bar and registered, and
 * the form is still unfrozen and shown with whatever values the combo received.
 */
#region Using directives

using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

#endregion Using directives


namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.Nutrient
{
    /// <summary>
    /// Form type DORBEFEN_IDTNUT is built from this XML; the category combo must exist in that layout
    /// as "tbcCatCode".
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/Ingredients/Nutrient/DORBEFEN_NutrientForm.xml", new [] {"DORBEFEN_IDTNUT"})]
    internal class NutrientForm : AbstractFormInitializer
    {
        public NutrientForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
				LooadCategories(form);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }

		// Empties the combo first, so calling this again on the same form reloads the list rather
		// than appending to it.
		internal static void LooadCategories(Form frm)
		{
			ValidValues vvCat = (frm.Items.Item("tbcCatCode").Specific as ComboBox).ValidValues;

			// Removing index 0 Count times deletes every entry, and i only counts; with three
			// entries, three removals of the first entry leave none.
			for (int i = vvCat.Count - 1; i >= 0; i--)
			{
				vvCat.Remove((object)0, BoSearchKey.psk_Index);
			}

			// The blank first entry lets the combo show no category.
			vvCat.Add("", "");

			var qmCat = new QueryManager();
			qmCat.SimpleTableName = "@DORBEFEN_OIGC";
			qmCat.SetSimpleResultFields(new[] { "U_Code", "U_Name" });

			using (var recordset = qmCat.ExecuteSimpleParameters(string.Empty))
			{
				// Loops RecordCount times, taking field 0 (U_Code) as the value and field 1
				// (U_Name) as the description, in the order given to SetSimpleResultFields. An
				// empty table leaves only the blank entry.
				for (int p=0; p < recordset.RecordCount; p++)
				{
					vvCat.Add(recordset.Fields.Item(0).Value, recordset.Fields.Item(1).Value);
					recordset.MoveNext();
				}
			}

		}

        public class Controls
        {
        }

        public class ChooseFromLists
        {
        }

        public class ContextMenuItems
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
    }
}
