/*
 * Handles SAP Business One events for the print-parameters form. A resize relabels the form's
 * generate button with localized text. A key press opens the modules menu when Shift is held, or
 * else the custom menu when Ctrl is held. Both handlers first load the form from the same resource
 * XML.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.DataAccess.ODBC.Tables;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Database.Tables;
using CylaLia.ProcessForce.DataAccess.ODBC;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Events.EventArgument;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(String FormUID, ref PItemEvent itemEvent)
        {
            // The form is loaded from the resource XML on every resize.
            var form = Forms.LoadFromXml(Properties.Resources.PrintParameters);

            // Looks up the resized form identified by FormUID, so each open print-parameter form
            // is relabelled on its own resize.
            var oForm = ProcessForce.API.Application.SBO_Application.Forms.Item(FormUID);
            // If the item's Specific is not a Button, the as cast yields null and the caption
            // assignment throws.
            var btnSave = oForm.Items.Item("btGenerate").Specific as SAPbouiCOM.Button;
            btnSave.Caption = API.Localization.TextsFile.EventHandlers.PrintParameters.CreateReport;
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = Forms.LoadFromXml(Properties.Resources.PrintParameters);
            var isDown = Events.EventHandlerManager.GetShiftState(FormUID);
            // Shift is tested first, so with Shift and Ctrl both held only the modules menu opens.
            if (isDown)
            {
                EventHandlerManager.OnOpenModulesMenu(form);
                return;
            }
            var isCtrlDown = Events.EventHandlerManager.GetCtrlState(FormUID);
            if (isCtrlDown)
            {
                EventHandlerManager.OnOpenCustomMenu(form);
                return;
            }
        }
        /// <summary>
        /// This handler and the two print handlers below do nothing.
        /// </summary>
        public override void OnFormMenuHighLightAfter(String FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnPrintAfter(String FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnPrintDataAfter(String FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
