/*
 * Registers a form type with its XML layout and licence types through LoadForm, and derives from
 * AbstractFormInitializer. The constructor only forwards the application, and the nested Controls,
 * DataSources and ChooseFromLists types declare no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    /// <summary>
    /// The licence arguments are ProcessForce, then Standard, and the string array holds a single
    /// entry.
    /// </summary>
    [LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Standard)]
    internal class ItemGroupGroupForm : AbstractFormInitializer
    {
        public ItemGroupGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        #region Public Methods

        // The body is empty, so no controls, data sources or choose-from-lists are set on the
        // passed form.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        #endregion Public Methods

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
