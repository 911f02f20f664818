/*
 * Starts up the DORBEFEN_Defect form: InitializeForm freezes it, reports any exception on the
 * status bar and to the error handler, and then always shows and unfreezes it.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// Binds form type DORBEFEN_Defect to its layout file; the form opens only when both the
    /// quality-control and base licences are present.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[] { "DORBEFEN_42" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    [Log]
    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze is the only call inside the try, so the catch sees failures of this call
                // alone.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The exception text fills the single argument of the localized init-error
                // message, and the same exception then goes to the central handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs on success and failure alike, so the form is never left hidden or
                // frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // These nested holders for control, data-source and choose-from-list names declare no
        // members here.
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
