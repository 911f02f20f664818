/*
 * Registers, through the LoadForm attribute, an initializer for the form type that the attribute
 * ties to its XML layout and object type. AbstractFormInitializer receives the SAP Business One UI
 * application from the constructor. InitializeForm makes no changes to the form. The nested
 * Controls, DataSources, ChooseFromLists and ContextMenuItems classes declare nothing but
 * constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    /// <summary>
    /// The LoadForm attribute binds form type "DORBEFEN_IdgDV" to its XML layout and object type
    /// "DORBEFEN_IDTIDV", and lists ProcessForce and Standard as the required licence types.
    /// </summary>
    [LoadForm("DORBEFEN_IdgDV", "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml", new string[] { "DORBEFEN_IDTIDV" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Standard)]
    class IngredientDailyValueForm : AbstractFormInitializer
    {
        // Passes the UI application straight to AbstractFormInitializer; this class keeps no state
        // of its own.
        public IngredientDailyValueForm(SAPbouiCOM.Application application) : base(application) { }
    
        public override void InitializeForm(SAPbouiCOM.Form form)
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
            /// <summary>
            /// DataTables, DbDataSources and UserDataSources are nested under DataSources, one per
            /// kind of form data source, and none of them declares members.
            /// </summary>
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
