/*
 * Registers the item text group form's initializer in the same shape as the item text form. The
 * attribute supplies the layout path, and neither the constructor nor InitializeForm adds
 * behaviour of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    /// <summary>
    /// Shares the Standard and Basic licence levels with the item text screen, under form type
    /// "DORBEFEN_40".
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new[] { "DORBEFEN_40" }, RequiredLicenceType.Standard, RequiredLicenceType.Basic)]
    internal class ItemTextGroupForm : AbstractFormInitializer
    {
        public ItemTextGroupForm(Application application) : base(application)
        {
        }

        // Leaves the form untouched, so all its controls and data sources come from the XML layout
        // alone.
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
