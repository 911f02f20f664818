/*
 * Fills the nutrient form's category combo box when the form loads. InitializeForm calls
 * LooadCategories, which rebuilds the "tbcCatCode" list from the "@DORBEFEN_OIGC" table. It then
 * unfreezes and shows the form whether or not loading succeeded. LooadCategories is internal and
 * static, so other code can call it later to refresh the list on an open form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Actions.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using static CylaLia.ProcessForce.UI.Actions.Forms.ActionBase;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.Nutrient
{
    [LoadForm("DORBEFEN_Nutrient", @"UI/Forms/Custom/Ingredients/Nutrient/DORBEFEN_NutrientForm.xml", new[] { "DORBEFEN_IDTNUT" }, RequiredLicenceType.CustomFormsTrial, RequiredLicenceType.CustomForms)]
    internal class NutrientForm : AbstractFormInitializer
    {
        public NutrientForm(Application application) : base(application)
        {
        }

        [Log(AttributeExclude = true)]
        public class Controls
        {
        }

        [Log(AttributeExclude = true)]
        public class ContextMenuItems
        {
        }

        [Log(AttributeExclude = true)]
        public class DataSources
        {
            [Log(AttributeExclude = true)]
            public class DataTables
            {
            }

            [Log(AttributeExclude = true)]
            public class DbDataSources
            {
            }

            [Log(AttributeExclude = true)]
            public class UserDataSources
            {
            }
        }

        [Log(AttributeExclude = true)]
        public class ChooseFromLists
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
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The finally block still runs after this return, so a failed load still leaves
                // the form visible, keeping whatever entries were added before the error.
                return;
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }

        internal static void LooadCategories(Form frm)
        {
            ValidValues validValues = (frm.Items.Item("tbcCatCode").Specific as ComboBox).ValidValues;

            // Removes index 0 until the list is empty, so calling the method again on an open form
            // does not duplicate entries.
            while (validValues.Count > 0)
            {
                validValues.Remove(0, BoSearchKey.psk_Index);
            }

            // Adding a blank entry first gives the user a no-category choice; if the table is
            // empty, it is the only entry.
            validValues.Add("", "");
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OIGC";

            var fields = new string[] { "U_Code", "U_Name" };
            queryManager.SetSimpleResultFields(fields);
            using (var records = queryManager.ExecuteSimpleParameters(""))
            {
                // Each row supplies U_Code as the value and U_Name as the description, matching
                // the order of the result fields. MoveNext after each Add moves to the next row,
                // so three rows give three entries after the blank one.
                for (int i = 0; i < records.RecordCount; i++)
                {
                    validValues.Add(records.Fields.Item(0).Value, records.Fields.Item(1).Value);
                    records.MoveNext();
                }
            }
        }
    }
}
