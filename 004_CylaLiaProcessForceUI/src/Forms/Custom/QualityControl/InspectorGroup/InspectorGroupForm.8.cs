/*
 * Prepares the Inspector Group form by freezing it during setup and always showing and unfreezing
 * it afterwards. A failure is reported on the status bar and registered with the error handler
 * rather than thrown to the caller.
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
using CylaLia.ProcessForce.API.QualityControl.InspectorGroup;
using CylaLia.Core.UI.Windows;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// Opens form type DORBEFEN_InspectorGrp from the named XML layout, tied to menu DORBEFEN_47, under
    /// the Progress and Manufacturing licences.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" },RequiredLicenceType.Progress,RequiredLicenceType.Manufacturing)]
    class InspectorGroupForm : AbstractFormInitializer
    {
        // The constructor only passes the SAP Business One application object to the base
        // initializer.
        public InspectorGroupForm(SAPbouiCOM.Application application) : base(application) { }

        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                
            }
            catch (Exception ex)
            {
                // The exception's message is the single substitution argument of the localized
                // error text.
                StatusBarTools.DisplayErrorMessage(Messages.GetMessageLocalized("DORBEFEN_ProcessForceForm_FormInitError", new List<string>() { ex.Message }));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                // Unfreezing comes after Visible is set, so the form is released for redraw once
                // it is already shown.
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
