/*
 * Sets up the quality-control reason form. The LoadForm attribute links the class to a form ID, an
 * XML layout path, a string array and two licence types. InitializeForm freezes the form, reports
 * a failure through StatusBarTools and ExceptionHandler, and ends by showing and unfreezing it.
 * The nested classes are empty and only carry the Log aspect.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    [LoadForm("DORBEFEN_Reason", @"UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new[] { "DORBEFEN_44" }, RequiredLicenceType.Full, RequiredLicenceType.Modulle_Core)]
    class ReasonForm : AbstractFormInitializer
    {
        public ReasonForm(Application application) : base(application)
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
                form.Visible = true;
                form.Freeze(false);
            }
        }

        [Log]
        internal class Controls
        {
        }
        [Log]
        internal class DataSources
        {
            /// <summary>
            /// Nested inside DataSources, so it is reached as DataSources.UserDataSources.
            /// </summary>
            [Log]
            internal class UserDataSources
            {
            }
        }

        [Log]
        internal class ChooseFromLists
        {
        }
    }
}
