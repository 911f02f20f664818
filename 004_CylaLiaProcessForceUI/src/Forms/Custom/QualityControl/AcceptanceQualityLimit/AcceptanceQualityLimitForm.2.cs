/*
 * Sets up the acceptance quality limit form, which the LoadForm attribute ties to a form XML
 * layout, one object code and two required licence types. InitializeForm freezes the form and runs
 * the inherited InitializeDocument. Any failure goes to both the status bar and the exception
 * handler, and the form is then shown and unfrozen in every case.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.MTForm;
using CylaLia.Core.UI.Tools;
using CylaLia.License.Client.Entities;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

using Matrix = CylaLia.Core.UI.Controls.Matrix;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.AcceptanceQualityLimit
{
    [LoadForm("DORBEFEN_AccQualLmt", "UI/Forms/Custom/QualityControl/AcceptanceQualityLimit/DORBEFEN_AcceptanceQualityLimitForm.xml", new[] { "DORBEFEN_OAQL" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    class AcceptanceQualityLimitForm : AbstractFormInitializer
    {
        public AcceptanceQualityLimitForm(Application application) : base(application)
        { 
        }
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                
                InitializeDocument(form);
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // This runs even after a failure, so the form is never left hidden and frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        internal class Controls
        {

        }
    }
}
