/*
 * Registers an initializer for the item text form through the LoadForm attribute, which pairs an
 * XML layout with form type "DORBEFEN_39" and two licence levels. The constructor only passes the
 * application to the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    [LoadForm(@"UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new[] { "DORBEFEN_39" }, RequiredLicenceType.Standard, RequiredLicenceType.Basic)]
    internal class ItemTextForm : AbstractFormInitializer
    {
        public ItemTextForm(Application application) : base(application)
        {
        }

        // Does nothing with the form, so the form keeps whatever the XML layout defines.
        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class DataTables
            {
            }
            internal class DbDataSources
            {
            }
            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
