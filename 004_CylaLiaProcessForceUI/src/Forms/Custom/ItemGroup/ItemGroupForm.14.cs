/*
 * Registers a form type with its XML layout through the LoadForm attribute and derives from
 * AbstractFormInitializer. The constructor only passes the application on to the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    /// <summary>
    /// The arguments give the form type identifier, the layout path, a one-item string array, and
    /// the licence types ProcessForce and Standard.
    /// </summary>
    [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[] { "DORBEFEN_37" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Standard)]
    internal class ItemGroupForm : AbstractFormInitializer
    {
        public ItemGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // The body is empty, so the override makes no change to the form passed in.
        public override void InitializeForm(SAPbouiCOM.Form form)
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
