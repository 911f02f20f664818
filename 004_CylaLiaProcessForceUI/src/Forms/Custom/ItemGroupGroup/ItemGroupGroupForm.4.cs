/*
 * Registers a screen through the LoadForm attribute on a class derived from
 * AbstractFormInitializer. The constructor passes the Application to the base class, and
 * InitializeForm only calls the base, so the class adds no setup steps of its own.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;

    using SAPbouiCOM;

    /// <summary>
    /// Form type "DORBEFEN_ItemGrpGrp" opens from menu entry "DORBEFEN_38", and its layout comes from the
    /// item group group XML file.
    /// </summary>
    [LoadForm("DORBEFEN_ItemGrpGrp",
"UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml",
new string[] { "DORBEFEN_38" },
RequiredLicenceType.CorePP,
RequiredLicenceType.Standard)]
    internal class ItemGroupGroupForm : AbstractFormInitializer
    {
        public ItemGroupGroupForm(Application application)
            : base(application)
        {
        }

        // Any steps specific to this form belong after the base call, so they run after whatever
        // setup the base performs.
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
