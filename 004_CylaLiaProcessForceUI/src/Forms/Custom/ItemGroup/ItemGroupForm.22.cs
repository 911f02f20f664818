/*
 * Ties the item group screen's form type to its XML layout through the attribute and hands the
 * application to the base initializer. No other setup runs here, and the nested classes carry no
 * ids.
 */
using System.Linq;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.WPF;
using CylaLia.Core.UI.WPF.ChildForm;

namespace  CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{ 
    /// <summary>
    /// Registers the item group screen with the "DORBEFEN_37" entry under the All and CrossOver
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[] { "DORBEFEN_37" }, RequiredLicenceType.All, RequiredLicenceType.CrossOver)]
    class ItemGroupForm : AbstractFormInitializer
    {
        // Adds nothing to the base constructor beyond forwarding the application.
        public ItemGroupForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        // These are empty holders for control, data source and choose-from-list ids, so this
        // screen exposes no names through them.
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
