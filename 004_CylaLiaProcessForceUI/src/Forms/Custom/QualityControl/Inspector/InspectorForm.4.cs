using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    /// <summary>
    /// Binds this initializer to the DORBEFEN_Inspector form type and its layout file, and lists
    /// QualityControl and Standard as the required licence types.
    /// </summary>
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    class InspectorForm : AbstractFormInitializer
    {
        public InspectorForm(Application application) : base(application)
        {
        }

        // Runs for each new DORBEFEN_Inspector form. It never rethrows: errors end up in the status
        // bar and the error log.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                // Shows the message to the user and also logs the exception with its details.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Setting Visible and unfreezing happen in finally, so they run whether or not
                // setup succeeded.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
