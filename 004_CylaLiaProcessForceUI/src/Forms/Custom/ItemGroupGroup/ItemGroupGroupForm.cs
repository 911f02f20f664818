/*
 * Declares the item group group form with its LoadForm registration, an InitializeForm that leaves
 * the form unchanged, and empty nested classes for controls, data sources and choose-from lists.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    [LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new[] { "DORBEFEN_38" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Any)]
    internal class ItemGroupGroupForm : AbstractFormInitializer
    {
        public ItemGroupGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }



        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        internal class Controls
        {
        }
        // DataSources nests one empty class per data source kind: data tables, database-bound and
        // user-defined.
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
