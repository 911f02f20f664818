/*
 * Prepares the acceptance quality limit form when it is loaded; the LoadForm attribute ties the
 * form XML to its object type. InitializeForm only freezes the form, reports any failure and then
 * shows it, so the form appears exactly as its XML defines it.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.ChooseFromList;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.AcceptanceQualityLimit
{
    [LoadForm(@"UI/Forms/Custom/QualityControl/AcceptanceQualityLimit/DORBEFEN_AcceptanceQualityLimitForm.xml", new string[] { "DORBEFEN_OAQL" }, RequiredLicenceType.ProductionPlusQualitySystem, RequiredLicenceType.BaseLayerCF)]
    class AcceptanceQualityLimitForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        internal class Controls
        {
            public Controls()
            {
            }
        }

        public AcceptanceQualityLimitForm(Application application) : base(application)
        {

        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // A failure is shown on the status bar under the form-init message key and also
                // registered with the exception handler, and the finally block still makes the
                // form visible.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
