/*
 * Handles item events for forms whose FormTypeEx is "DORBEFEN_OlProd", which HandleEvent checks,
 * in the SAP Business One UI. Most handlers create a new document object through the UDO factory,
 * fill it from the form's current contents and act on it. The choose-from-list handler then writes
 * the document back to the form. Nothing about the document is kept between events. Link presses
 * open related forms, and pressing item "1" in add mode saves the document here instead of in the
 * form's own handling; both stop the default with SetBubbleEvent(false). Resizing goes through a
 * restore-adjust helper and then a resizer built from the form's XML layout.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentEventhandler : ApplicationItemEvent
    {
        public OrderlessProductionDocumentEventhandler()
        {
            // Both helpers are created here because OnFormResizeAfter dereferences them without a
            // null check.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is built from the process's current working directory, so it
            // resolves only if that directory holds the UI\Forms tree.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\OrderlessProductionDocument\OrderlessProductionDocumentForm.xml");
        }

        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The template link opens the template master data form for the template code read
                // from the form, and cancels the event so the default link action does not also
                // run.
                if (itemEvent.ItemUID == "lnkTcode")
                {
                    API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OlProd);
                    (document as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_OlProdTepl", document.U_TemplateCode, API.Core.ObjectTypes.OlProdTmpl);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ee)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    int load = 0;
                    // The "Load" user data source works as a countdown: while it is positive, each
                    // matrix load is cancelled and the value drops by one. For example, "2" blocks
                    // two loads and lets the third through. A non-numeric value fails TryParse,
                    // and an exception is swallowed below, so in both cases the load goes ahead.
                    if (int.TryParse(oForm.DataSources.UserDataSources.Item("Load").Value, out load) && load > 0)
                    {
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch (Exception ee)
                {

                }
            }
            catch (Exception ee)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                SAPbouiCOM.IChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
                // A cancelled choice leaves SelectedObjects null, and find mode is skipped so
                // search criteria are not overwritten by a document round-trip.
                if (CFL_Event.SelectedObjects != null && oForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    try
                    {
                        // The form stays frozen while the document is rebuilt and reloaded;
                        // finally unfreezes it even if loading throws.
                        oForm.Freeze(true);
                        API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OlProd);
                        if (CFL_Event.ChooseFromListUID == "DORBEFEN_OBOM")
                        {
                            (document as API.Core.UIUDOBean).LoadFromForm(oForm);
                            // Row is 1-based and document lines are 0-based, so the first selected
                            // BOM goes into the row the list was opened from.
                            document.Lines.SetCurrentLine(itemEvent.Row - 1);
                            document.Lines.U_BomCode = CFL_Event.SelectedObjects.GetValue("Code", 0);
                            // Appending a blank line when the last line is filled means each later
                            // selection is written into an empty last line.
                            document.Lines.SetCurrentLine(document.Lines.Count - 1);
                            if ((document.Lines as API.Documents.OrderlessProductionDocument.OrderlessProductionDocumentLines).IsRowFilled())
                                document.Lines.Add();
                            for (int i = 1; i < CFL_Event.SelectedObjects.Rows.Count; i++)
                            {
                                document.Lines.SetCurrentLine(document.Lines.Count - 1);
                                document.Lines.U_BomCode = CFL_Event.SelectedObjects.GetValue("Code", i);
                                document.Lines.Add();
                            }
                            (document as API.Core.UIUDOBean).LoadToForm(oForm);
                        }
                        else if (CFL_Event.ChooseFromListUID == "CFL_TMPL")
                        {
                            (document as API.Core.UIUDOBean).LoadFromForm(oForm);
                            // Only the first selected row is used for the template code.
                            document.U_TemplateCode = CFL_Event.SelectedObjects.GetValue("Code", 0);
                            (document as API.Core.UIUDOBean).LoadToForm(oForm);
                        }
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }



                }
            }
            catch (Exception ee)
            {
                throw;
            }
        }



        public override void OnMatrixLinkPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Row 0 is not a data line, so only real rows are looked up; column 0 of Row-1 is
                // the line clicked.
                if (itemEvent.Row > 0)
                {
                    API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OlProd);
                    (document as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    document.Lines.SetCurrentLine(itemEvent.Row - 1);
                    switch (itemEvent.ColUID)
                    {
                        case "icode":
                            // Lines of item type "H" open the bill of materials for the item and
                            // revision; other types open the standard item master data form.
                            if (document.Lines.U_ItemType == "H")
                                API.UI.FormOpener.OpenBillOfMaterials(document.Lines.U_ItemCode, document.Lines.U_RevCode);
                            else
                                CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", document.Lines.U_ItemCode);

                            SetBubbleEvent(false);
                            break;
                        case "pcode":
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", document.Lines.U_BomCode, API.Core.ObjectTypes.Bom);
                            SetBubbleEvent(false);
                            break;
                        case "rcode":
                            API.UI.FormOpener.OpenItemDetails(document.Lines.U_ItemCode);
                            SetBubbleEvent(false);
                            break;
                        case "rtcol":
                            API.UI.FormOpener.OpenBillOfMaterialsTechnology(document.Lines.U_ItemCode, document.Lines.U_RevCode);
                            SetBubbleEvent(false);
                            break;
                        case "morNum":
                            // The manufacturing order opens only when the line has a positive
                            // DocEntry, but the event is cancelled either way.
                            if (document.Lines.U_DocEntry > 0)
                                API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", document.Lines.U_DocEntry.ToString(), API.Core.ObjectTypes.ManufacturingOrder);
                            SetBubbleEvent(false);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ee)
            {
                throw;
            }
        }

        public override void OnClickBefore(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only item "1" in add mode is handled here; in every other mode the press follows
                // the form's default path.
                if (itemEvent.ItemUID == "1")
                {
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OlProd);
                        Form oForm = itemEvent.CurrentForm;
                        try
                        {
                            oForm.Freeze(true);
                            (document as API.Core.UIUDOBean).LoadFromForm(oForm, true);
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreating"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);

                            // The document is saved through the object API rather than by the
                            // form. If this throws, the catch below cancels the event and shows
                            // the error, so nothing is half-saved through the form.
                            document.Add();

                            // The mode changes to OK before a menu is activated, so the saved form
                            // is not treated as holding pending changes.
                            oForm.Mode = BoFormMode.fm_OK_MODE;

                            MenuItem menuFind = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1282");
                            MenuItem menuAdd = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1281");

                            // If menu 1282 is disabled, menu 1281 is activated and the form is
                            // forced back into add mode; otherwise menu 1282 is activated.
                            if (!menuFind.Enabled)
                            {
                                menuAdd.Activate();
                                oForm.Mode = BoFormMode.fm_ADD_MODE;
                            }
                            else
                            {
                                menuFind.Activate();
                            }

                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                            // The event is cancelled because the document was already added above;
                            // letting it through would run the form's own add as well.
                            SetBubbleEvent(false);

                        }
                        catch (Exception ee)
                        {
                            // On failure the event is cancelled with the exception text, which is
                            // also shown as an error on the status bar.
                            SetBubbleEvent(false, ee.Message);
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ee.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            oForm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Equals is called on the literal, so a null FormTypeEx returns false instead of
                // throwing.
                bool ret = "DORBEFEN_OlProd".Equals(itemEvent.FormTypeEx);
                return ret;
            }
            catch (Exception ee)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper's DisableEventAfterResize flag is set, the resize is ignored.
                // Otherwise the helper runs first, and the layout resizer runs only for visible
                // forms.
                if (!formRestoreAdjHelper.DisableEventAfterResize)
                {
                    var form = itemEvent.CurrentForm;
                    formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                    if (form.Visible)
                        formresizer.Resize(ref form);
                }
            }
            catch (Exception ee)
            {
                throw;
            }
        }


    }
}
