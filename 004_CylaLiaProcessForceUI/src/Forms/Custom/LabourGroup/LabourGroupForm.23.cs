namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API;
    using Application = SAPbouiCOM.Application;

    /// <summary>
    /// Registers "CT_PC_OLGR" under menu "DORBEFEN_74", gated on the Scheduling Lite or Advanced
    /// licence rather than plain Lite. No InitializeForm override, so the base initializer handles
    /// opening.
    /// </summary>
    [LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new[] { "DORBEFEN_74" }, RequiredLicenceType.ProcessForceSchedulingLite, RequiredLicenceType.ProcessForceAdvanced)]
    class LabourGroupForm : AbstractFormInitializer
    {
        public LabourGroupForm(Application application) : base(application)
        { }

        internal class Controls
        {
            internal class EditTexts { }
        }

        internal class DataSources
        {
            internal class DataTables { }

            internal class DbDataSources {}

            internal class UserDataSources { }
        }

        internal class ChooseFromLists { }
    }
}
