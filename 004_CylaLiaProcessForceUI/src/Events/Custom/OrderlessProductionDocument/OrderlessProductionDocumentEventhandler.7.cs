/*
 * Handles item events of the orderless production form by turning the form into a document object
 * and back. Most handlers create an empty document through UdoFactoryClass and fill it with
 * LoadFromForm. They then either change its header or lines and write it back with LoadToForm, or
 * open a related form using its values. When a handler does the work itself, it calls
 * SetBubbleEvent(false) so the client's default handling of that event does not also run. Resizing
 * uses a layout read from the form's XML file.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    /// <summary>
    /// Item events for the orderless production form; HandleEvent narrows the dispatch to the
    /// "DORBEFEN_OlProd" form type only.
    /// </summary>
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentEventhandler : ApplicationItemEvent
    {
        public OrderlessProductionDocumentEventhandler()
        {
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The XML path is built from Environment.CurrentDirectory when the handler is
            // constructed, so the layout file is found only if the process runs from the folder
            // that holds the UI\Forms tree.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\OrderlessProductionDocument\\OrderlessProductionDocumentForm.xml");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
           // Pressing the template link opens that template's master data form instead of running
           // the default link action. The template code is read from the form's current values,
           // which may not have been saved yet.
           if (itemEvent.ItemUID == "lnkTcode")
            {
                IOrderlessProductionDocument Template = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otProductionOrder) as IOrderlessProductionDocument;
                (Template as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                FormOpener.OpenMasterDataForm("DORBEFEN_OlProdTepl", Template.U_TemplateCode , ObjectTypes.otProductionOrderTemplate);
                                            
                SetBubbleEvent(false);
            }
            
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                // The "Load" user data source counts down matrix loads to cancel. A value of "2"
                // cancels the next two loads, leaving "1" and then "0". Text that does not parse,
                // zero and negative values let the load go ahead. Any error while reading the
                // source is ignored.
                int load = 0;
                if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out load))
                {
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
            }
            catch { };



        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
            // Without a selection there is nothing to apply.
            if (cfl_Event.SelectedObjects == null)
                return;

            // In find mode the form is not rebuilt from a document object.
            if (form.Mode != BoFormMode.fm_FIND_MODE)
            {
                try
                {
                    // Freezing stops redrawing while the form is read and rewritten; the finally
                    // block unfreezes it even if a step throws.
                    form.Freeze(true);
                    IOrderlessProductionDocument orderlessProductionDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otProductionOrder) as IOrderlessProductionDocument;
                    if (cfl_Event.ChooseFromListUID == "DORBEFEN_OBOM")
                    {
                        (orderlessProductionDocument as UIUDOBean).LoadFromForm(form);
                        orderlessProductionDocument.Lines.SetCurrentLine(itemEvent.Row - 1);
                        orderlessProductionDocument.Lines.U_BomCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                        orderlessProductionDocument.Lines.SetCurrentLine(orderlessProductionDocument.Lines.Count - 1);
                        // An unfilled last line is reused instead of adding another, so the loop
                        // writes its first extra code there.
                        if ((orderlessProductionDocument.Lines as OrderlessProductionDocumentLines).IsRowFilled())
                            orderlessProductionDocument.Lines.Add();

                        for (int i = 1; i < cfl_Event.SelectedObjects.Rows.Count; i++)
                        {
                            orderlessProductionDocument.Lines.SetCurrentLine(orderlessProductionDocument.Lines.Count - 1);
                            orderlessProductionDocument.Lines.U_BomCode = cfl_Event.SelectedObjects.GetValue("Code", i);
                            orderlessProductionDocument.Lines.Add();
                        }
                        (orderlessProductionDocument as UIUDOBean).LoadToForm(form);
                    }
                    else if (cfl_Event.ChooseFromListUID == "CFL_TMPL")
                    {
                        (orderlessProductionDocument as UIUDOBean).LoadFromForm(form);
                        // Choosing a template only replaces the header template code; the lines
                        // are left as they are.
                        orderlessProductionDocument.U_TemplateCode  = cfl_Event.SelectedObjects.GetValue("Code", 0);
                        (orderlessProductionDocument as UIUDOBean).LoadToForm(form);
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }

        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Row 0 or below is not a data row, so no line is read.
            if (itemEvent.Row > 0)
            {
                IOrderlessProductionDocument prodOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otProductionOrder) as IOrderlessProductionDocument;
                (prodOrder as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                prodOrder.Lines.SetCurrentLine(itemEvent.Row - 1);

                // Columns not listed here keep the client's default link behavior.
                switch (itemEvent.ColUID)
                {
                    case "icode":
                        // Items of type "H" open their bill of materials for the line's revision;
                        // any other type opens the standard item master data form.
                        if (prodOrder.Lines.U_ItemType == "H")
                        {
                            FormOpener.OpenBillOfMaterials(prodOrder.Lines.U_ItemCode, prodOrder.Lines.U_RevCode);
                        }
                        else
                            ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", prodOrder.Lines.U_ItemCode);
                        SetBubbleEvent(false);
                        break;
                    case "pcode":
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", prodOrder.Lines.U_BomCode, ObjectTypes.otItemMasterData);
                        SetBubbleEvent(false);
                        break;
                    case "rcode":
                        FormOpener.OpenItemDetails(prodOrder.Lines.U_ItemCode);
                        SetBubbleEvent(false);
                        break;
                    case "rtcol":
                        FormOpener.OpenBillOfMaterialsTechnology(prodOrder.Lines.U_ItemCode, prodOrder.Lines.U_RevCode);
                        SetBubbleEvent(false);
                        break;
                    case "morNum":
                         // A line without a positive DocEntry has no issue/receipt document to
                         // open, but the default link action is still cancelled.
                         if (prodOrder.Lines.U_DocEntry > 0)
                            FormOpener.OpenDocumentForm("DORBEFEN_6", prodOrder.Lines.U_DocEntry.ToString(), ObjectTypes.otProductionOrderIssueReceipt);
                        SetBubbleEvent(false);
                        break;
                }
                        
                
            }
        }
            
        
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only button "1" in add mode is taken over; in any other mode the button's default
            // processing runs.
            if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
            {

                IOrderlessProductionDocument orderlessPrdoductionDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otProductionOrder) as IOrderlessProductionDocument;
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    (orderlessPrdoductionDocument as UIUDOBean).LoadFromForm(form, true);
                    ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreating"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);

                    // The document is saved here, and the form is put in OK mode before a
                    // follow-up menu is activated. If menu 1282 is disabled, menu 1281 is
                    // activated instead and the form is set back to add mode.
                    orderlessPrdoductionDocument.Add();
                    form.Mode = BoFormMode.fm_OK_MODE;
                    MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1282");
                    MenuItem menuItemq = ConnectionHolder.Application.Menus.Item("1281");
                    if (!menuItem.Enabled)
                    {
                        menuItemq.Activate();
                        form.Mode = BoFormMode.fm_ADD_MODE;
                    }
                    else
                        menuItem.Activate();

                    ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    // Cancelling the bubble keeps the client from also running its own processing
                    // of the same button press.
                    SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                    // On failure the event is cancelled with the error text, and the same text is
                    // shown on the status bar.
                    SetBubbleEvent(false, ex.Message);
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                }
                finally
                {

                    form.Freeze(false);
                }
            
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events are routed here only when the form type matches exactly.
            return itemEvent.FormTypeEx == "DORBEFEN_OlProd";
        }
        

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper asks for resize events to be skipped, neither the helper nor the
            // layout is applied.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // Hidden forms are not laid out.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
    }
}
