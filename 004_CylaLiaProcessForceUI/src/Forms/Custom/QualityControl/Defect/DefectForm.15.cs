/*
 * Prepares the Defect form. The LoadForm attribute binds the class to a form identifier, an XML
 * layout and the Base and User licence types. InitializeForm freezes, shows and unfreezes the Form
 * it is handed. The nested classes hold only empty constructors.
 */
using CylaLia.Core.UI.Attributes;
using RequiredLicenceType = CylaLia.Core.UI.Forms.RequiredLicenceType;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new string[] { "DORBEFEN_42" }, RequiredLicenceType.Base , RequiredLicenceType.User)]
	internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze(true) stops the form from redrawing while it is being set up.
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                // A failure is reported on the status bar under the shared form-init message key
                // and then registered, instead of being rethrown to the caller.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                ExceptionHandler.RegisterError(exc);
            }
            finally
            {
                // This runs whether or not freezing failed, so the form is made visible and its
                // redraw is turned back on even after an error.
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
