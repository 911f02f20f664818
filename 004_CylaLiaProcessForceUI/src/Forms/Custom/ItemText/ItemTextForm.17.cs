/*
 * Declares a form initializer for the layout DORBEFEN_ItemTextForm.xml, registered through its
 * LoadForm attribute under menu ID DORBEFEN_39, whose initialization step does nothing.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Tools;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    /// <summary>
    /// Passes ProcessForceWithCosting as the first licence type, not the plain ProcessForce value
    /// that the label form uses.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new string[] { "DORBEFEN_39" }, RequiredLicenceType.ProcessForceWithCosting, RequiredLicenceType.None)]
    class ItemTextForm : AbstractFormInitializer
    {
        public ItemTextForm(Application application) : base(application)
        {
        }

        // Empty body with no base call, so this class applies no code-side setup to the form.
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
