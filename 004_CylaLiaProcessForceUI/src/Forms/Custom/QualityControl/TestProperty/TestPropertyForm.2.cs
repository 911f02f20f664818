/*
 * Sets up the form that the attribute loads from its XML layout. InitializeForm freezes the form,
 * and its finally block then makes the form visible and unfreezes it, so the form is shown even
 * when freezing throws. Such a failure goes to the status bar and the exception handler and is not
 * passed to the caller. The nested Controls, DataSources and ChooseFromLists classes are empty.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProperty
{
    using CylaLia.Core.UI.Attributes;
    using System;
    using CylaLia.Core.UI.Forms;
    
    /// <summary>
    /// Loads the property layout under form type DORBEFEN_49; the attribute also carries the two
    /// licence types it names.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/TestProperty/DORBEFEN_TestPropertyForm.xml", new[] { "DORBEFEN_49" }, RequiredLicenceType.CAPACITY, RequiredLicenceType.WORKINSTRUCTION)]
    class TestPropertyForm : AbstractFormInitializer
    {
        // All setup state comes from the base initializer, which receives the application here.
        public TestPropertyForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                SAPbouiCOM.Form tForm = form;

                try
                {
                    tForm.Freeze(true);
                }
                catch (Exception ex)
                {
                    // The message key selects the status bar text, and the exception message is
                    // passed along with it.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Visible is set before Freeze(false), and both run whether or not
                    // Freeze(true) threw.
                    tForm.Visible = true;
                    tForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }

        internal class Controls
        {
            internal class Words
            {
                internal class Columns
                {
                }
            }
        }
        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Words
                {
                }
            }
        }
        internal class ChooseFromLists
        {
        }
    }

}
