/*
 * Sets up the Test Property Group window of the SAP Business One client when the framework loads
 * it through the LoadForm attribute. InitializeForm freezes the form, reports a failure of that
 * call on the status bar and to the shared exception handler, and then shows and unfreezes the
 * window.
 */
using System;
using CylaLia.Core.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translation;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Navigation;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    /// <summary>
    /// Registers this initializer for the "DORBEFEN_TestPrpGrp" window, built from the named layout
    /// file; both licence types are listed and the window is only loaded when licensed.
    /// </summary>
    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" }, RequiredLicenceType.UserDefinedForms, RequiredLicenceType.ProductionOrder)]
        internal class TestPropertyGroupForm : AbstractFormInitializer
        {
            // Adds no state; the application object only reaches the base initializer.
            public TestPropertyGroupForm(SAPbouiCOM.Application application)
                : base(application)
            {
            }

            /// <inheritdoc cref="AbstractFormInitializer" />
            public override void InitializeForm(SAPbouiCOM.Form form)
            {
                try
                {
                    // Halts redraw during setup; the catch below guards only this call.
                    form.Freeze(true);
                }
                catch (Exception ex)
                {
                    // Shows the translated error text with the exception message as detail, then
                    // records the error centrally.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Executes after success and after a caught error, so both paths finish with
                    // the window visible and redraw resumed.
                    form.Visible = true;
                    form.Freeze(false);
                }
            }

            // Contains no members.
            internal class Controls
            {
            }
        }
}
