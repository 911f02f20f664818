/*
 * Describes the Defect form to the form loader through the LoadForm attribute, which gives its
 * form type id, XML layout file, one further id and two required licence types. InitializeForm
 * wraps a freeze of the form in a try block. Whether or not that freeze fails, the finally block
 * makes the form visible and unfreezes it.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using RequiredLicenceType = CylaLia.ProcessForce.Tools.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    [LoadForm("DORBEFEN_Defect", @"UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[] { "DORBEFEN_42" },
              RequiredLicenceType.License_PPR_AgilePro, RequiredLicenceType.License_QC)]
    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(global::SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // A failure is shown on the status bar under the shared init-error message key and
                // also passed to the exception handler. The catch does not rethrow, so opening the
                // form carries on.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls() { }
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
            public ChooseFromLists() { }
        }
    }
}
