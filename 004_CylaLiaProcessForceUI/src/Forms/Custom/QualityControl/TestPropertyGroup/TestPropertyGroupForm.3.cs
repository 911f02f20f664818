/*
 * Sets up the test property group form after its XML layout, named in the attribute, is loaded.
 * InitializeForm freezes the form, sends any error to the status bar and the error register, and
 * in the finally block always shows and unfreezes it.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestPropertyGroup
{
    /// <summary>
    /// Binds this class to form type DORBEFEN_TestPrpGrp and its XML layout; the form is offered under
    /// either the enterprise or the standard licence.
    /// </summary>
    [LoadForm("DORBEFEN_TestPrpGrp", "UI/Forms/Custom/QualityControl/TestPropertyGroup/DORBEFEN_TestPropertyGroupForm.xml", new string[] { "DORBEFEN_50" }, RequiredLicenceType.LicenceEnterprise, RequiredLicenceType.LicenceStandard)]
    class TestPropertyGroupForm : AbstractFormInitializer
    {
        // Gives the SAP Business One UI application to the base initializer; no extra setup
        // happens here.
        public TestPropertyGroupForm(Application application) :
            base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Stops redrawing while the form is prepared; Freeze(false) in the finally block
                // undoes it.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Only a failure of the freeze call can reach this catch; it shows the form-init
                // error key with the message and registers the exception.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Executes whatever happened above, so the form is never left hidden or frozen.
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
