/*
 * Handles item events for a print-parameters form, each override doing its own step and then
 * always deferring to the base handler. Key-down on the line-count field keeps that field at 1 or
 * more. The other overrides only forward to the base class.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public PrintParamsEventHandler() : base()
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Looks up the form by FormUID before the base press handling runs.
            CuteFormController.FindForm(FormUID);
            base.OnItemPressedBefore(FormUID, ref itemEvent);
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "txtcPPPLnCn")
            {
                // Prefixing "0" lets an empty field parse as 0 instead of throwing, so a blank
                // count is raised to 1. A non-numeric entry is also reset to 1.
                string countText = "0" + AppInstance.MainFormController.SBOForm.Item(itemEvent.ItemUID).Specific.Value;
                int lineCount;
                // For example, "3" becomes "03" and is kept as 3, while "-5" becomes "0-5", fails
                // to parse and is reset.
                if (!int.TryParse(countText, out lineCount) || lineCount < 1)
                {
                    AppInstance.MainFormController.SBOForm.Item(itemEvent.ItemUID).Specific.Value = 1;
                }
            }

            base.OnKeyDownBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// These overrides add nothing and leave the base behaviour in place.
        /// </summary>
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGotFocusBefore(FormUID, ref itemEvent);
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusBefore(FormUID, ref itemEvent);
        }
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);
        }
    }
}
