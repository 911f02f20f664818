/*
 * Defines a form initializer that freezes the SAPbouiCOM form handed to InitializeForm, then shows
 * and unfreezes it in a finally block. A failure while freezing is displayed on the status bar and
 * registered with the exception handler before the form is shown. The nested Controls class
 * declares nothing.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    /// <summary>
    /// The attribute names the XML form definition, one identifier and the Professional and
    /// Enterprise licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" }, RequiredLicenceType.Professional, RequiredLicenceType.Enterprise)]
    class TestPropertyGroupForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public TestPropertyGroupForm(Application application) : base(application)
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
                // The failure is reported under the shared init-error key, followed by the
                // exception text.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Because this is in finally, the form is shown and unfrozen whether or not
                // Freeze(true) succeeded.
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
