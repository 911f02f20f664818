/*
 * Handles SAP Business One data events for forms whose extended type equals "DORBEFEN_PrtParams";
 * HandleEvent selects those forms, and only the add-before event does any work.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Exceptions;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public PrintParamsDataEventHandler() : base()
        {
        }

        /// <summary>
        /// The try wraps only the freeze call, so an error while freezing is the one case that
        /// shows the message and passes false to SetBubbleEvent.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs on both paths, so the form is never left frozen.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// These overrides are empty, so those events pass through unchanged.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match, so any other form type is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
