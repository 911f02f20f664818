/*
 * Registers the item text group form in the same way as the item text form. LoadForm gives its
 * identifier, XML layout path and a one-entry string array, gated by the item text licence with a
 * user-defined-object minimum.
 */
using CT = RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_ItemTxtGrp", "UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new string[] { "DORBEFEN_40" }, licenceType: CT.ITextLicense, minimalBaseFormLicenceType: CT.UserDefinedObject)]
    class ItemTextGroupForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemTextGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        internal class Controls
        {
        }

        internal class ChooseFromLists
        {
    }

        new internal class DataSources
        {
            internal class DbDataSources
            {
            }

            internal class DataTables
            {
            }

            internal class UserDataSources
            {
            }
        }
        // Empty, so this class changes nothing on the form beyond what its layout and base class
        // provide.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
