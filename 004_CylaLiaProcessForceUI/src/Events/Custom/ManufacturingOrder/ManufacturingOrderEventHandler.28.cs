/*
 * Handles item events for the manufacturing order form named in the EnableEvent attribute, in this
 * part of a partial class. Double-clicks are caught before the application handles them and routed
 * by item. The attachments matrix goes to a shared attachments helper. The remarks box opens a
 * details form that gets the current remark and a record of where it came from. A separate helper
 * refreshes the form on a background task by sending a keypress and activating a menu.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Model.Custom.ManufacturingOrders;
using CylaLia.ProcessForce.UI.Common.Reports;
using CylaLia.ProcessForce.UI.Events.AddIn;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.AddIn;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Forms.Helpers;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CylaLia.ProcessForce.UI.Forms.SubForms.Add;
using CylaLia.ProcessForce.UI.Forms.SubForms.View;
using CylaLia.ProcessForce.UI.Proxies.Custom.ManufacturingOrder;
using CylaLia.Core.UI.Forms.Integration;
using CylaLia.ProcessForce.UI.Forms.SubForms;
using System.Threading;
using CylaLia.Core.DI.Documents;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent

    {
        private static void RefreshFormFromMenu()

        {
            // The task is started but not awaited, so the caller returns at once and the TAB key
            // and menu activation follow about 100 ms later.
            var t = new Task(() =>
            {
                try
                {
                    Thread.Sleep(100);
                    ConnectionHolder.Application.SendKeys("{TAB}");
                    ConnectionHolder.Application.Menus.Item($"1304").Activate();
                }
                catch (Exception ex)
                {
                    // Failures show up only as a status bar error and are not rethrown to the
                    // caller.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                        BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                }
            });
            t.Start();
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Attchmts")
                {
                    // The helper gets the matrix id, the file path column and the columns it
                    // fills, and reports back through two out flags.
                    Attachments.AttachmentsMatrixOnDoubleClickBefore("Attchmts", "fpathCol", new List<string>()
                    {
                        "pathCol",
                        "fileCol",
                        "dateCol"
                    }, ObjectTypes.ManufacturingOrder,
                        itemEvent, out var isFileDialogDisplayed, out var setEventBubbleFalse);
                    // Set through the form type, so this flag is shared state rather than tied to
                    // one form instance.
                    ManufacturingOrderForm.IsFileDialogDisplayed = isFileDialogDisplayed;
                    if (setEventBubbleFalse)
                    {
                        SetBubbleEvent(false);
                    }
                }
                else if (itemEvent.ItemUID == "remBox")
                {
                    string rem = ((EditText) (itemEvent.CurrentForm.Items.Item("remBox").Specific)).Value;
                    string newFormUID = FormDispatcher.Dispatch("DORBEFEN_Details").LoadForm().UniqueID;
                    if (!string.IsNullOrEmpty(newFormUID))
                    {
                        // These resources are keyed by the new form's UID and record the source
                        // form, item, row and column for code that works with the details form.
                        FormDataHolder.SetResource(newFormUID,"parentForm",itemEvent.FormUID);
                        FormDataHolder.SetResource(newFormUID,"itemUID",itemEvent.ItemUID);
                        FormDataHolder.SetResource(newFormUID,"row", itemEvent.Row);
                        FormDataHolder.SetResource(newFormUID,"columnUID", itemEvent.ColUID);
                        ConnectionHolder.Application.Forms.Item(newFormUID).DataSources.UserDataSources.Item("RemUDS").Value = rem;
                    }
                    // Bubbling is cancelled even when no details form UID came back, so the
                    // default double-click never runs on the remarks box.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


    }
}
