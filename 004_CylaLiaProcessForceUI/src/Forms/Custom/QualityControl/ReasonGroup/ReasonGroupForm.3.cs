/*
 * Opens the reason group form from the XML layout given in the attribute. InitializeForm freezes
 * the form, reports any failure to the status bar and the exception handler, and always shows and
 * unfreezes the form afterwards.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Interactions.UDF;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.UI.Interactions.UDT;
using CylaLia.Core.SqlQueries;
using CylaLia.ProcessForce.Database;
using COM = CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Items;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// Binds this class to form type DORBEFEN_ReasonGrp and its XML layout; the form is offered under
    /// either the enterprise or the standard licence.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.LicenceEnterprise, RequiredLicenceType.LicenceStandard)]
    class ReasonGroupForm : AbstractFormInitializer
    {
        // Forwards the SAP Business One UI application to the base initializer; nothing else is
        // initialised.
        public ReasonGroupForm(Application application) :
            base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // This freeze is the only call in the try, so any exception caught below comes
                // from it.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Displays the common form-init error message with the exception text, then passes
                // the exception to the handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs after success or failure alike, so the form ends up visible and able to
                // redraw.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls() { }      
        }
    }
}
