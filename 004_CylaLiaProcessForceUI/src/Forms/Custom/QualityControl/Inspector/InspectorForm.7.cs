/*
 * Registers a form with a LoadForm attribute. When the form is initialized, it is frozen inside a
 * try block, and any exception is shown on the status bar and passed to ExceptionHandler. The
 * finally block then makes the form visible and unfreezes it. The nested Controls, DataSources and
 * ChooseFromLists classes have no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.Interfaces;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    /// <summary>
    /// The attribute arguments are the form identifier, the XML layout path, a one-element string
    /// array and two licence types, QualityControl and Standard.
    /// </summary>
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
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
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block runs even when Freeze(true) threw, so the form is still shown
                // and Freeze(false) is still called after a failure.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
