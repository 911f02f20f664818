/*
 * Holds the setup for the labour group form. It declares a constructor and empty nested name
 * classes. It has no InitializeForm override, unlike the other initializers shown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbobsCOM;
using SAPbouiCOM;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    /// <summary>
    /// The form type string has no DORBEFEN prefix, and the first licence required is LabourGroups
    /// instead of ManagementCard.
    /// </summary>
    [LoadForm("CT_PC_OLGR", @"UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" }, RequiredLicenceType.LabourGroups, RequiredLicenceType.ProcessForce)]
    class LabourGroupForm : AbstractFormInitializer
    {
        public LabourGroupForm(SAPbouiCOM.Application application) : base(application)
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
