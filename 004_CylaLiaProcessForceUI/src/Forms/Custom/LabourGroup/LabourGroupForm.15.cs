namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.Core;

    using SAPbouiCOM;

    /// <summary>
    /// Gated on CapacityPlanning plus Base rather than ProcessForce, so it stays unavailable with
    /// only a ProcessForce licence. It opens from menu entry DORBEFEN_74.
    /// </summary>
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new[] { "DORBEFEN_74" }, RequiredLicenceType.CapacityPlanning, RequiredLicenceType.Base)]
    internal class LabourGroupForm : AbstractFormInitializer
    {
        // No InitializeForm override exists, so the base class setup is used as it is.
        public LabourGroupForm(Application application)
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
