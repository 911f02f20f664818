/*
 * Registers the item group form with the UI framework: the LoadForm attribute pairs a form
 * identifier with the path of its XML layout, one further identifier and two required licence
 * types, and the class adds no setup beyond what the base initializer does.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new[] { "DORBEFEN_37" }, RequiredLicenceType.BillOfMaterials, RequiredLicenceType.ProcessForce)]
    class ItemGroupForm : AbstractFormInitializer
    {
        public ItemGroupForm(Application application) : base(application)
        {
        }

        // PostSharp's Log aspect records calls to this override, whose body only hands the form to
        // the base initializer.
        [Log]
        public override void InitializeForm(Form form)
        {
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
