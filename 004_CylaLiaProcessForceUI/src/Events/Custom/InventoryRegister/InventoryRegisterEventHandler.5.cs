/*
 * Handles item events for forms of type "DORBEFEN_InvReg". A "Load" user data source acts as a
 * countdown that cancels matrix load events. On form load, a resizer is built from default
 * dimensions read from the form's XML definition. If those dimensions cannot be read, it falls
 * back to a height of 500 and a width of 700.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;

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

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            IForm oForm = itemEvent.CurrentForm;
            try
            {
                // Each matrix load is cancelled while the counter is positive, and the counter
                // drops by one each time. For example, "2" blocks the next two loads. A bad value
                // or missing source is ignored and the load proceeds.
                var loadNextParameter = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (loadNextParameter > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (loadNextParameter - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }


        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // DEFAULT SIZE OF THE FORM
            try
            {
                int defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");
                int defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");
                // A zero from either lookup counts as unavailable, so both defaults are replaced
                // together.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    resizer = new RectangleResizer(500, 700);
                }
                else
                {
                    resizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                resizer = new RectangleResizer(500, 700);
            }

            // Set again after the resizer is replaced, so the next resize is treated as an initial
            // one.
            isInitResizing = true;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only an exact match on the form type selects this handler.
                return (itemEvent.FormTypeEx == "DORBEFEN_InvReg");
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
