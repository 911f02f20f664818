/*
 * Prepares the Inspector Ncmr form. The LoadForm attribute names its form identifier, its XML
 * layout path and the Base and User licence types. InitializeForm wraps a freeze in error handling
 * and then always shows and unfreezes the form. The nested Controls, DataSources, UserDataSources
 * and ChooseFromLists classes contain only constructors.
 */
using CylaLia.Core.UI.Attributes;
using RequiredLicenceType = CylaLia.Core.UI.Forms.RequiredLicenceType;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new string[] { "DORBEFEN_4" }, RequiredLicenceType.Base , RequiredLicenceType.User)]
	internal class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing keeps the form from repainting while setup runs.
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                // The exception message is passed to the shared form-init status bar text, and the
                // error is then handed to ExceptionHandler, so initialization does not throw.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                ExceptionHandler.RegisterError(exc);
            }
            finally
            {
                // The form is made visible before the freeze is lifted. Being in finally, these
                // two steps run after both success and failure.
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
