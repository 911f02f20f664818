/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_OlProd", the orderless
 * production document. Most handlers follow one pattern. They create an empty document through the
 * factory, fill it from the form with LoadFromForm, then read or change it, and write it back with
 * LoadToForm when the form must show the changes. Link presses open the related template, BOM,
 * item, technology or production order forms. Choose-from-list picks are written into the
 * document, and the add button saves the document directly. SetBubbleEvent(false) cancels the
 * default handling wherever the handler has done the work itself.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;

    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentEventhandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the two helpers that OnFormResizeAfter relies on, so both exist before any resize
        /// event arrives.
        /// </summary>
        public OrderlessProductionDocumentEventhandler()
        {
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the layout XML must sit
            // under that directory's UI folder.
            formresizer = new FormResizeInfo($@"{System.Environment.CurrentDirectory}\UI\Forms\Custom\OrderlessProductionDocument\OrderlessProductionDocumentForm.xml");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Reads the template code from the form's current data and opens that template,
            // replacing the link's default behaviour.
            if (itemEvent.ItemUID == "lnkTcode")
            {
                IOrderlessProductionDocument doc =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionDocument);
                (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                FormOpener.OpenMasterDataForm("DORBEFEN_OlProdTepl",
                    doc.U_TemplateCode, ObjectTypes.otTemplate);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                int load = 0;
                // The "Load" user data source works as a countdown. While it is positive, each
                // matrix load is cancelled and the count is lowered by one, so "2" suppresses the
                // next two loads. A missing or non-numeric value lets the load proceed, because
                // failures are swallowed.
                if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out load) && load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            //no selection made
            if (chooseFromListEvent.SelectedObjects == null)
                return;
            //in find mode no need for events
            if (form.Mode == BoFormMode.fm_FIND_MODE)
                return;
            //first freeze the form to avoid the flickering
            try
            {
                form.Freeze(true);
                IOrderlessProductionDocument doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionDocument);
                if (chooseFromListEvent.ChooseFromListUID == "DORBEFEN_OBOM")
                {
                    (doc as UIUDOBean).LoadFromForm(form);

                    doc.Lines.SetCurrentLine(itemEvent.Row - 1);
                    doc.Lines.U_BomCode = chooseFromListEvent.SelectedObjects.GetValue("Code", 0);
                    doc.Lines.SetCurrentLine(doc.Lines.Count - 1);
                    if ((doc.Lines as OrderlessProductionDocumentLines).IsRowFilled())
                        doc.Lines.Add();
                    for (int i = 1; i < chooseFromListEvent.SelectedObjects.Rows.Count; i++)
                    {
                        doc.Lines.SetCurrentLine(doc.Lines.Count - 1);
                        doc.Lines.U_BomCode = chooseFromListEvent.SelectedObjects.GetValue("Code", i);
                        doc.Lines.Add();
                    }
                    (doc as UIUDOBean).LoadToForm(form);
                    // Returning here skips the template branch, while the finally block still
                    // unfreezes the form.
                    return;
                }
                // Only the first selected template is used, even if several rows come back.
                if (chooseFromListEvent.ChooseFromListUID == "CFL_TMPL")
                {
                    (doc as UIUDOBean).LoadFromForm(form);
                    doc.U_TemplateCode = chooseFromListEvent.SelectedObjects.GetValue("Code", 0);
                    (doc as UIUDOBean).LoadToForm(form);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A Row of zero or less is ignored, so only real matrix rows open linked forms.
            if (itemEvent.Row > 0) {
                IOrderlessProductionDocument doc =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionDocument);
                (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                doc.Lines.SetCurrentLine(itemEvent.Row - 1);

                switch (itemEvent.ColUID)
                {
                    case "icode":
                        // Lines of type "H" open the bill of materials with their revision. Every
                        // other type opens the item master data form.
                        if (doc.Lines.U_ItemType == "H")
                            FormOpener.OpenBillOfMaterials(doc.Lines.U_ItemCode, doc.Lines.U_RevCode, false);
                        else 
                            ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", doc.Lines.U_ItemCode);
                        SetBubbleEvent(false);
                        break;
                    case "pcode":
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", doc.Lines.U_BomCode);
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
                        // Opens the production order only when the line has a positive DocEntry.
                        // The default link handling is still cancelled when the line has none.
                        if (doc.Lines.U_DocEntry > 0)
                            FormOpener.OpenDocumentForm("DORBEFEN_6", doc.Lines.U_DocEntry.ToString(), ObjectTypes.otProductionOrder);
                        SetBubbleEvent(false);
                        break;
                }
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // In add mode, item "1" saves through doc.Add instead of the form's own add
            // processing.
            if (itemEvent.ItemUID == "1" && itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
            {
                IOrderlessProductionDocument doc =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionDocument);
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(form, true);
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreating"), BoMessageTime.bmt_Medium,
                        BoStatusBarMessageType.smt_None);
                    // If Add throws, the mode change and menu activation below are skipped. The
                    // form stays in add mode and the error shows in the status bar.
                    doc.Add();
                    form.Mode = BoFormMode.fm_OK_MODE;
                    var closeMenu = ConnectionHolder.Application.Menus.Item("1282");
                    var addNew = ConnectionHolder.Application.Menus.Item("1281");
                    // After a successful save the handler activates one of two menus. If closeMenu
                    // is disabled, addNew is activated and the form is put back into add mode.
                    // Otherwise closeMenu is activated.
                    if (!closeMenu.Enabled)
                    {
                        addNew.Activate();
                        form.Mode = BoFormMode.fm_ADD_MODE;
                    }
                    else
                        closeMenu.Activate();
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OrderlessCreated"), BoMessageTime.bmt_Medium,
                        BoStatusBarMessageType.smt_Success);
                    SetBubbleEvent(false);
                }
                catch (System.Exception ex)
                {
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
            // Returns true only for this form type, so events from other forms are not handled
            // here.
            return "DORBEFEN_OlProd".Equals(itemEvent.FormTypeEx);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the restore helper flags resize handling as disabled, the event is ignored.
            if (formRestoreAdjHelper.DisableEventAfterResize) return;

            var form = itemEvent.CurrentForm;

            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // The saved layout is reapplied only to visible forms, after the restore helper has
            // seen the event.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
    }
}
