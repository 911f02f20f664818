using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.DataSources;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    /// <summary>
    /// Item text group screen, tied to menu entry DORBEFEN_40. Like the item text screen, it passes
    /// Standard as the first licence value.
    /// </summary>
    [LoadForm("DORBEFEN_ItemTxtGrp", "UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new string[] { "DORBEFEN_40" }, RequiredLicenceType.Standard, RequiredLicenceType.Base)]
    internal class ItemTextGroupForm : AbstractFormInitializer
    {
        public ItemTextGroupForm(Application application) : base(application)
        {
        }

        // Left empty because the layout file defines the whole screen.
        public override void InitializeForm(Form form)
        {
        }

        // The nested classes are empty groupings for this screen's controls, data sources and
        // choose-from lists.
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
