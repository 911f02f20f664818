/*
 * Registers the labour group form with the UI framework through LoadForm; unlike the other custom
 * forms here it requires the labour planning licence instead of the bills of materials one,
 * alongside the process force licence. It does not override InitializeForm, so the base class's
 * initialization runs unchanged.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Table;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using FormFilter = CylaLia.Core.UI.FormFilter;
using Settings = CylaLia.Core.UI.Settings;
using Query = CylaLia.Core.DI.Database.Query;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new[] { "DORBEFEN_74" }, RequiredLicenceType.LabourPlanning, RequiredLicenceType.ProcessForce)]
    class LabourGroupForm : AbstractFormInitializer
    {
        // The constructor only passes the application object on to the base class.
        public LabourGroupForm(Application application) : base(application)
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

        internal class ChooseFromLists
        {
        }

    }
}
