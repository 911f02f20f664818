/*
 * Handles item events of "DORBEFEN_InvReg" forms. On form load it builds a RectangleResizer from
 * the default height and width read from the form's XML definition, and falls back to 500 and 700.
 * Before a matrix load it reads the form's "Load" user data source as a counter and cancels one
 * matrix load for each unit, counting it down.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    class InventoryRegisterEventHandler : ApplicationItemEvent
    {
        public InventoryRegisterEventHandler()
            : base()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // Example: a value of "1" cancels this matrix load and stores "0", so the next
                // load goes ahead. A missing or non-numeric source throws, and the empty catch
                // lets the event proceed.
                int old = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (old > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (old - 1).ToString();
                }
            }
            catch (Exception)
            {
            }

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both reads use the same XML file and prefix, relative to the current working
                // directory.
                var defaultHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");
                var defaultWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");
                // If either size comes back as 0, both values are replaced by 500 and 700.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    resizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(500, 700);
                }
                else
                    resizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(defaultHeight, defaultWidth);

            }
            catch (Exception)
            {
                // Any failure while reading the XML gives the same 500 and 700 fallback.
                resizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(500, 700);
            }
            // Set again here so the new resizer is treated as starting its initial resize.
            isInitResizing = true;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
