using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.DataSources;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    /// <summary>
    /// This screen and the item text group screen pass Standard as the first licence value, where
    /// the others pass Extended. It is tied to menu entry DORBEFEN_39.
    /// </summary>
    [LoadForm("DORBEFEN_IText", "UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new string[] { "DORBEFEN_39" }, RequiredLicenceType.Standard, RequiredLicenceType.Base)]
    internal class ItemTextForm : AbstractFormInitializer
    {
        public ItemTextForm(Application application) : base(application)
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
