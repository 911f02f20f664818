/*
 * Prepares the inspector group form on load. The layout comes from the XML file named in the
 * attribute. InitializeForm freezes the form, sends any error to the status bar and the exception
 * handler, and always ends by showing and unfreezing it.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// Binds this class to form type DORBEFEN_InspectorGrp and its XML layout; the form is offered
    /// under either the enterprise or the standard licence.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" }, RequiredLicenceType.LicenceEnterprise, RequiredLicenceType.LicenceStandard)]
    class InspectorGroupForm : AbstractFormInitializer
    {
        // Hands the SAP Business One UI application to the base initializer and sets nothing else.
        public InspectorGroupForm(Application application) :
            base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The try wraps only this freeze call, so the catch below reacts to a freeze
                // failure alone.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Shows the shared form-init error key with the exception text, then records the
                // exception with the handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block makes the form visible and releases the freeze even after an
                // error, so the form never stays hidden or frozen.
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
