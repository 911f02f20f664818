/*
 * Loads the ReasonGroup XML layout under its form identifier and licence requirements. On
 * initialization it freezes the form, turns any exception into a status-bar message and a
 * registered error, and then always makes the form visible and unfrozen.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    [LoadForm(@"UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] {"DORBEFEN_45"}, RequiredLicenceType.ClientGui, RequiredLicenceType.SOFT)]
    class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }


        // Any exception from the freeze call is caught here rather than passed to the code that
        // loads the form, and is shown to the user and recorded instead.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);               
            }
            catch (Exception exc)
            {                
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
