/*
 * Registers a form type with its XML layout through LoadForm and forwards the application to
 * AbstractFormInitializer. It declares no InitializeForm override, so the base class's version is
 * used.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    /// <summary>
    /// The licence types here are CostAccounting and Standard, not ProcessForce. The form type
    /// identifier does not share the DORBEFEN prefix used in the layout path.
    /// </summary>
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" }, RequiredLicenceType.CostAccounting, RequiredLicenceType.Standard)]
    internal class LabourGroupForm : AbstractFormInitializer
    {
        public LabourGroupForm(SAPbouiCOM.Application application) : base(application) { }

        #region Constants

        // EditTexts and the other nested constant types declare no members.
        internal class Controls
        {
            internal class EditTexts
            {
            }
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

        #endregion Constants
    }
}
