/*
 * Sets up the defect form once the framework hands the initializer an opened form. The form is
 * frozen, then made visible and unfrozen in a finally block, so it is shown even when freezing
 * fails. A failure is reported on the status bar and registered with the exception handler. The
 * nested classes hold only empty constructors.
 */
using CylaLia.Core.Common;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.DAL.QueryAdapters;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// Binds this initializer to form type DORBEFEN_Defect and its XML layout. The form is offered
    /// only when one of the listed licence types is held.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml",
        new string[] { "DORBEFEN_42" }, RequiredLicenceType.Enterprise, RequiredLicenceType.Corporate_PLUS)]
    class DefectForm : AbstractFormInitializer
    {
        // Passes the application straight to the base initializer and keeps no state of its own.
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not Freeze(true) threw, so redrawing resumes and the form
                // appears even after an error.
                form.Visible = true;
                form.Freeze(false);
            }
        }


        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
