/*
 * Registers the form with uid DORBEFEN_ItemTxtGrp against its XML layout, the string id
 * DORBEFEN_40 and the same two licence types used by the item property forms. InitializeForm adds
 * nothing when the form opens, and the nested Controls, DataSources and ChooseFromLists classes
 * contain only constructors.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    [LoadForm(uid: "DORBEFEN_ItemTxtGrp", xmlFile: "UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new string[] { "DORBEFEN_40" }, RequiredLicenceType.PF_ItemProperties, RequiredLicenceType.PF_Base)] 
    internal class ItemTextGroupForm : AbstractFormInitializer
    {
        public ItemTextGroupForm(Application application) : base(application) { }



        // The body has no statements, so no controls or data sources are changed here.
        public override void InitializeForm(Form form)
        {


           
        }

        internal class Controls
        {
            public Controls() { }
        }

        internal class DataSources
        {
            public DataSources() { }
            internal class DataTables
            {
                public DataTables() { }
            }
            internal class DbDataSources
            {
                public DbDataSources() { }
            }
            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
    }
}
