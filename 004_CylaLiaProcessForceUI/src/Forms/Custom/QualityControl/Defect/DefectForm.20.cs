/*
 * Sets up the defect form in the SAP Business One client: the LoadForm attribute supplies its type
 * identifier, XML layout path and required licence types, and InitializeForm runs on each opened
 * form inside a freeze.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[] { "DORBEFEN_42" }, RequiredLicenceType.API, RequiredLicenceType.Standard)]
    class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suspends redraw during setup, and the finally block undoes it even if
                // this call fails.
                form.Freeze(true);

            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs after success or failure, so the form is not left hidden or frozen.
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
            { }
        }

        internal class ChooseFromLists
        {

        }
    }
}
