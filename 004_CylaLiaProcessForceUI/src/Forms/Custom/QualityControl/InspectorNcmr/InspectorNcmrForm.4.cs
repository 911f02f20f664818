/*
 * Prepares the inspector NCMR form when it is loaded. LoadForm ties the class to its XML layout,
 * and the constructor hands the Application to AbstractFormInitializer. InitializeForm wraps its
 * work in a freeze. A failure is shown on the status bar and passed to ExceptionHandler with the
 * exception itself. Afterwards the form is made visible and the freeze is released. The nested
 * helper classes declare no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Classes;
using CylaLia.Core.Exceptions;
using NLog;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    using System;
    using Core.UI.Forms;

    [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new[]
    {
        "DORBEFEN_4"
    }, RequiredLicenceType.Base, RequiredLicenceType.POP)]
    internal class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The error key is shared with the other QualityControl forms, and ex.Message
                // fills in the detail.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Setting Visible before Freeze(false) lets the form appear and then redraw once
                // when the freeze lifts.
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
