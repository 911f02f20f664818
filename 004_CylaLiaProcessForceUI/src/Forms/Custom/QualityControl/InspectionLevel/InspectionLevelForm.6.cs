/*
 * Sets up the inspection level form that the LoadForm attribute binds to its XML and object type.
 * Initialization is limited to a freeze, error reporting and display, so no fields or controls are
 * changed here.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectionLevel
{
    [LoadForm(@"UI/Forms/Custom/QualityControl/InspectionLevel/DORBEFEN_InspectionLevelForm.xml", new string[] { "DORBEFEN_OILV" }, RequiredLicenceType.ProductionPlusQualitySystem, RequiredLicenceType.BaseLayerCF)]
    class InspectionLevelForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public InspectionLevelForm(Application application) : base(application)
        {
 
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true); 
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not freezing failed, so the form always ends up visible and
                // unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
