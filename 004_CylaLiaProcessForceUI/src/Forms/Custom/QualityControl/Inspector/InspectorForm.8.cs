/*
 * Prepares the Inspector form: InitializeForm freezes it, and the finally block makes it visible
 * and unfreezes it whether or not setup succeeded. Any exception raised during setup is caught
 * here. It is shown to the user as a localized status-bar error carrying the exception text and
 * registered with the shared error handler, so it does not reach the caller.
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
using CylaLia.ProcessForce.API.QualityControl.Inspector;
using CylaLia.Core.UI.Windows;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    /// <summary>
    /// Opens form type DORBEFEN_Inspector from the named XML layout, tied to menu DORBEFEN_46, only when
    /// both the Progress and Manufacturing licences are present.
    /// </summary>
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" },RequiredLicenceType.Progress,RequiredLicenceType.Manufacturing)]
    class InspectorForm : AbstractFormInitializer
    {
        public InspectorForm(SAPbouiCOM.Application application) : base(application) { }

        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing suspends redrawing while the form is changed, and it must be paired
                // with the Freeze(false) in finally or the form stays frozen.
                form.Freeze(true);
                
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(Messages.GetMessageLocalized("DORBEFEN_ProcessForceForm_FormInitError", new List<string>() { ex.Message }));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs even after a failure, so the user still gets the form; it is shown
                // while frozen and released for redraw last.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
