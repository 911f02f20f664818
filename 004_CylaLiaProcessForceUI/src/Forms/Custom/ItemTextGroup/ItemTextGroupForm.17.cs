/*
 * Declares a form initializer for DORBEFEN_ItemTextGroupForm.xml under menu ID DORBEFEN_40, built
 * the same way as the item text form, with an empty initialization step.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    /// <summary>
    /// Requires ProcessForceWithCosting, matching the item text screen under menu DORBEFEN_39.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new string[] { "DORBEFEN_40" }, RequiredLicenceType.ProcessForceWithCosting, RequiredLicenceType.None)]
    class ItemTextGroupForm : AbstractFormInitializer
    {
        // Only hands the application object to the AbstractFormInitializer base.
        public ItemTextGroupForm(Application application) : base(application)
        {
        }

        // Empty override that never calls the base, so nothing here changes the form once it is
        // passed in.
        public override void InitializeForm(Form form)
        {
        }

        // These nested classes, like those under DataSources and ChooseFromLists, declare no
        // members.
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
