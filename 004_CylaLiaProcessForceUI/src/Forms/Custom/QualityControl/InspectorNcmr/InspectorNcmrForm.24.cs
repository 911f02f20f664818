/*
 * Sets up the Inspector NCMR form for the SAP Business One UI, and its LoadForm attribute carries
 * the form type, layout and licence data. The constructor passes the application object to the
 * shared initializer base. InitializeForm only freezes the form. Any error goes to both the status
 * bar and the exception handler, and the form is then shown and unfrozen whatever happened.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// Opens from menu entry DORBEFEN_4 and needs both the ProcessForce and QualityControl licences.
    /// The XML path is relative and must match the layout file.
    /// </summary>
    [LoadForm("DORBEFEN_InsNcmr", @"UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new string[] { "DORBEFEN_4" }, CylaLia.Core.License.RequiredLicenceType.ProcessForce, CylaLia.Core.License.RequiredLicenceType.QualityControl)]
    class InspectorNcmrForm : AbstractFormInitializer
    {
        // Only forwards the SAP Business One application object to AbstractFormInitializer.
        public InspectorNcmrForm(Application application) : base(application) { }
        // Called with the form built from the layout. The finally block sets Visible before
        // Freeze(false), so the form appears and redraws once the freeze is lifted.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Errors are reported in two ways: a status-bar message under the shared
                // init-error key with the exception text, then ExceptionHandler.RegisterError with
                // the message and the exception itself.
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
