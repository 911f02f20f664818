/*
 * Readies a form for display. The constructor only forwards the application to the base
 * initializer. InitializeForm wraps a freeze in try/catch/finally, so a failure is shown on the
 * status bar and registered, while showing and unfreezing the form happen on every path. The
 * nested classes are empty containers with only constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Infrastructure.Logging;
using PostSharp.Patterns.Diagnostics;
using System;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    [LoadForm(@"UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new string[1]
    {
      "DORBEFEN_5"
    }, RequiredLicenceType.FrameWork, RequiredLicenceType.PRO)]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(SAPbouiCOM.Application application)
          : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Shows the exception text under a resource key, then registers it with the
                // exception handler; nothing is rethrown, so the method returns normally.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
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
