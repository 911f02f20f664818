/*
 * Initializes the NCMR reason form after the framework has loaded its XML layout. InitializeForm
 * freezes the form and turns any exception into a status bar error plus a registered error. It
 * always ends by showing and unfreezing the form. Controls, DataSources with its UserDataSources,
 * and ChooseFromLists are nested classes without members.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Reflection;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    /// <summary>
    /// Loaded as type "DORBEFEN_5"; opening needs the Production and Quality licences.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new string[] { "DORBEFEN_5" }, RequiredLicenceType.Production, RequiredLicenceType.Quality)]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // This Freeze(true) is paired with the Freeze(false) in the finally block, so the
                // freeze is released whether setup succeeds or fails.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // ex.Message fills the localized message named by the key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is shown even when initialization fails, so it is not left hidden after
                // an error.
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
