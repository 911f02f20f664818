/*
 * Ties the SAP Business One form named in the LoadForm attribute to its XML layout and initializes
 * it. Initialization freezes the form, passes any exception to the status bar and the error
 * handler, and then, in every case, makes the form visible and unfreezes it. Controls has no
 * members.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    [LoadForm("DORBEFEN_TestPrpGrp",
        "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml",
        new string[] { "DORBEFEN_50" })]
    internal class TestPropertyGroupForm : AbstractFormInitializer
    {
        public TestPropertyGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // Failures are reported here instead of leaving this catch block, so the finally
                // block still runs.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The form is made visible before Freeze(false), whether or not freezing
                // succeeded.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
