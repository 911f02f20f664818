/*
 * Registers the item text form with the core UI layer. The LoadForm attribute gives the form
 * identifier, its XML layout path, a one-entry string array and the item text licence it needs,
 * with a user-defined-object licence as the minimum for the base form.
 */
using CT = RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_IText", "UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new string[] { "DORBEFEN_39" }, licenceType: CT.ITextLicense, minimalBaseFormLicenceType: CT.UserDefinedObject)]
    class ItemTextForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemTextForm(SAPbouiCOM.Application application) : base(application)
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
        // Empty, so this class adds no setup to the form beyond what its layout and base class
        // provide.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
