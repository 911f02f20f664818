/*
 * Prepares the inspection level form registered by the LoadForm attribute. Rendering is frozen
 * inside a try. A failure there is reported on the status bar, using the form-init error message
 * key with the exception text, and registered with ExceptionHandler. Finally, the form is shown
 * and the freeze is lifted.
 */
using System;
using CylaLia.ProcessForce.API.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.Core;
using CylaLia.Core.UI.Controls.Matrix;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Search;
using CylaLia.Core.UI.Search;
using CylaLia.Core.DI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Logging;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectionLevel
{
    [LoadForm("DORBEFEN_InspectionLvl", @"UI/Forms/Custom/QualityControl/InspectionLevel/DORBEFEN_InspectionLevelForm.xml", new string[] { "DORBEFEN_OILV" },RequiredLicenceType.BasicPlanning,RequiredLicenceType.BasicProduction)]
    [LogAspect(AttributeExclude = true)]
    class InspectionLevelForm : AbstractFormInitializer
    {
        public InspectionLevelForm(SAPbouiCOM.Application application) : base(application)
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            finally
            {
                form.Visible = true;
                // This runs in finally after Visible is set, so the form is unfrozen whether or
                // not Freeze(true) succeeded.
                form.Freeze(false);
            }
        }
        


        // Empty holder class, excluded from the logging aspect like its outer class.
        [LogAspect(AttributeExclude = true)]
        internal class Controls
        {
            public Controls()
            {

            }
        }


    }
}
