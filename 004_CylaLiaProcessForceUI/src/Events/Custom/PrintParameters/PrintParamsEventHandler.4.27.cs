/*
 * Clears the shared EventHandler.ShowPrintParams flag when the print-parameters form is
 * deactivated, closed, resized, gets a key press or has a menu highlighted. Each handler runs in
 * the before phase and leaves the flag unchanged unless the active form's type is
 * CT_FORM_PF_PRINT_PARAMS.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Menus;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.API.Other;
using CylaLia.ProcessForce.UI.Formatting;
using CylaLia.ProcessForce.API.Logic.Common.Events;
using CylaLia.ProcessForce.API.Logic.Common.Errors;
using CylaLia.ProcessForce.API.Logic.Common;
using SAPbobsCOM;
using CylaLia.BaseLayer;
using Unity;
using CylaLia.ProcessForce.API.Logic.Printing;
using CylaLia.ProcessForce.UI.Events.PrintParameters;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of the overrides reads or changes FormUID or itemEvent.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {          
            // The check looks at whichever form is active in the application, not at the form
            // named by FormUID.
            if (false == Application.SBO_Application.Forms.ActiveForm.TypeEx.Equals("CT_FORM_PF_PRINT_PARAMS"))
                return;

            // This class only ever sets the flag to false.
            EventHandler.ShowPrintParams = false;
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (false == Application.SBO_Application.Forms.ActiveForm.TypeEx.Equals("CT_FORM_PF_PRINT_PARAMS"))
                return;

            EventHandler.ShowPrintParams = false;
        }
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (false == Application.SBO_Application.Forms.ActiveForm.TypeEx.Equals("CT_FORM_PF_PRINT_PARAMS"))
                return;

            EventHandler.ShowPrintParams = false;
        }
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (false == Application.SBO_Application.Forms.ActiveForm.TypeEx.Equals("CT_FORM_PF_PRINT_PARAMS"))
                return;

            EventHandler.ShowPrintParams = false;
        }
        /// <summary>
        /// Uses the same active-form check and reset as the other four handlers.
        /// </summary>
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {

            if (false == Application.SBO_Application.Forms.ActiveForm.TypeEx.Equals("CT_FORM_PF_PRINT_PARAMS"))
                return;

            EventHandler.ShowPrintParams = false;
        }
    }
}
