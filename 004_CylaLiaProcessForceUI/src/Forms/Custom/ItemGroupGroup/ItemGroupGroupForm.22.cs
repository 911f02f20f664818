/*
 * Pairs the form type for groups of item groups with its XML layout through the attribute and
 * forwards the application to the base initializer. InitializeForm runs no code, and the nested id
 * classes are empty.
 */
using System.Linq;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.WPF;
using CylaLia.Core.UI.WPF.ChildForm;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{ 
    /// <summary>
    /// Registers the screen for groups of item groups with the "DORBEFEN_38" entry under the All and
    /// CrossOver licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ItemGrpGrp","UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, RequiredLicenceType.All, RequiredLicenceType.CrossOver)]
    class ItemGroupGroupForm : AbstractFormInitializer
    {
        public ItemGroupGroupForm(SAPbouiCOM.Application application) : base(application) { }

        // The override has no body, so opening this screen runs no extra steps from this class.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        internal class Controls
        {
        }

        // Holds no data table, database or user data source names.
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
