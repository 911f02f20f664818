/*
 * Prepares the group form that the attribute loads. InitializeForm freezes the form, reports any
 * freezing failure to the status bar and the exception handler, and always ends by showing and
 * unfreezing the form in its finally block. The nested Controls class is empty.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocolGroup
{
    using CylaLia.Core.UI.Attributes;
    using System;
    using CylaLia.Core.UI.Forms;

    /// <summary>
    /// Loads the group layout under form type DORBEFEN_52; the attribute also carries the two licence
    /// types it names.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/TestProtocolGroup/DORBEFEN_TestProtocolGroupForm.xml", new[] { "DORBEFEN_52" }, RequiredLicenceType.CAPACITY, RequiredLicenceType.WORKINSTRUCTION)]
    class TestProtocolGroupForm : AbstractFormInitializer
    {
        public TestProtocolGroupForm(SAPbouiCOM.Application application) : base(application) { }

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
                    // Freezing errors are handled here and are not passed to the caller.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The finally block shows the form even after a failed freeze.
                    tForm.Visible = true;
                    tForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // Only exceptions raised outside the inner handler reach this rethrow.
                throw;
            }
        }
        internal class Controls
        {
        }
    }

}
