/*
 * Registers the loader for form type DORBEFEN_IdgCategory, built from its XML layout and bound to
 * DORBEFEN_IDTIGC, under the core and industry licence types. InitializeForm is empty, so the form
 * gets no setup beyond its layout. The nested classes hold no members yet and only give the form's
 * controls, data sources, choose-from-lists and context menu items a place to be named.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    /// <summary>
    /// Opens form type DORBEFEN_IdgCategory; it needs the core module and the industry module.
    /// </summary>
    [LoadForm("DORBEFEN_IdgCategory", "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml", new[] { "DORBEFEN_IDTIGC" }, RequiredLicenceType.CoreModule,
        RequiredLicenceType.IndustryModule)]
    internal class IngredientCategoryForm : AbstractFormInitializer
    {
        // Passes the UI application on to the base initializer and keeps no state of its own.
        public IngredientCategoryForm(Application application) : base(application)
        {
        }

        // Left empty, so nothing is frozen, filled or bound after the layout loads.
        public override void InitializeForm(Form form)
        {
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
                { }
            }
            public class DbDataSources
            {
                public DbDataSources()
                { }
            }
            public class UserDataSources
            {
                public UserDataSources()
                { }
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
