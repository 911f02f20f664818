/*
 * Declares the item text group screen for loading through its attribute, following the same
 * pattern as the item text form. Its empty InitializeForm leaves every item as the XML lays it
 * out. The nested Controls, DataSources, DataTables, DbDataSources, UserDataSources and
 * ChooseFromLists classes are placeholders whose only members are default constructors.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    /// <summary>
    /// Loaded as form type DORBEFEN_ItemTxtGrp from the given XML; licence values match the item text
    /// screen.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_ItemTxtGrp", "UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new string[] {
        "DORBEFEN_40"}, ((global::RequiredLicenceType)(4)), ((global::RequiredLicenceType)(1)))]
    internal class ItemTextGroupForm : global::CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        
        public ItemTextGroupForm(global::SAPbouiCOM.Application application) : 
                base(application)
        {
        }
        
        // No code-side setup runs here, so any combo values, resizing or data binding must come
        // from the form XML.
        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
        }
        
        internal class Controls
        {
            
            public Controls()
            {
            }
        }
        
        // This class groups the data-table, database and user data-source holders for this form,
        // and each of them is empty.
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
