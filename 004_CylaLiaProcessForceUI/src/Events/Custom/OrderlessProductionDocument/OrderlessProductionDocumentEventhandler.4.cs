/*
 * Handles item events for forms whose FormTypeEx is "DORBEFEN_OlProd", using HandleEvent as the
 * filter and the overridden callbacks for link presses, choose-from-list picks, matrix loads, the
 * add button and resizes. Most handlers build a fresh orderless production document through
 * UdoFactoryClass and fill it from the current form with LoadFromForm. They then either read its
 * values to open a related form, or change it and write it back with LoadToForm. In the
 * before-handlers, SetBubbleEvent(false) stops default processing after the custom action. Resize
 * handling shares formresizer and formRestoreAdjHelper, which the constructor creates.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using Framework = CylaLia.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentEventhandler : ApplicationItemEvent
    {
        /// <summary>
        /// Loads the resize layout before creating the restore helper; any exception from reading
        /// the layout XML escapes the constructor, so the handler is never created.
        /// </summary>
        public OrderlessProductionDocumentEventhandler()
        {
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process's current directory, so the layout XML must
                // sit under UI\Forms\Custom\OrderlessProductionDocument below the directory the
                // add-on runs in.
                this.formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\OrderlessProductionDocument\\OrderlessProductionDocumentForm.xml");
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Only presses on "lnkTcode" are handled: the template master data form opens for the
        /// template code currently on the form, and default processing is cancelled; presses on
        /// other items pass through unchanged.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "lnkTcode")
                {
                   
                    // An empty key gives a new document object whose content comes entirely from
                    // the following LoadFromForm call.
                    IOrderlessProductionDocument documennt =
                            (IOrderlessProductionDocument)UdoFactoryClass.CreateDocument
                            (String.Empty, ObjectTypes.OrderlessProduction);
                    documennt.LoadFromForm(itemEvent.CurrentForm);
                    FormOpener.OpenMasterDataForm("DORBEFEN_OlProdTepl", documennt.U_TemplateCode
                        , ObjectTypes.OrderlessProductionTemplate, false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The user data source "Load" acts as a countdown: while it parses as a positive integer,
        /// each matrix load is cancelled and the value is lowered by one. For example, "2" blocks
        /// the next two loads and leaves "0". A value that does not parse, or is zero or negative,
        /// lets the load run, and any exception while reading it is swallowed so the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    int val = 0;
                    if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out val) && val > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (val - 1).ToString();
                    }
                }
                catch
                {

                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                SAPbouiCOM.ChooseFromListEvent cflevent = itemEvent.CFL_Event;
                // A null selection (list closed without a pick) or find mode leaves the form
                // unchanged.
                if (cflevent.SelectedObjects == null || form.Mode == BoFormMode.fm_FIND_MODE)
                {
                    return;
                }
                try
                {

                    // The finally block unfreezes the form even when a branch returns early or an
                    // exception is thrown.
                    form.Freeze(true);

                    IOrderlessProductionDocument doc = (IOrderlessProductionDocument)UdoFactoryClass.CreateDocument(String.Empty
                        , ObjectTypes.OrderlessProduction);

                    if (cflevent.ChooseFromListUID == "DORBEFEN_OBOM")
                    {
                        doc.LoadFromForm(form);
                        // itemEvent.Row is 1-based while document lines are 0-based, so the first
                        // picked BOM code goes to the row that opened the list.
                        doc.Lines.SetCurrentLine(itemEvent.Row - 1);
                        doc.Lines.U_BomCode = cflevent.SelectedObjects.GetValue("Code", 0);
                        // The current line moves to the last line, and a blank line is added if
                        // that one is filled, so the remaining picks never overwrite existing
                        // rows.
                        doc.Lines.SetCurrentLine(doc.Lines.Count - 1);

                        if (((OrderlessProductionDocumentLines)doc.Lines).IsRowFilled())
                        {
                            doc.Lines.Add();
                        }

                        // Traced: three codes picked on row 2 of a three-row matrix with a filled
                        // last row. Row 2 gets code 0 and a blank row 4 is added; codes 1 and 2
                        // fill rows 4 and 5, and each pass adds a line, which leaves a blank row
                        // 6.
                        for (int i = 1; i < cflevent.SelectedObjects.Rows.Count; i++)
                        {
                            doc.Lines.SetCurrentLine(doc.Lines.Count - 1);
                            doc.Lines.U_BomCode = cflevent.SelectedObjects.GetValue("Code", i);
                            doc.Lines.Add();
                        }

                        doc.LoadToForm(form);
                        return;
                    }

                    // Only the first selected template code is used, even if several rows were
                    // picked.
                    if (cflevent.ChooseFromListUID == "CFL_TMPL")
                    {
                        doc.LoadFromForm(form);
                        doc.U_TemplateCode = cflevent.SelectedObjects.GetValue("Code", 0);
                        doc.LoadToForm(form);
                    }
                }
                finally
                {

                    form.Freeze(false);

                }
            }

            catch
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A row of zero or less has no document line behind it, so the event keeps its
                // default behaviour.
                if (itemEvent.Row <= 0)
                {
                    return;
                }

                IOrderlessProductionDocument documennt =
                    (IOrderlessProductionDocument)UdoFactoryClass.CreateDocument
                    (String.Empty, ObjectTypes.OrderlessProduction);
                documennt.LoadFromForm(itemEvent.CurrentForm);
                documennt.Lines.SetCurrentLine(itemEvent.Row - 1);

                // Each recognised column opens its own target form and cancels the default link;
                // columns not listed here keep the standard link behaviour.
                switch (itemEvent.ColUID)
                {
                    case "icode":
                        // Lines of type "H" open the bill of materials for the item code and
                        // revision; all other types open the standard item master data form.
                        if (documennt.Lines.U_ItemType == "H")
                        {
                            FormOpener.OpenBillOfMaterials(documennt.Lines.U_ItemCode, documennt.Lines.U_RevCode, false);
                        }
                        else
                        {
                            ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", documennt.Lines.U_ItemCode);
                        }
                        this.SetBubbleEvent(false);
                        break;

                    case "pcode":
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", documennt.Lines.U_BomCode
                            , ObjectTypes.BillOfMaterials, false);
                        this.SetBubbleEvent(false);
                        break;

                    case "rcode":
                        FormOpener.OpenItemDetails(documennt.Lines.U_ItemCode);
                        this.SetBubbleEvent(false);
                        break;

                    case "rtcol":
                        FormOpener.OpenBillOfMaterialsTechnology(documennt.Lines.U_ItemCode, documennt.Lines.U_RevCode);
                        this.SetBubbleEvent(false);
                        break;

                    case "morNum":
                        // A production order form opens only for a positive DocEntry, but the
                        // default link is cancelled either way.
                        if (documennt.Lines.U_DocEntry > 0)
                        {
                            FormOpener.OpenDocumentForm("DORBEFEN_6", documennt.Lines.U_DocEntry.ToString(), ObjectTypes.ProductionOrder);
                        }
                        this.SetBubbleEvent(false);
                        break;
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Replaces the standard add for button "1" in add mode: the document is built from
                // the form and added through the API instead of by the form itself.
                if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    IOrderlessProductionDocument doc = (IOrderlessProductionDocument)UdoFactoryClass.CreateDocument(String.Empty,
                        ObjectTypes.OrderlessProduction);
                    Form f = itemEvent.CurrentForm;
                    try
                    {
                        f.Freeze(true);
                        doc.LoadFromForm(f, true);
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreating"),
                            BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
                        doc.Add();
                        // After a successful add, the form goes to OK mode. If the menu held in
                        // menuUpdate is disabled, menuAdd is activated and the form returns to add
                        // mode; otherwise menuUpdate is activated.
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                        MenuItem menuAdd = ConnectionHolder.Application.Menus.Item("1281");
                        MenuItem menuUpdate = ConnectionHolder.Application.Menus.Item("1282");
                        if (!menuUpdate.Enabled)
                        {
                            menuAdd.Activate();
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_ADD_MODE;
                        }
                        else
                        {
                            menuUpdate.Activate();
                        }

                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreated"),
                            BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                        this.SetBubbleEvent(false);
                    }
                    catch (Exception ex)
                    {
                        this.SetBubbleEvent(false,ex.Message);
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        f.Freeze(false);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The comparison is exact and case-sensitive, so only that form type reaches the
                // handlers above.
                return "DORBEFEN_OlProd".Equals(itemEvent.FormTypeEx);
            }
            catch
            {
                throw;
            }

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper's DisableEventAfterResize is set, the resize is ignored
                // completely, including the helper's own processing.
                if(formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }
              
                Form f = itemEvent.CurrentForm;
                // The restore helper sees every handled resize, but the stored layout is applied
                // only when the form is visible.
                formRestoreAdjHelper.OnFormResize(f, ref itemEvent);
                if (f.Visible)
                {
                    formresizer.Resize(ref f);
                }
            }

            catch
            {
                throw;
            }
        }
    }
}
