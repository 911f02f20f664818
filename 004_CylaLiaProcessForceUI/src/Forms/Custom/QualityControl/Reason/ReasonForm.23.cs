/*
 * Registers the Reason form layout and gives it an initializer that freezes the form during setup.
 * It reports any setup exception, and whatever happens it leaves the form visible and unfrozen.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    [LoadForm(@"UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] {"DORBEFEN_44"}, RequiredLicenceType.ClientGui, RequiredLicenceType.SOFT)]
    class ReasonForm : AbstractFormInitializer
    {
        public ReasonForm(SAPbouiCOM.Application application) : base(application)
        {
        }


        // The form is built from the XML named in the attribute; this method only adjusts its
        // display state.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);               
            }
            catch (Exception exc)
            {                
                // The exception message goes both into the localized status-bar text, as its
                // single parameter, and to the error registry, which also receives the exception
                // object.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] {exc.Message});
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // The form is made visible while still frozen, and is redrawn once Freeze(false)
                // runs.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // UI Controls
        internal class Controls
        {
        }

        // Data sources
        internal class DataSources
        {
            // User data sources
            internal class UserDataSources
            {
            }
        }

        // Choose from list elements
        internal class ChooseFromLists
        {
        }
    }
}
