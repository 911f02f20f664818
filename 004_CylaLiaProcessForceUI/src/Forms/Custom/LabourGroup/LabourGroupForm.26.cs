/*
 * Binds the labour group layout for form type DORBEFEN_74 to its licence pair and adds no logic.
 * There is no InitializeForm override, so the base class behaviour applies unchanged. The
 * Controls, DataSources and ChooseFromLists classes are empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    /// <summary>
    /// Unlike the item screens, form type DORBEFEN_74 requires resource planning and basic package
    /// licences.
    /// </summary>
    [LoadForm("UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" }, RequiredLicenceType.ResourcePlanning, RequiredLicenceType.BasicPackage)]

    internal class LabourGroupForm : AbstractFormInitializer
    {
        public LabourGroupForm(Application application) : base(application)
        {
        }

        internal class Controls
        {
            internal class EditTexts
            {
            }
        }


        // Mirrors the phrases form's grouping into DataTables, DbDataSources and UserDataSources,
        // all without members.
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
