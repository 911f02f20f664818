/*
 * Binds the item property group form to its layout through LoadForm and requires the Manufacturing
 * and Any licence types. The constructor forwards the Application to the base class, and
 * InitializeForm runs nothing.
 */
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.API.Native;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new[] { "DORBEFEN_30" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Any)]
    class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {
            /// <summary>
            /// The Controls, Subgroups and Columns nesting groups identifiers by control and
            /// column, though none of these classes declares any members.
            /// </summary>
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
