/*
 * Handles item events for forms of type "DORBEFEN_InvReg", which are routed here only when
 * HandleEvent matches the form type. A counter kept in the form's "Load" user data source
 * suppresses matrix loads, and a resizer is built once the form has loaded. The constructor and
 * OnFormLoadAfter both set isInitResizing, so resizing starts again after each form load.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.Core.UI.Events.BeforeActions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.UI;
using CylaLia.Core.DI.MasterData.Udt;
using CylaLia.ProcessForce.API.UDT;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    class InventoryRegisterEventHandler : ApplicationItemEvent
    {
        public InventoryRegisterEventHandler() : base()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
        }
        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // Each positive counter value cancels one matrix load and is then decremented. For
                // example, "2" cancels two loads, and the third load goes through once the counter
                // reaches "0".
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }
        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The default size is read from the form's XML definition under the working
                // directory.
                var width = RectangleResizer.GetDefaultWidth(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");
                var height = RectangleResizer.GetDefaultHeight(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");
                // A zero in either dimension, or any exception, falls back to the fixed 500 and
                // 700 pair.
                if (height == 0 || width == 0)
                {
                    resizer = new RectangleResizer(500, 700);
                }
                else
                {
                    resizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                resizer = new RectangleResizer(500, 700);
            }


            isInitResizing = true;
        }
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are not handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
