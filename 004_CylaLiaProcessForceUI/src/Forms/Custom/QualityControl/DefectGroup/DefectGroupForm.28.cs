/*
 * Sets up a QualityControl form from its XML layout. On initialisation the form is frozen, then
 * shown and unfrozen, and a failure is reported on the status bar and to the exception handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.IO;
using CylaLia.Core.UI.Forms;
using RequiredLicenceType = CylaLia.ProcessForce.License.RequiredLicenceType;
using SAPbobsCOM;
using CylaLia.Core.UI.Interfaces;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    #region Form

    [LoadForm(@"UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml",
        new[] {"DORBEFEN_43"},
        RequiredLicenceType.QualityControl,
        true)]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        [Log]
        public DefectGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // The finally block shows and unfreezes the form whether or not Freeze(true) threw, so a
        // failed freeze still leaves the form on screen.
        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception exception)
            {
                // The exception text is passed as the detail for the shared init-error message
                // key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #region Controls

        // This form declares only a Controls holder, which is empty.
        internal class Controls
        {
        }

        #endregion
    }

    #endregion
}
