/*
 * Sets up the inspection level form, which the LoadForm attribute binds to its XML layout, one
 * object code and two required licence types. The form stays frozen while the inherited
 * InitializeDocument runs. A failure is shown on the status bar and registered with the exception
 * handler, and afterwards the form is always made visible and unfrozen.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.MTForm;
using CylaLia.Core.UI.Tools;
using CylaLia.License.Client.Entities;
using SAPbouiCOM;

using Matrix = CylaLia.Core.UI.Controls.Matrix;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectionLevel
{
    [LoadForm("DORBEFEN_InspectionLvl", "UI/Forms/Custom/QualityControl/InspectionLevel/DORBEFEN_InspectionLevelForm.xml", new[] { "DORBEFEN_OILV" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    class InspectionLevelForm : AbstractFormInitializer
    {
        public InspectionLevelForm(Application application) : base(application)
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
                // This is in finally, so the form is shown even if initialization failed.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        internal class Controls
        {

        }
    }
}
