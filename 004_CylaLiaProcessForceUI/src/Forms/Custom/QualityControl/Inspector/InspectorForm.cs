/*
 * Prepares the inspector form when it opens: InitializeForm freezes it, then always shows and
 * unfreezes it, and a failure is shown on the status bar and logged instead of being thrown.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;

    using SAPbouiCOM;
    
    using System;

    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new[] { "DORBEFEN_46" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class InspectorForm : AbstractFormInitializer
    {
        public InspectorForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze suspends redrawing while the form is set up; it is the only call inside
                // the try, so it is the only failure this catch handles.
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { exc.Message });
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // The finally block runs after success or failure alike, so the form is not left
                // hidden or frozen, even when Freeze(true) itself threw.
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
