/*
 * Sets up the Reason Group form declared by the LoadForm attribute. It uses the same freeze,
 * report, then show-and-unfreeze sequence as the other quality-control forms here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch(Exception e){
                // Both the status bar message and the registered error carry e.Message, so the
                // user and the error handler get the same text.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Visible and Freeze(false) sit in finally, so they run on success and on failure
                // alike.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
