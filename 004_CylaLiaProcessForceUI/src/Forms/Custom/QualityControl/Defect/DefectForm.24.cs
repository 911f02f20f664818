/*
 * Sets up the Defect form that the LoadForm attribute binds to its XML layout, one entry
 * identifier and the ProcessForce and QualityControl licences. The constructor hands the SAP
 * Business One UI application to AbstractFormInitializer. InitializeForm freezes the form, reports
 * any failure, and in every case ends with the form shown and unfrozen.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.ChooseFromLists;
using CylaLia.Core.UI.Forms.DataSources;
using CylaLia.Core.UI.Forms.Tracing;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.PropertiesForms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// Both licence values are passed, so this form needs ProcessForce and QualityControl together,
    /// like the other quality control forms in this document.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", @"UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new string[] { "DORBEFEN_42" }, CylaLia.Core.License.RequiredLicenceType.ProcessForce, CylaLia.Core.License.RequiredLicenceType.QualityControl)]
    class DefectForm : AbstractFormInitializer
    {
        public DefectForm(Application application) : base(application) { }
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze sits inside try so a failure is reported instead of thrown, and the
                // finally block still sets Visible and calls Freeze(false) even when this call
                // fails.
                form.Freeze(true);                
            }
            catch (Exception ex)
            {
                // The user sees the shared init-error text with the exception message, and
                // RegisterError then records the same message along with the exception object.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Visible = true; form.Freeze(false); }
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
