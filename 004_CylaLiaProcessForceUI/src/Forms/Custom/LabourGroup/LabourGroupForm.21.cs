/*
 * Registers the labour group screen under a form type whose prefix differs from its layout file's,
 * and defines empty id holder classes. The class has no InitializeForm override of its own.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.WPF;
using CylaLia.Core.UI.WPF.ChildForm;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    /// <summary>
    /// Unlike the item screens, it is gated by the PSL licence type alongside CrossOver.
    /// </summary>
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml",
        new string[] { "DORBEFEN_74" },
        RequiredLicenceType.PSL,
        RequiredLicenceType.CrossOver)]
    internal class LabourGroupForm : AbstractFormInitializer
    {
        public LabourGroupForm(SAPbouiCOM.Application application) : base(application) { }

        internal class ChooseFromLists
        {
        }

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
    }
}
