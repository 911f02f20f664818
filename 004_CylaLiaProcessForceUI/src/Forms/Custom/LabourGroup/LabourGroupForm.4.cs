namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;

    using SAPbouiCOM;

    /// <summary>
    /// This screen needs the LabourControl licence rather than CorePP, and its form type has the
    /// prefix "CT_PC_" while its layout file uses "DORBEFEN_".
    /// </summary>
    [LoadFormAttribute(
        "CT_PC_OLGR",
        "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml",
        new string[] { "DORBEFEN_74" },
        RequiredLicenceType.LabourControl,
        RequiredLicenceType.Standard
        )
    ]
    internal class LabourGroupForm : AbstractFormInitializer
    {
        // No InitializeForm override here, so the base initialisation runs unchanged.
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
