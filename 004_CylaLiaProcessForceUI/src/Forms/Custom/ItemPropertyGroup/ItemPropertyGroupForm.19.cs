/*
 * Registers the item property group form with the UI framework through LoadForm, naming its form
 * identifier, XML layout path, one further identifier and the two required licence types. Its
 * nested classes group names by area, with Subgroups and its Columns under Controls, though none
 * of them declare members.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new[] { "DORBEFEN_30" }, RequiredLicenceType.BillOfMaterials, RequiredLicenceType.ProcessForce)]
    class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            // Only the base initialization runs; PostSharp's Log aspect on the method records the
            // call.
            base.InitializeForm(form);          
        }

        internal class Controls
        {
            internal class Subgroups
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }
    }
}
