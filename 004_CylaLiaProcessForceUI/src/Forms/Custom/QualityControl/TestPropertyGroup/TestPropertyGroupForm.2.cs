/*
 * Ties the TestPropertyGroup form to its XML layout and two licence types through LoadForm.
 * InitializeForm freezes the form, reports any failure to the status bar and the exception
 * handler, and always shows and unfreezes it in finally.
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
    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[]
    {
        "DORBEFEN_50"
    }, RequiredLicenceType.RGPLicence, RequiredLicenceType.ProcessForceLicence)]
    internal class TestPropertyGroupForm : AbstractFormInitializer
    {
        public TestPropertyGroupForm(Application application) : base(application)
        {
        }

        [PFLog(LogEverything = true)]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Only this call sits in try, so the catch handles nothing else.
                form.Freeze(true);
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[]
                {
                    error.Message
                });
                // Passes the message, a true flag and the exception itself to the shared error
                // handler.
                ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                // The finally block shows and unfreezes the form even if freezing failed.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
