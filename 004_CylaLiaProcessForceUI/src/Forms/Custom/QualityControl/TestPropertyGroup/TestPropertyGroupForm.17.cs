/*
 * Registers the test property group form with its XML layout and licence requirements. On open it
 * freezes the form, reports any exception through StatusBarTools and ExceptionHandler, then makes
 * it visible and unfreezes it in finally.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    [LoadForm("DORBEFEN_TestPrpGrp", @"UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new[] { "DORBEFEN_50" }, RequiredLicenceType.Full, RequiredLicenceType.Modulle_Core)]
    class TestPropertyGroupForm : AbstractFormInitializer
    {
        public TestPropertyGroupForm(Application application) : base(application)
        {

        }


        public override void InitializeForm(Form form)
        {
            // Only Freeze(true) is guarded, so the catch handles just a failure to freeze. The
            // finally steps run after it in every case.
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

        [Log]
        internal class Controls
        {
        }
    }
}
