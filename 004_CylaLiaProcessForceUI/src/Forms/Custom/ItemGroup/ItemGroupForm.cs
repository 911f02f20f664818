/*
 * Binds the item group form to its XML layout through the LoadForm attribute and adds no behaviour
 * of its own. The constructor only passes the SAP Business One UI Application to
 * AbstractFormInitializer, and InitializeForm does nothing.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.API.Native;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    /// <summary>
    /// Passes a form identifier, the relative layout path, a one-element string array and two
    /// RequiredLicenceType values, Manufacturing then Any.
    /// </summary>
    [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new[] { "DORBEFEN_37" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Any)]
    class ItemGroupForm : AbstractFormInitializer
    {
        public ItemGroupForm(Application application) : base(application)
        {
        }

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
