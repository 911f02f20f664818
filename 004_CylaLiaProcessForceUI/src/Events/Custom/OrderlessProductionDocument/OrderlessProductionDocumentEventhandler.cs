/*
 * Handles UI item events for forms of type "DORBEFEN_OlProd", the orderless production document.
 * It opens related forms from link buttons and matrix links, fills BOM and template codes from
 * choose-from-list picks, adds the document when item "1" is pressed in add mode, and lays the
 * form out on resize. Most handlers follow the same path: create an empty document from the
 * factory, copy the form's values into it with LoadFromForm, then read or change it, writing
 * changes back with LoadToForm. SetBubbleEvent(false) cancels the platform's default handling once
 * the handler has done the work itself.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentEventhandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the layout info and the restore helper that OnFormResizeAfter relies on, so both
        /// exist before any resize event reaches this handler.
        /// </summary>
        public OrderlessProductionDocumentEventhandler()
        {
            InitializeFormResizeInfo();

            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process's current directory, so the file must
            // sit under UI\Forms\Custom\OrderlessProductionDocument relative to it.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\OrderlessProductionDocument\\OrderlessProductionDocumentForm.xml");
        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The document is loaded from the form only to read its template code, which is used
            // to open the template master data form in place of the default link behaviour.
            if (itemEvent.ItemUID == "lnkTcode")
            {
                API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument document =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        ProcessForce.API.Core.ObjectTypes.DORBEFEN_OBJ_OLPROD);
                (document as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_OlProdTepl", document.U_TemplateCode, ProcessForce.API.Core.ObjectTypes.DORBEFEN_OBJ_OLPRODTEPL, false);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            try
            {
                int n = 0;
                // The "Load" user data source works as a countdown of matrix loads to cancel.
                // While it parses to a positive number, each load is cancelled and the value is
                // lowered by one, so a value of 2 blocks the next two loads. After that, or for a
                // non-numeric value, loads run normally, and any exception from reading the source
                // is swallowed so the load still proceeds.
                if (int.TryParse(oForm.DataSources.UserDataSources.Item("Load").Value, out n) && n > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (n-1).ToString();
                }
            }
            catch { }
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            ChooseFromListEvent chEvent = itemEvent.CFL_Event;
            // Nothing is changed when no objects were selected or the form is in find mode, so
            // search criteria are left untouched.
            if (chEvent.SelectedObjects == null) return;
            if (oForm.Mode == BoFormMode.fm_FIND_MODE) return;
            try
            {
                // Freezing stops redraws while the form is read and rewritten; the finally block
                // unfreezes it even if loading fails.
                oForm.Freeze(true);
                API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument document =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        ProcessForce.API.Core.ObjectTypes.DORBEFEN_OBJ_OLPROD);
                if (chEvent.ChooseFromListUID == "DORBEFEN_OBOM")
                {
                    (document as API.Core.UIUDOBean).LoadFromForm(oForm);
                    // Matrix rows are 1-based and document lines are 0-based, so clicked row 3
                    // maps to line index 2, which receives the first selected BOM code.
                    document.Lines.SetCurrentLine(itemEvent.Row - 1);
                    document.Lines.U_BomCode = chEvent.SelectedObjects.GetValue("Code",0);

                    // If the last line already holds data, an empty line is appended so further
                    // picks do not overwrite existing rows.
                    document.Lines.SetCurrentLine(document.Lines.Count - 1);
                    if ((document.Lines as API.Documents.OrderlessProductionDocument.OrderlessProductionDocumentLines).IsRowFilled()) document.Lines.Add();

                    // Picks from index 1 onward are each written to the current last line, and
                    // then Add is called, so with three picks the clicked row gets the first and
                    // the next two fill successive last lines.
                    for(int i = 1; i < chEvent.SelectedObjects.Rows.Count; i++)
                    {
                        document.Lines.SetCurrentLine(document.Lines.Count - 1);
                        document.Lines.U_BomCode = chEvent.SelectedObjects.GetValue("Code",i);
                        document.Lines.Add();
                    }
                    (document as API.Core.UIUDOBean).LoadToForm(oForm);
                }
                else if (chEvent.ChooseFromListUID == "CFL_TMPL")
                {
                    (document as API.Core.UIUDOBean).LoadFromForm(oForm);
                    // Only the first selected template code is used, even if several were chosen.
                    document.U_TemplateCode = chEvent.SelectedObjects.GetValue("Code", 0);
                    (document as API.Core.UIUDOBean).LoadToForm(oForm);
                }
            }
            finally
            {
                oForm.Freeze(false);
            }
        }


        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Rows of 0 or less are skipped, so no line is selected from them and the default link
            // handling runs.
            if (itemEvent.Row > 0)
            {
                API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument document =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        ProcessForce.API.Core.ObjectTypes.DORBEFEN_OBJ_OLPROD);
                (document as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                document.Lines.SetCurrentLine(itemEvent.Row - 1);
                switch (itemEvent.ColUID)
                {
                    case "icode":
                        // Lines of item type "H" open the bill of materials for the item and
                        // revision, and all other types open the standard item master form.
                        if (document.Lines.U_ItemType == "H")
                        {
                            API.UI.FormOpener.OpenBillOfMaterials(document.Lines.U_ItemCode,
                                document.Lines.U_RevCode, false);
                        }
                        else
                        {
                            ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Items,
                                "", document.Lines.U_ItemCode);
                        }
                          
                        SetBubbleEvent(false);
                        break;
                    case "pcode":
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", document.Lines.U_BomCode,
                            API.Core.ObjectTypes.DORBEFEN_OBJ_OBOM, false);
                        SetBubbleEvent(false);
                        break;
                    case "rcode":
                        API.UI.FormOpener.OpenItemDetails(document.Lines.U_ItemCode);
                        SetBubbleEvent(false);
                        break;
                    case "rtcol":
                        API.UI.FormOpener.OpenBillOfMaterialsTechnology(document.Lines.U_ItemCode,
                            document.Lines.U_RevCode);
                        SetBubbleEvent(false);
                        break;
                    case "morNum":
                        // The manufacturing order form opens only when the line has a positive
                        // DocEntry, but the default link is cancelled in both cases.
                        if (document.Lines.U_DocEntry > 0)
                        {
                            API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", document.Lines.U_DocEntry.ToString(),
                                ProcessForce.API.Core.ObjectTypes.DORBEFEN_OBJ_MOR);
                        }
                        SetBubbleEvent(false);
                        break;

                }
            }
        }

        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Pressing item "1" in add mode is taken over here: the handler adds the document
            // itself and then cancels the platform's own add.
            if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
            {
                API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument document =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        ProcessForce.API.Core.ObjectTypes.DORBEFEN_OBJ_OLPROD);
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    (document as API.Core.UIUDOBean).LoadFromForm(oForm, true);
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreating"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);
                    // If Add throws, the catch block reports the message, and the steps that
                    // follow it are skipped.
                    document.Add();
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                    SAPbouiCOM.MenuItem menowanie = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1282");
                    SAPbouiCOM.MenuItem menowaniePusty = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1281");
                    // After the add, menu "1282" is activated if it is enabled. Otherwise menu
                    // "1281" is activated and the form is put back into add mode.
                    if (!menowanie.Enabled)
                    {
                        menowaniePusty.Activate();
                        oForm.Mode = BoFormMode.fm_ADD_MODE;
                    }
                    else menowanie.Activate();

                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    SetBubbleEvent(false);
                }
                catch (Exception exc)
                {
                    // On failure, bubbling is cancelled with the exception message, which is also
                    // shown as an error in the status bar.
                    this.SetBubbleEvent(false, exc.Message);
                    ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only forms of type "DORBEFEN_OlProd" are routed to this handler.
            return "DORBEFEN_OlProd".Equals(itemEvent.FormTypeEx);
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // While the restore helper sets this flag, the resize event is ignored completely.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;
                
            var oForm = itemEvent.CurrentForm;

            formRestoreAdjHelper.OnFormResize(oForm, ref itemEvent);
            // The stored layout is applied only to a visible form, although the restore helper has
            // already processed the event.
            if (oForm.Visible)
                formresizer.Resize(ref oForm);
        }
    }
}
