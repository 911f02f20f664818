/*
 * Ties the SAP Business One form named in the LoadForm attribute to its XML layout and initializes
 * it. Initialization only freezes the form, reports a failure through the status bar and the error
 * handler, and then shows and unfreezes it. Controls is empty.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    [LoadForm("DORBEFEN_ReasonGrp",
        "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml",
        new string[] { "DORBEFEN_45" })]
    internal class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The status bar message uses a key shared with the other quality control forms,
                // with the exception text passed alongside it.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs after either outcome of the try block, so the form is always shown and
                // unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
