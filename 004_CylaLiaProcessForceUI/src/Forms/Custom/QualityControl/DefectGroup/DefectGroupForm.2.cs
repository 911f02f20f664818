/*
 * Initializes the DORBEFEN_DefectGrp form: InitializeForm freezes it, sends any exception to the
 * status bar and the shared error handler, and in every case makes the form visible and unfreezes
 * it.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Binds form type DORBEFEN_DefectGrp to its layout file; both licences must be held for it to
    /// load.
    /// </summary>
    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[] { "DORBEFEN_43" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    [Log]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The try holds only this call, so the catch handles freeze failures only.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The localized message gets the exception text as its one argument before the
                // error is also registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Because this is in the finally block, the form is shown and redraw resumes even
                // after an error.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // This holder declares no control names in this class.
        internal class Controls
        {
        }
    }
}
