namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    /// <summary>
    /// Unlike the others, this form needs the Technological licence, and its form type uses the
    /// CT_PC prefix rather than DORBEFEN.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm(formType: "CT_PC_OLGR", xmlFile: @"UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", menuPositions: new[] { "DORBEFEN_74" }, license: RequiredLicenceType.Technological)]
    class LabourGroupForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        // No InitializeForm override here, so whatever the base class does on load applies
        // unchanged.
        public LabourGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        #region Classes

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

        #endregion Classes
    }
}
