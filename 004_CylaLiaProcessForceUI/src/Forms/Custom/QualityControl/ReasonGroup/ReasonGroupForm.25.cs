/*
 * Defines a form initializer whose InitializeForm freezes the given SAPbouiCOM form and then, in
 * finally, makes it visible and unfreezes it. If freezing fails, the exception message is shown on
 * the status bar and registered with the exception handler. The nested Controls class is empty.
 */
using System;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms.FormEvents;
using CylaLia.Core.UI.Menus;
using CylaLia.ProcessForce.Menu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// The attribute names the XML form definition, one identifier and the Professional and
    /// Enterprise licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.Professional, RequiredLicenceType.Enterprise)]
    class ReasonGroupForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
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
                // Shows the freeze failure on the status bar under the shared init-error key.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs even after an exception, so the form ends visible and redraw is
                // re-enabled.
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
    }
}
