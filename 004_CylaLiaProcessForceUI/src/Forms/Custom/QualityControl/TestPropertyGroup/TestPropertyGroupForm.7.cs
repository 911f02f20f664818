/*
 * Registers the test property group form through LoadForm. InitializeForm freezes the form inside
 * a try block, reports an exception with a shared error key and registers it, and then makes the
 * form visible and unfreezes it in a finally block. The only nested class, Controls, is empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using System;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    /// <summary>
    /// The attribute carries the form identifier, the XML layout path, one string in an array, and
    /// the QualityControl and Standard licence types.
    /// </summary>
    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class TestPropertyGroupForm : AbstractFormInitializer
    {
        public TestPropertyGroupForm(SAPbouiCOM.Application application)
            : base(application)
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This is reached whether or not Freeze(true) threw, so a failure in the try block
                // still leaves the form visible and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }

        }

        internal class Controls
        {
        }
    }
}
