/*
 * Registers one form through LoadForm with its type identifier, XML layout path, string list and
 * two licence types. InitializeForm sets up no controls or data. It freezes the form, reports any
 * exception from that call to both the status bar and ExceptionHandler, and then makes the form
 * visible and unfreezes it. The nested classes hold only empty constructors.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new[] { "DORBEFEN_44" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class ReasonForm : AbstractFormInitializer
    {
        public ReasonForm(Application application) : base(application) { }

        // Receives the form to prepare and touches nothing except its freeze state and visibility.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Visible is set while the form is still frozen, and the freeze is lifted as the
                // last step.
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
