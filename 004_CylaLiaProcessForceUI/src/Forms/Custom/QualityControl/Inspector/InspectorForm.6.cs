/*
 * Runs start-up for the inspector screen on the SAP Business One UI API. The LoadForm attribute
 * binds this initializer to its form type and XML layout, and InitializeForm receives the created
 * Form. The startup work is a freeze; if it throws, the error goes to the status bar and to
 * ExceptionHandler, and the form is still shown and unfrozen. The nested classes declare only
 * parameterless constructors.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using RequiredLicenceType = CylaLia.License.Client.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    /// <summary>
    /// Registers form type "DORBEFEN_Inspector" with its layout file and the "DORBEFEN_46" identifier
    /// under the given licence requirement.
    /// </summary>
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new[] { "DORBEFEN_46" }, RequiredLicenceType.Enterprise, RequiredLicenceType.None)]
    class InspectorForm : AbstractFormInitializer
    {
        // The Application is passed straight to the base initializer; nothing else is set up here.
        public InspectorForm(Application application) : base(application)
        {

        }


        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The message key is shown with the exception text as its single format argument;
                // the same text and exception are then registered with ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs whether or not Freeze(true) threw, so the form is made visible and
                // Freeze(false) is called on both paths.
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
