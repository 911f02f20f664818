/*
 * Declares the item text group form for loading from its XML layout. InitializeForm does nothing,
 * so the form opens as the XML defines it, and the nested classes hold no members.
 */
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemTextGroup
{
    /// <summary>
    /// Ties this class to the form type and layout file, with the licence types listed.
    /// </summary>
    [LoadForm("DORBEFEN_ItemTxtGrp", @"UI/Forms/Custom/ItemTextGroup/DORBEFEN_ItemTextGroupForm.xml", new[] { "DORBEFEN_40" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Standard)]
    internal class ItemTextGroupForm : Core.UI.Forms.AbstractFormInitializer
    {
        public ItemTextGroupForm(Application application)
            : base(application)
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
