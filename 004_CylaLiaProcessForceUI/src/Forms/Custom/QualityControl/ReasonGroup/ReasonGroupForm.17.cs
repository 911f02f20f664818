/*
 * Prepares the reason group form on open by freezing it. A failure is reported to the status bar
 * with the same first argument as the other forms and registered with ExceptionHandler. The
 * finally block then shows and unfreezes the form either way.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    [LoadForm("DORBEFEN_ReasonGrp", @"UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new[] { "DORBEFEN_45" }, RequiredLicenceType.Full, RequiredLicenceType.Modulle_Core)]
    class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(Application application) : base(application)
        {

        }


        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Holds no members. The Log attribute is PostSharp's logging aspect.
        [Log]
        internal class Controls
        {
        }
    }
}
