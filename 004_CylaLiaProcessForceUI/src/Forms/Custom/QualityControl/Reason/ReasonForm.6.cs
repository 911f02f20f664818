/*
 * Runs start-up for the reason screen, bound by LoadForm to its form type and XML layout.
 * InitializeForm is a freeze whose failure is reported both on the status bar and to
 * ExceptionHandler. The form is then made visible and unfrozen whether or not the freeze
 * succeeded. Controls, DataSources with its UserDataSources, and ChooseFromLists are nested
 * classes holding only parameterless constructors.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using RequiredLicenceType = CylaLia.License.Client.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    /// <summary>
    /// Registers form type "DORBEFEN_Reason" with its layout file and the "DORBEFEN_44" identifier under
    /// the given licence requirement.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new[] { "DORBEFEN_44" }, RequiredLicenceType.Enterprise, RequiredLicenceType.None )]
    class ReasonForm : AbstractFormInitializer
    {
        // Only forwards the Application to the base initializer.
        public ReasonForm(Application application) : base(application)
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
                // The exception text is passed as the single argument of the error message key,
                // then the same exception goes to ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This is in finally, so on both paths the form becomes visible before
                // Freeze(false) is called.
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

            /// <summary>
            /// Nested one level deeper, so its full name from outside is
            /// ReasonForm.DataSources.UserDataSources.
            /// </summary>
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
