/*
 * Fills the category choices on the nutrient form when it opens. InitializeForm calls
 * LooadCategories and then unfreezes and shows the form, whether or not loading failed.
 * LooadCategories empties the tbcCatCode combo box and adds a blank entry. It then appends one
 * entry per row read from @DORBEFEN_OIGC through a QueryManager. Because LooadCategories is
 * internal and static, other code can run it against any form that has that combo box. The nested
 * classes have only empty constructors.
 */
using System;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.Nutrient;
using Newtonsoft.Json;
namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.Nutrient
{
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Exceptions;
    using SAPbouiCOM;

    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Registers this initializer for form type DORBEFEN_Nutrient, built from the listed XML file, and
    /// only when either of the two licence types is held.
    /// </summary>
    [LoadForm("DORBEFEN_Nutrient", "UI/Forms/Custom/Ingredients/Nutrient/DORBEFEN_NutrientForm.xml", new string[] { "DORBEFEN_IDTNUT" }, RequiredLicenceType.Formulation, RequiredLicenceType.Standard)]
    class NutrientForm : AbstractFormInitializer
    {
        public NutrientForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                // A failure here, such as a missing tbcCatCode item or a failed query, is caught
                // below so the form still opens.
                LooadCategories(form);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success or failure, so the form ends unfrozen and visible.
                form.Freeze(false);
                form.Visible = true;
            }
        }
        // Rebuilds the tbcCatCode combo from the @DORBEFEN_OIGC table, pairing U_Code as the value
        // with U_Name as the description. It can be called again to refresh the list without
        // duplicating entries.
        internal static void LooadCategories(global::SAPbouiCOM.Form frm)
        {
            ValidValues vvs = (frm.Items.Item("tbcCatCode").Specific as ComboBox).ValidValues;
            // Loops Count times but always removes index 0, because each removal shifts the
            // remaining entries down; for example, three entries take three passes and leave the
            // list empty.
            for (int i = vvs.Count - 1; i >= 0; i--)
            {
                vvs.Remove(0, BoSearchKey.psk_Index);
            }
            // Adding the blank entry before the query rows keeps an empty choice at the top of the
            // list.
            vvs.Add("", "");
            var queryManager = new CylaLia.Core.DI.Database.QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OIGC";
            queryManager.SetSimpleResultFields(new string[]
                    {   "U_Code",
                        "U_Name"
                    });
            var rs = queryManager.ExecuteSimpleParameters("");
            // The using block disposes the record set once the loop ends, including when adding a
            // value throws.
            using (rs)
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    // Field indexes 0 and 1 follow the order given to SetSimpleResultFields,
                    // U_Code then U_Name. MoveNext moves to the next row for each pass.
                    vvs.Add(rs.Fields.Item(0).Value, rs.Fields.Item(1).Value);
                    rs.MoveNext();
                }
            }
        }
        public class Controls
        {
            public Controls()
            {
            }
        }

        public class DataSources
        {
            public DataSources()
            {
            }

            public class DataTables
            {
                public DataTables()
                {
                }
            }

            public class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            public class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        public class ContextMenuItems
        {
            public ContextMenuItems()
            {
            }
        }
    }
}
