/*
 * Registers the labour group form through LoadForm with its XML layout, one string id and the
 * BusinessObject licence type. It declares no InitializeForm override, so initialization is
 * whatever AbstractFormInitializer provides.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    [LoadForm("UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" }, RequiredLicenceType.BusinessObject)]
    class LabourGroupForm : AbstractFormInitializer
    {
        #region Implementation
        public LabourGroupForm(Application application) : base(application) { }
        #endregion

        // These nested classes, including EditTexts under Controls and the DataSources and
        // ChooseFromLists groupings below, declare no members.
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
    }
}
