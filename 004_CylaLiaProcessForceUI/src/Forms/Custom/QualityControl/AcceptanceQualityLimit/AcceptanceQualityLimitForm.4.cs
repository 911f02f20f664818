/*
 * Prepares the form registered by the LoadForm attribute below as it opens. Rendering is frozen
 * first. Any exception from that step is shown on the status bar and registered with
 * ExceptionHandler, and the finally block then makes the form visible and unfreezes it. The outer
 * class and its empty nested Controls class both opt out of the PostSharp logging aspect through
 * LogAspect with AttributeExclude.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.AcceptanceQualityLimit
{
    [LoadForm("DORBEFEN_AccQualLmt", @"UI/Forms/Custom/QualityControl/AcceptanceQualityLimit/DORBEFEN_AcceptanceQualityLimitForm.xml", new string[] { "DORBEFEN_OAQL" },RequiredLicenceType.BasicPlanning,RequiredLicenceType.BasicProduction)]
    [LogAspect(AttributeExclude = true)]
    class AcceptanceQualityLimitForm : AbstractFormInitializer
    {
        public AcceptanceQualityLimitForm(SAPbouiCOM.Application application) : base(application)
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
                // Unfreezing in finally pairs with the Freeze(true) call, so a failed
                // initialization still leaves the form shown and no longer frozen.
                form.Freeze(false);
            }
        }

        [LogAspect(AttributeExclude = true)]
        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
