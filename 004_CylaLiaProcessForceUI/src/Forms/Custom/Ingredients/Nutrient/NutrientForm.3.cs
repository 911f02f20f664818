/*
 * Sets up the nutrient form when it loads by filling its category combo box from the
 * @DORBEFEN_OIGC table. Any failure is shown on the status bar and registered with
 * ExceptionHandler, and the form is then unfrozen and made visible whether loading succeeded or
 * not.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.Nutrient
{
    [LoadForm("DORBEFEN_Nutrient", "UI/Forms/Custom/Ingredients/Nutrient/DORBEFEN_NutrientForm.xml",
    new[] { "DORBEFEN_IDTNUT" }, RequiredLicenceType.BaseLicence, RequiredLicenceType.CylaLiaAdditionalModule)]
    class NutrientForm : AbstractFormInitializer
    {
        public NutrientForm(SAPbouiCOM.Application application) : base(application)
        { }

        public override void InitializeForm(SAPbouiCOM.Form form)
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

        // Rebuilds the category drop-down from @DORBEFEN_OIGC, so calling it again yields no
        // duplicate entries.
        internal static void LooadCategories(SAPbouiCOM.Form frm)
        {
            // The item tbcCatCode must exist and be a ComboBox; otherwise the lookup or the cast
            // throws, and InitializeForm catches it.
            SAPbouiCOM.ValidValues catVal = ((SAPbouiCOM.ComboBox)frm.Items.Item("tbcCatCode").Specific).ValidValues;
            // Removing index 0 until Count reaches zero empties the list whatever its length; for
            // example, three old entries take three removals.
            while (catVal.Count > 0)
            {
                catVal.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            // The list starts with an entry whose value and description are both empty, and it
            // stays present even when the table returns no rows.
            catVal.Add("", "");

            CylaLia.Core.DI.Database.QueryManager qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OIGC";
            // The field order fixes the mapping below: field 0 (U_Code) becomes each entry's value
            // and field 1 (U_Name) its description.
            qm.SetSimpleResultFields(new[] { "U_Code", "U_Name" });

            // The using block disposes the recordset even if adding an entry throws partway
            // through the loop.
            using (CylaLia.Core.DI.Database.CTRecordset rc = qm.ExecuteSimpleParameters(""))
            {
                // The loop reads one row per pass and then advances, so it stops after RecordCount
                // rows; two category rows give three combo entries in total, counting the empty
                // one.
                for (int ii = 0; ii < rc.RecordCount; ii++)
                {
                    catVal.Add(rc.Fields.Item(0).Value, rc.Fields.Item(1).Value);
                    rc.MoveNext();
                }
            }
        }

        public class Controls
        {
            public Controls() { }
        }

        public class DataSources
        {
            public DataSources() { }
            public class DataTables
            {
                public DataTables() { }
            }

            public class DbDataSources
            {
                public DbDataSources() { }
            }

            public class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        public class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        public class ContextMenuItems
        {
            public ContextMenuItems() { }
        }
    }
}
