/*
 * Declares a form initializer that LoadForm ties to the ID "CT_PC_OLGR", an XML layout file, a
 * one-entry string array and the LabourGroup and WorkInProcess licence types. With no access
 * modifier, the top-level class defaults to internal. With no InitializeForm override, it keeps
 * the AbstractFormInitializer behaviour.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using RequiredLicenceType = CylaLia.ProcessForce.API.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" }, RequiredLicenceType.LabourGroup, RequiredLicenceType.WorkInProcess)]
    class LabourGroupForm : AbstractFormInitializer
    {

        public LabourGroupForm(SAPbouiCOM.Application application)
            : base(application)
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
            internal class UserDataSources
            {

            }

            internal class DataTables
            {
            }

            internal class DbDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
