/*
 * Initializes the Reason Group form between Freeze(true) and a finally block that always makes the
 * form visible and unfreezes it. Setup exceptions are caught, shown as a localized status-bar
 * message and registered with the error handler, so callers never see them.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.XML;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Actions;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using HelpersSBO = CylaLia.Core.UI.Helpers.SBO;
using CylaLia.Core;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.QualityControl.ReasonGroup;
using CylaLia.Core.UI.Windows;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// Opens form type DORBEFEN_ReasonGrp from the named XML layout, tied to menu DORBEFEN_45, only under
    /// the Progress and Manufacturing licences.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" },RequiredLicenceType.Progress,RequiredLicenceType.Manufacturing)]
    class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(SAPbouiCOM.Application application) : base(application) { }

        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // This is paired with Freeze(false) in finally, so redraws stay suspended only for
                // the span of setup.
                form.Freeze(true);
                
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(Messages.GetMessageLocalized("DORBEFEN_ProcessForceForm_FormInitError", new List<string>() { ex.Message }));
                // Registering the error happens after the user has already been told on the status
                // bar.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                // The form is unfrozen last, after being made visible, whatever happened in the
                // try block.
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
