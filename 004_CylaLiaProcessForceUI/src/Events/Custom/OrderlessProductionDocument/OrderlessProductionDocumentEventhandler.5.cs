/*
 * Handles item events for the orderless production document form, whose form type HandleEvent
 * checks. Most handlers create an empty document through the factory and fill it from the current
 * form. They then either open a related form from its values or change them and write them back
 * with LoadToForm. Pressing item "1" in add mode adds the document here and cancels the default
 * action. The constructor builds a restore helper and a layout resizer, and only the resize
 * handler uses them.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Menus;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentEventhandler : ApplicationItemEvent
    {
        public OrderlessProductionDocumentEventhandler()
        {
            InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is built from the process working directory when the handler is
                // constructed. Any exception from FormResizeInfo is rethrown, so constructing the
                // handler then fails.
                this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\OrderlessProductionDocument\OrderlessProductionDocumentForm.xml");
            }
            catch (Exception e)
            {
                throw e;
            }
            
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The template link reads the template code from the form, including unsaved
                // values. Cancelling the bubble keeps the default link action from also running.
                if (itemEvent.ItemUID == "lnkTcode")
                {
                    IOrderlessProductionDocument Document = (IOrderlessProductionDocument)UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.OrderlessProductionDocument);
                    ((UIUDOBean)Document).LoadFromForm(itemEvent.CurrentForm);
                    FormOpener.OpenMasterDataForm("DORBEFEN_OlProdTepl", Document.U_TemplateCode, ProcessForce.API.Core.ObjectTypes.OrderlessProductionDocumentTemplate);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = (SAPbouiCOM.Form)itemEvent.CurrentForm;
                try
                {
                    int i = 0;
                    // "Load" holds a count of matrix loads to cancel. For example, "2" cancels
                    // this load and stores "1", the next load is cancelled and stores "0", and the
                    // third proceeds. A non-numeric value or a missing data source lets the load
                    // run, because the inner catch swallows the error.
                    if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out i) && i > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (i - 1).ToString();
                    }
                }
                catch { }
            }
            catch(Exception e)
            {
                throw e;
            }
            
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = (SAPbouiCOM.Form)itemEvent.CurrentForm;
                ChooseFromListEvent cflEvn = itemEvent.CFL_Event;
                // A cancelled selection returns no selected objects. Find mode is skipped so
                // search criteria are not overwritten.
                if (cflEvn.SelectedObjects == null) return;
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE) return;
                try
                {
                    // Freezing stops redraws while the form is reloaded. The finally block
                    // unfreezes it even if loading or writing fails.
                    form.Freeze(true);
                    IOrderlessProductionDocument Document = (IOrderlessProductionDocument)UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.OrderlessProductionDocument);
                    if (cflEvn.ChooseFromListUID == "DORBEFEN_OBOM")
                    {
                        ((UIUDOBean)Document).LoadFromForm(form);
                        Document.Lines.SetCurrentLine(itemEvent.Row - 1);
                        Document.Lines.U_BomCode = cflEvn.SelectedObjects.GetValue("Code", 0);
                        // If the last line already holds data, a new line is appended so further
                        // selections never overwrite it.
                        Document.Lines.SetCurrentLine(Document.Lines.Count - 1);
                        if (((ChildBeans)Document.Lines).IsRowFilled())
                            Document.Lines.Add();

                        // Selections from index 1 onward each go into the current last line, with
                        // a line appended after each. With three codes chosen, the first lands in
                        // the clicked row and the second and third in new lines at the end.
                        for (int i = 1; i < cflEvn.SelectedObjects.Rows.Count; i++)
                        {
                            Document.Lines.SetCurrentLine(Document.Lines.Count - 1);
                            Document.Lines.U_BomCode = cflEvn.SelectedObjects.GetValue("Code", i);
                            Document.Lines.Add();
                        }
                        ((UIUDOBean)Document).LoadToForm(form);
                    }
                    else if (cflEvn.ChooseFromListUID == "CFL_TMPL")
                    {
                        ((UIUDOBean)Document).LoadFromForm(form);
                        // Only the first selected template code is used, even if several rows were
                        // chosen.
                        Document.U_TemplateCode = cflEvn.SelectedObjects.GetValue("Code", 0);
                        ((UIUDOBean)Document).LoadToForm(form);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Row must be positive before the 1-based row is turned into a line index with Row
                // - 1.
                if (itemEvent.Row > 0)
                {
                    IOrderlessProductionDocument Document = (IOrderlessProductionDocument)UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.OrderlessProductionDocument);
                    ((UIUDOBean)Document).LoadFromForm(itemEvent.CurrentForm);
                    Document.Lines.SetCurrentLine(itemEvent.Row - 1);
                    switch (itemEvent.ColUID)
                    {
                        case "icode":
                            // Item type "H" opens the bill of materials for the line's item and
                            // revision. Any other type opens the standard item master data form.
                            if (Document.Lines.U_ItemType == "H")
                                FormOpener.OpenBillOfMaterials(Document.Lines.U_ItemCode, Document.Lines.U_RevCode);
                            else
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", Document.Lines.U_ItemCode);
                            SetBubbleEvent(false);
                            break;
                        case "pcode":
                            FormOpener.OpenMasterDataForm("DORBEFEN_2", Document.Lines.U_BomCode, ProcessForce.API.Core.ObjectTypes.BillOfMaterials);
                            SetBubbleEvent(false);
                            break;
                        case "rcode":
                            FormOpener.OpenItemDetails(Document.Lines.U_ItemCode);
                            SetBubbleEvent(false);
                            break;
                        case "rtcol":
                            FormOpener.OpenBillOfMaterialsTechnology(Document.Lines.U_ItemCode, Document.Lines.U_RevCode);
                            SetBubbleEvent(false);
                            break;
                        case "morNum":
                            // The manufacturing order opens only when the line has a positive
                            // DocEntry. The bubble is cancelled either way, so the default link
                            // action does not run.
                            if (Document.Lines.U_DocEntry > 0)
                                FormOpener.OpenDocumentForm("DORBEFEN_6", Document.Lines.U_DocEntry.ToString(), API.Core.ObjectTypes.ManufacturingOrder);
                            SetBubbleEvent(false);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the press of item "1" in add mode is taken over. In other modes the default
                // handling runs.
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    IOrderlessProductionDocument Document = (IOrderlessProductionDocument)UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.OrderlessProductionDocument);
                    SAPbouiCOM.Form form = (SAPbouiCOM.Form)itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        ((UIUDOBean)Document).LoadFromForm(form, true);
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreating"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
                        // The add runs inside the freeze. Once it succeeds, the form is set to OK
                        // mode before any menu is activated.
                        Document.Add();
                        form.Mode = BoFormMode.fm_OK_MODE;
                        MenuItem mni = ConnectionHolder.Application.Menus.Item(1282 + "");
                        MenuItem mniAdd = ConnectionHolder.Application.Menus.Item(1281 + "");
                        // If menu 1282 is disabled, menu 1281 is activated and the form goes back
                        // to add mode. Otherwise menu 1282 is activated.
                        if (!mni.Enabled)
                        {
                            mniAdd.Activate();
                            form.Mode = BoFormMode.fm_ADD_MODE;
                        }
                        else mni.Activate();
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                        SetBubbleEvent(false);
                    }
                    catch (Exception e)
                    {
                        // A failure in loading or adding is not rethrown. It cancels the default
                        // press with the message and shows it in red on the status bar.
                        SetBubbleEvent(false, e.Message);
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for the exact form type matched by the EnableEvent attribute.
                // Other forms get false.
                return "DORBEFEN_OlProd".Equals(itemEvent.FormTypeEx);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper's flag is set, the resize event is ignored completely,
                // including the helper's own processing.
                if (this.formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                SAPbouiCOM.Form form = (SAPbouiCOM.Form)itemEvent.CurrentForm;
                this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                // The XML-based layout is applied only to a visible form. The helper still sees
                // resizes of hidden forms.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
