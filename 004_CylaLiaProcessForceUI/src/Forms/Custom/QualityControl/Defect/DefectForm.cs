/*
 * Gives the form type named in the attribute its start-up step. The constructor only hands the UI
 * application to AbstractFormInitializer, and InitializeForm freezes the form it receives, then
 * shows and unfreezes it. A failure is reported rather than thrown, and the nested classes hold
 * nothing beyond empty constructors.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// Ties form type "DORBEFEN_Defect" to its XML layout and menu entry "DORBEFEN_42", listing Add and
    /// Update licence types.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", @"UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[] { "DORBEFEN_42" }, RequiredLicenceType.Add, RequiredLicenceType.Update)]


    class DefectForm : AbstractFormInitializer
    {
        public DefectForm(SAPbouiCOM.Application application) : base(application)
        {
            
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                // The exception text is the only argument for the message key. The error is not
                // rethrown, so InitializeForm still returns normally.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { exc.Message });
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // The finally block runs whether or not Freeze threw, so the form is made visible
                // either way. Its Freeze(false) also balances the earlier Freeze(true).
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
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }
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
