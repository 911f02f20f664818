/*
 * Connects the TestPropertyGroup XML layout to an initializer. The initializer freezes the form,
 * reports errors through the shared status-bar and exception tools, and in a finally block always
 * shows the form and resumes drawing.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    /// <summary>
    /// The attribute supplies the layout path, a one-element identifier array and the ClientGui and
    /// SOFT licence requirements.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] {"DORBEFEN_50"}, RequiredLicenceType.ClientGui, RequiredLicenceType.SOFT)]
    class TestPropertyGroupForm : AbstractFormInitializer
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
            catch (Exception exc)
            {                
                // The message key is the same one the other quality-control forms use, so every
                // form's initialization failures share one message text.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] {exc.Message});
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }

    
}
