namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;

    using SAPbouiCOM;

    /// <summary>
    /// Form type "DORBEFEN_OIGroup" is bound to menu entry "DORBEFEN_37"; changing either string breaks
    /// the match with the layout file and the menu.
    /// </summary>
    [LoadForm("DORBEFEN_OIGroup",
"UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml",
new string[] { "DORBEFEN_37" },
RequiredLicenceType.CorePP,
    RequiredLicenceType.Standard)]
    internal class ItemGroupForm : AbstractFormInitializer
    {
        public ItemGroupForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Only the base initialisation runs, so any setup for this screen has to be added
            // after this call.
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
