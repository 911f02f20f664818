/*
 * Sets up the DORBEFEN_OSTB sampling table form. InitializeForm freezes the form and runs only the
 * base initialisation. On failure it shows an error on the status bar and registers it instead of
 * rethrowing, and in every case the form is then made visible and unfrozen.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.SamplingTable
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;
    using Tools = CylaLia.Core.UI.Tools;
    using Exceptions = CylaLia.Core.Exceptions;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Registered for form UID DORBEFEN_OSTB; needs an SE licence and a Basic subscription.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm(XmlPath: "UI/Forms/Custom/QualityControl/SamplingTable/DORBEFEN_SamplingTableForm.xml", FormUID: new string[] { "DORBEFEN_OSTB" }
 , LicenceType: RequiredLicenceType.SE, SubscriptionType: RequiredLicenceType.Basic)]
    [Log]
    internal class SamplingTableForm : AbstractFormInitializer
    {
        public SamplingTableForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                base.InitializeForm(form);
            }
            catch (Exception ex)
            {
                // Shows the message under the key DORBEFEN_ProcessForceForm_FormInitError with the
                // exception text, then registers the same exception, so the user sees the failure
                // before the form appears.
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
