/*
 * Handles UI item events for the "DORBEFEN_InvReg" form. It sizes the form's resizer once the form
 * has loaded, and it holds back matrix loads while a "Load" counter in a user data source is
 * positive. The constructor sets the initial resize state, OnFormLoadAfter builds the resizer from
 * sizes read from the form XML, and HandleEvent limits the events to this form type.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    // Adding custom event for handling Inventory Registry Panel Form

    [EnableEvent("DORBEFEN_InvReg")]
    class InventoryRegisterEventHandler : ApplicationItemEvent { 
        public InventoryRegisterEventHandler() : base()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form SBOForm;
            try
            {
                SBOForm = itemEvent.CurrentForm;
                try
                {
                    // "Load" is read as an integer. If it is missing or not numeric, the exception
                    // is swallowed and the matrix load goes ahead normally.
                    int load = Convert.ToInt32(SBOForm.DataSources.UserDataSources.Item("Load").Value);
                    if (load> 0)
                    {
                        // While the counter is positive, the load is cancelled and the counter
                        // drops by one. A value of 2 skips the next two loads and lets the third
                        // one through.
                        SetBubbleEvent(false);
                        SBOForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch(Exception ex)
                {
                }
                
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    int height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");
                    int width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");
                    // If either size is zero, the XML gave no usable dimensions, so the resizer
                    // falls back to 500 by 700.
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
                    // Any failure while reading the XML also falls back to the 500 by 700 size.
                    resizer = new RectangleResizer(500, 700);
                }
               
                // Set again so the new resizer starts in the initial-resizing state, matching the
                // constructor.
                isInitResizing = true;
            }
            catch (Exception)
            {
                throw;
            }
        }


        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type "DORBEFEN_InvReg" are handled here, matching the EnableEvent
                // attribute.
                return itemEvent.FormTypeEx == "DORBEFEN_InvReg";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
