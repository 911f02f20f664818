/*
 * Registers the item group group form with the UI framework in the same way as the item group
 * form: the LoadForm attribute supplies its form identifier, XML layout path, one further
 * identifier and the same two required licence types.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Table;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using FormFilter = CylaLia.Core.UI.FormFilter;
using Settings = CylaLia.Core.UI.Settings;
using Query = CylaLia.Core.DI.Database.Query;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    [LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new[] { "DORBEFEN_38" }, RequiredLicenceType.BillOfMaterials, RequiredLicenceType.ProcessForce)]
    class ItemGroupGroupForm : AbstractFormInitializer
    {
        public ItemGroupGroupForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            // Only the base initialization runs here, so the form's setup comes from the base
            // class and the layout named in the attribute.
            base.InitializeForm(form);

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
