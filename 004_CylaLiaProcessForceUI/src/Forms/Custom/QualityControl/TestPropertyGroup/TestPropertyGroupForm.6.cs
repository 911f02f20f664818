/*
 * Runs start-up for the test property group screen, bound by LoadForm to its form type and XML
 * layout. InitializeForm wraps a freeze in error handling that writes to the status bar and
 * ExceptionHandler. In all cases it then shows and unfreezes the form, so a failed freeze still
 * leaves the screen visible.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Helpers;
using RequiredLicenceType = CylaLia.License.Client.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    /// <summary>
    /// Registers this initializer for form type "DORBEFEN_TestPrpGrp" with its layout file and the
    /// "DORBEFEN_50" identifier; the two licence values set which licence the screen needs.
    /// </summary>
    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new[] { "DORBEFEN_50" }, RequiredLicenceType.Enterprise, RequiredLicenceType.None)]
    class TestPropertyGroupForm : AbstractFormInitializer
    {
        // Passes the Application to the base initializer and does nothing more.
        public TestPropertyGroupForm(Application application) : base(application)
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
                // The exception text is the single argument for the error message key; the
                // exception is then registered with ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This is in finally, so visibility is set and Freeze(false) called whether
                // Freeze(true) succeeded or threw.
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
