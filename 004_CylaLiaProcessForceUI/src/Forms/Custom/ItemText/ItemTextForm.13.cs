/*
 * Registers the form with uid DORBEFEN_IText, its XML layout, the string id DORBEFEN_39 and the
 * PF_ItemProperties and PF_Base licence types through the LoadForm attribute. InitializeForm has
 * an empty body, and the nested classes contain only constructors.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    [LoadForm(uid: "DORBEFEN_IText", xmlFile: "UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new string[] { "DORBEFEN_39" }, RequiredLicenceType.PF_ItemProperties, RequiredLicenceType.PF_Base)]

    internal class ItemTextForm : AbstractFormInitializer
    {
        public ItemTextForm(Application application) : base(application) { }


        // The body is empty, so opening this form runs no setup of its own.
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
