/*
 * Initializes the Defect form: the LoadForm attribute ties the id DORBEFEN_Defect to its XML
 * layout and requires the QualityControl and ProcessForce licences, and InitializeForm only
 * freezes the form, then shows and unfreezes it.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;

    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[] { "DORBEFEN_42" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // Only a failure of Freeze(true) can reach here. It is shown on the status bar and
                // registered, and is not rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
