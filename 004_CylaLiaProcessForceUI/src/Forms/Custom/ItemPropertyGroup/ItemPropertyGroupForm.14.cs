/*
 * Registers a form type with its XML layout and licence types through LoadForm, and derives from
 * AbstractFormInitializer. The constructor only forwards the application, and InitializeForm does
 * nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    /// <summary>
    /// The string array holds one entry, followed by the ProcessForce and Standard licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Standard)]
    internal class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(SAPbouiCOM.Application application) : base(application) { }

        #region IForm Members

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        #endregion IForm Members

        #region Constants

        // Controls nests Subgroups, which in turn nests Columns. None of these types declares any
        // members.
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

        #endregion Constants
    }
}
