/*
 * Declares the allergen form initializer, whose attribute ties it to its XML layout.
 * InitializeForm does nothing, so the form appears just as the layout defines it. The nested
 * classes carry nothing but empty constructors.
 */
using CylaLia.Core.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Handlers.Documents.Allergen;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Allergen
{
    /// <summary>
    /// Registers form type DORBEFEN_Allergen from its XML layout and requires both the technology and
    /// basic licences.
    /// </summary>
    [LoadForm("DORBEFEN_Allergen", "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml", new string[] { "DORBEFEN_IDTALG" }, RequiredLicenceType.TechnologyModule, RequiredLicenceType.BasicModule)]
    class AllergenForm : AbstractFormInitializer
    {
        // Left empty: no menus, data sources or matrix settings are changed after the form loads.
        public override void InitializeForm(Form form)
        {

        }


        // Only forwards the application to the base initializer.
        public AllergenForm(Application application) : base(application)
        {
        
        }

        public class Controls
        {
            public Controls() { }

           
        }

        // These grouping classes, along with ChooseFromLists and ContextMenuItems, declare nothing
        // beyond parameterless constructors.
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
