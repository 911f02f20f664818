/*
 * Prepares the defect form in the SAP Business One UI when it is loaded. The constructor passes
 * the Application to AbstractFormInitializer. InitializeForm freezes the form and reports any
 * failure to both the status bar and ExceptionHandler. It then shows the form and lifts the
 * freeze. The nested Controls, DataSources and ChooseFromLists classes have no members.
 */
using CylaLia.ProcessForce.Classes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    using NLog;
    using SAPbouiCOM;
    using System;

    using Core.Exceptions;
    using Core.UI.Attributes;
    using Core.UI.Forms;
    using Core.UI.Tools;

    /// <summary>
    /// LoadForm pairs the string key with the XML layout path, a one-entry string array and two
    /// RequiredLicenceType values.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[]
    {
        "DORBEFEN_42"
    }, RequiredLicenceType.Base, RequiredLicenceType.POP)]
    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application) : base(application)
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
                // The same ex.Message goes to the status bar under the localized init-error key
                // and to the error register.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not Freeze(true) threw, so the form is shown and the freeze is
                // released either way.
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
