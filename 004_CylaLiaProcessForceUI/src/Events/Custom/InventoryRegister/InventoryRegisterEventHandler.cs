/*
 * Handles SAP Business One UI events for the "DORBEFEN_InvReg" form type. It claims only events
 * from that form type and cancels matrix loads while a form-level "Load" counter is positive. On
 * form load it builds a resizer from sizes read from the form's XML definition. isInitResizing is
 * set true both at construction and after each form load.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Validators.Masks;
using CylaLia.Core.UI.Validators.Masks.Common;
using CylaLia.ProcessForce.API.Quiries;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using Application = SAPbouiCOM.Framework.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    class InventoryRegisterEventHandler : ApplicationItemEvent
    {
        public InventoryRegisterEventHandler() : base()
        {
            this.isInitResizing = true;
            this.validatingControls = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                int LoadingCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                // For example, a "Load" value of "2" cancels the next two matrix loads, leaving
                // "1" and then "0". If the data source is missing or its value can't be parsed,
                // the exception is swallowed and the load goes ahead.
                if (LoadingCount > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (LoadingCount - 1).ToString();
                }
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            int defaultWidth = 700;
            int defaultHeight = 500;
            try
            {
                defaultWidth = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");
                defaultHeight = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");

                // If either lookup returns zero, or anything throws, the resizer falls back to
                // RectangleResizer(500, 700). The 700/500 initial values never reach the resizer.
                if (defaultWidth == 0 || defaultHeight == 0)
                    resizer = new RectangleResizer(500, 700);
                else
                    resizer = new RectangleResizer(defaultWidth, defaultHeight);
            }
            catch (Exception ex) { resizer = new RectangleResizer(500, 700); }

            this.isInitResizing = true;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // String == is an exact, case-sensitive match, so only this form type is handled.
            return itemEvent.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}
