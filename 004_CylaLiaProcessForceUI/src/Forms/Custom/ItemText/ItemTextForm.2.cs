/*
 * Declares the item text screen for loading through its attribute. InitializeForm is empty, so the
 * form opens exactly as its XML defines it, with no setup done in code. The nested Controls,
 * DataSources (with DataTables, DbDataSources and UserDataSources) and ChooseFromLists classes
 * hold no members, only default constructors.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    /// <summary>
    /// Loaded as form type DORBEFEN_IText from the given XML; needs licence value 4 together with 1.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_IText", "UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new string[] {
        "DORBEFEN_39"}, ((global::RequiredLicenceType)(4)), ((global::RequiredLicenceType)(1)))]
    internal class ItemTextForm : global::CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        
        public ItemTextForm(global::SAPbouiCOM.Application application) : 
                base(application)
        {
        }
        
        // The override has no body, so no item is changed and no status bar message is shown while
        // this form is being set up.
        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
        }
        
        internal class Controls
        {
            
            public Controls()
            {
            }
        }
        
        // This class only groups the three nested data-source holders, and none of them exposes
        // any member.
        internal class DataSources
        {
            
            public DataSources()
            {
            }
            
            internal class DataTables
            {
                
                public DataTables()
                {
                }
            }
            
            internal class DbDataSources
            {
                
                public DbDataSources()
                {
                }
            }
            
            internal class UserDataSources
            {
                
                public UserDataSources()
                {
                }
            }
        }
        
        internal class ChooseFromLists
        {
            
            public ChooseFromLists()
            {
            }
        }
    }
}
