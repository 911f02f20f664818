/*
 * Handles SAP Business One item events for the orderless production form. It opens related forms
 * from link buttons and matrix link columns, fills BOM and template codes from choose-from-list
 * picks, adds the document when item "1" is clicked in add mode, and re-lays out the form after a
 * resize. Most handlers build a fresh orderless production document from the factory and load it
 * from the form's current values. Some then change it and write it back with LoadToForm. The
 * resize info and restore helper are created once in the constructor and shared by later resize
 * events, and SetBubbleEvent(false) stops the default handling once a handler has done the work
 * itself.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Objects;
using CylaLia.ProcessForce.API.Documents.OrderlessProduction;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Tools.Helper;
using CylaLia.ProcessForce.UI.Enums;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Tools;
using Application = CylaLia.Core.Connection.ConnectionHolder;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]

    class OrderlessProductionDocumentEventhandler : ApplicationItemEvent
    {

        /// <summary>
        /// Creates the resize layout and the restore helper that OnFormResizeAfter uses; if the
        /// layout cannot be built, the exception escapes and no handler is created.
        /// </summary>
        public OrderlessProductionDocumentEventhandler()
            : base()
        {

            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The XML path is built from Environment.CurrentDirectory, so finding the layout
                // depends on the process working directory rather than on where the assembly
                // lives.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\OrderlessProductionDocument\OrderlessProductionDocumentForm.xml");
            }
            catch
            {
                // A bare throw rethrows with the original stack trace; this try/catch adds no
                // handling, and the same holds for the others in this class.
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The whole form is loaded into a document only to read U_TemplateCode, which then
                // opens the template master data form in place of the link's default behaviour.
                if (itemEvent.ItemUID == "lnkTcode")
                {
                    var doc = ((IOrderlessProductionDocument)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otUdoPrOrderless));
                    var document = doc as UIUDOBean;
                    document.LoadFromForm(itemEvent.CurrentForm);
                    FormOpener.OpenMasterDataForm("DORBEFEN_OlProdTepl", doc.U_TemplateCode, ObjectTypes.otUdoPrOrderlessTemplate);
                    SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                Form form = itemEvent.CurrentForm;
                try
                {
                    int i = 0;
                    // The "Load" user data source works as a countdown: while it parses to a
                    // positive number, each matrix load is cancelled and the value drops by one.
                    // For example, "2" suppresses the next two loads, going to "1" and then "0". A
                    // value that is zero or not a number lets the load go ahead.
                    if (Int32.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out i) && i > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (i - 1).ToString();
                    }

                }
                catch { }
            }
            catch
            {
                throw;
            }
        }


        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            try
            {
                form = itemEvent.CurrentForm;
                var oCFLEvent = itemEvent.CFL_Event;
                // If nothing was picked, or the form is in find mode, the handler returns without
                // touching the form.
                if (oCFLEvent.SelectedObjects == null)
                    return;
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                    return;
                try
                {
                    // Freezing stops the form from redrawing while it is rewritten, and the
                    // finally block unfreezes it even if loading or writing fails.
                    form.Freeze(true);
                    IOrderlessProductionDocument doc = (IOrderlessProductionDocument)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otUdoPrOrderless);
                    if (oCFLEvent.ChooseFromListUID == "DORBEFEN_OBOM")
                    {
                        var document = doc as UIUDOBean;
                        document.LoadFromForm(form);

                        // Matrix rows are 1-based and document lines are 0-based, so a pick made
                        // on row 3 writes the first BOM code into line index 2.
                        doc.Lines.SetCurrentLine(itemEvent.Row - 1);
                        doc.Lines.U_BomCode = oCFLEvent.SelectedObjects.GetValue("Code", 0);
                        // If the last line is already filled, a line is added after it so the
                        // remaining picks have somewhere to go.
                        doc.Lines.SetCurrentLine(doc.Lines.Count - 1);
                        if ((doc.Lines as OrderlessProductionDocumentLines).IsRowFilled())
                            doc.Lines.Add();
                        for (int i = 1; i < oCFLEvent.SelectedObjects.Rows.Count; i++)
                        {
                            doc.Lines.SetCurrentLine(doc.Lines.Count - 1);

                            doc.Lines.U_BomCode = oCFLEvent.SelectedObjects.GetValue("Code", i);
                            doc.Lines.Add();

                        }
                        // Writing the document back once shows all the line changes together.
                        document.LoadToForm(form);
                    }
                    else if (oCFLEvent.ChooseFromListUID == "CFL_TMPL")
                    {
                        var document = doc as UIUDOBean;
                        document.LoadFromForm(form);
                        // A template pick replaces only the header template code; the lines are
                        // left as loaded.
                        doc.U_TemplateCode = oCFLEvent.SelectedObjects.GetValue("Code", 0);
                        document.LoadToForm(form);
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch { throw; }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Row 0 and below are ignored. Otherwise the clicked row picks document line Row -
                // 1, and the column decides which form opens.
                if (itemEvent.Row > 0)
                {
                    var doc = ((IOrderlessProductionDocument)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otUdoPrOrderless));
                    var document = doc as UIUDOBean;
                    document.LoadFromForm(itemEvent.CurrentForm);
                    doc.Lines.SetCurrentLine(itemEvent.Row - 1);
                    switch (itemEvent.ColUID)
                    {
                        case "icode":

                            // Lines whose U_ItemType is "H" open the bill of materials for the
                            // item and revision; any other type opens the standard items form.
                            if (doc.Lines.U_ItemType == "H")
                                FormOpener.OpenBillOfMaterials(doc.Lines.U_ItemCode, doc.Lines.U_RevCode);
                            else
                                Application.Application.OpenForm(BoFormObjectEnum.fo_Items, "", doc.Lines.U_ItemCode);
                            SetBubbleEvent(false);
                            break;
                        case "pcode":
                            FormOpener.OpenMasterDataForm("DORBEFEN_2", doc.Lines.U_BomCode, ObjectTypes.otUDO_PRBom);
                            SetBubbleEvent(false);
                            break;
                        case "rcode":
                            FormOpener.OpenItemDetails(doc.Lines.U_ItemCode);
                            SetBubbleEvent(false);
                            break;
                        case "rtcol":
                            FormOpener.OpenBillOfMaterialsTechnology(doc.Lines.U_ItemCode, doc.Lines.U_RevCode);
                            SetBubbleEvent(false);
                            break;
                        case "morNum":
                            // The production document opens only when U_DocEntry is positive, but
                            // the bubble is stopped either way, so the default link never fires
                            // for this column.
                            if (doc.Lines.U_DocEntry > 0)
                                FormOpener.OpenDocumentForm("DORBEFEN_6", doc.Lines.U_DocEntry.ToString(), ObjectTypes.otUDO_PrDocument);
                            SetBubbleEvent(false);
                            break;
                    }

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
                // Only item "1" in add mode is handled here; in other modes the click follows its
                // default path.
                if (itemEvent.ItemUID == "1" && (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE))
                {
                    var doc = ((IOrderlessProductionDocument)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otUdoPrOrderless));
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        var document = doc as UIUDOBean;
                        document.LoadFromForm(form, true);
                        Application.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreating"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_None);

                        // The document is added through the API from the loaded form values, and
                        // SetBubbleEvent(false) further down keeps the form from running its own
                        // add as well.
                        doc.Add();

                        // After a successful add, menu 1282 is activated if it is enabled;
                        // otherwise menu 1281 is activated and the form is put back into add mode.
                        form.Mode = BoFormMode.fm_OK_MODE;
                        var m1282 = Application.Application.Menus.Item("1282");
                        var m1281 = Application.Application.Menus.Item("1281");
                        if (!m1282.Enabled)
                        {
                            m1281.Activate();
                            form.Mode = BoFormMode.fm_ADD_MODE;
                        }
                        else
                        {
                            m1282.Activate();
                        }
                        Application.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                        SetBubbleEvent(false);
                    }
                    catch (Exception e)
                    {
                        // Because the mode change comes after doc.Add(), a failed add leaves the
                        // form in add mode with the entered values, and the error message is shown
                        // in the status bar.
                        SetBubbleEvent(false, e.Message);
                        Application.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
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
                // Only forms of type DORBEFEN_OlProd are handled by this class.
                bool result = "DORBEFEN_OlProd".Equals(itemEvent.FormTypeEx);

                return result;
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
                // While the helper's DisableEventAfterResize flag is set, resize events are
                // skipped entirely.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                Form form = itemEvent.CurrentForm;

                // The restore helper sees every resize first, while the XML layout is applied only
                // when the form is visible.
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch
            {
                throw;
            }
        }
    }
}
