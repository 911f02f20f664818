/*
 * Binds the labour group form to its layout through LoadForm and gates it on the Labour licence
 * type rather than Manufacturing. The class only forwards the Application to
 * AbstractFormInitializer.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Native;



namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new [] { "DORBEFEN_74" }, RequiredLicenceType.Labour, RequiredLicenceType.Any)]
    class LabourGroupForm : AbstractFormInitializer
    {
        // No InitializeForm override appears here, so whatever AbstractFormInitializer defines for
        // it applies.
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
