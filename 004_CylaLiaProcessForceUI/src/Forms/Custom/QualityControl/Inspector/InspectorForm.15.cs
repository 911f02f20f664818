/*
 * Registers the Inspector form with the form loader and prepares each opened instance. The
 * LoadForm attribute carries the form ID, the XML layout path, a one-element ID array and two
 * required licence types. InitializeForm wraps setup in a freeze and always shows and unfreezes
 * the form, even when freezing fails.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Tools;

    using SAPbouiCOM;

    [LoadForm("DORBEFEN_Inspector", @"UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    class InspectorForm : AbstractFormInitializer
    {
        public InspectorForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the client from redrawing while the form is changed; the finally
                // block always releases it.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // A failed freeze is shown on the status bar under the shared init-error key, then
                // registered with the exception handler; nothing is rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs whether or not the freeze threw, so the form is never left hidden or
                // frozen.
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
