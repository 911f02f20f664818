/*
 * Handles double-clicks on a manufacturing order form before the platform processes them. On the
 * attachments matrix's path column, it loads the form into a document object and selects the
 * clicked attachment line. If that line has a full path, it writes the document back to the form;
 * otherwise it sets a static flag on ManufacturingOrderForm. On the remarks box, it opens a
 * details form, passes the details of this click to it through FormDataHolder, copies in the
 * remark text and cancels the event.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory.UdoFactory;
using CylaLia.ProcessForce.API.Core.Interface;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using SAPbouiCOM;
using Form = System.Windows.Forms.Form;
using Item = SAPbouiCOM.Item;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Attchmts")
                {
                    if (itemEvent.ColUID == "fpathCol")
                    {
                        var Item = itemEvent.CurrentForm;

                        try
                        {
                            // Unfreezing happens in the finally block, so the form is redrawn even
                            // if loading the document throws.
                            Item.Freeze(true);
                            IManufacturingOrder moDoc;

                            moDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.ptManufacturingOrder) as IManufacturingOrder;
                            (moDoc as UIUDOBean).LoadFromForm(Item);
                            moDoc.Attachments.SetCurrentLine(itemEvent.Row - 1);
                            if (!string.IsNullOrEmpty(moDoc.Attachments.U_FullPath))
                            {
                                (moDoc as UIUDOBean).LoadToForm(Item);
                            }
                            else
                            {
                                ManufacturingOrderForm.IsFileDialogDisplayed = true;
                            }
                        }
                        finally
                        {
                            Item.Freeze(false);
                        }
                    }
                }
                else if (itemEvent.ItemUID == "remBox")
                {
                    string val = (itemEvent.CurrentForm.Items.Item("remBox").Specific as EditText).Value;
                    var dispatcher = FormDispatcher.Dispatch("DORBEFEN_Details");
                    string uniqueID = dispatcher.LoadForm().UniqueID;
                    // The resources and remark text are only set when the details form returned a
                    // unique ID.
                    if (!String.IsNullOrEmpty(uniqueID))
                    {
                        FormDataHolder.SetResource(uniqueID, "parentForm", itemEvent.FormUID);
                        FormDataHolder.SetResource(uniqueID, "itemUID", itemEvent.ItemUID);
                        FormDataHolder.SetResource(uniqueID, "row", itemEvent.Row);
                        FormDataHolder.SetResource(uniqueID, "columnUID", itemEvent.ColUID);
                        ConnectionHolder.Application.Forms.Item(uniqueID).DataSources.UserDataSources.Item("RemUDS").Value = val;
                    }

                    // Bubbling is cancelled whether or not the details form opened.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Rethrown unchanged, keeping the original stack trace.
                throw;
            }
        }
    }
}
