/*
 * Handles SAP Business One UI events for the pick order form. Link arrows in its required items
 * matrix rebuild an IPickOrder from the form, move it to the clicked line and open item,
 * operation, bill of materials, base document, distribution rule or bin allocation views. A form
 * UID kept in the "AssgForm" user data source ties a child bin allocation form to the pick order:
 * activating the pick order brings that child forward, and closing it closes the child. A "Load"
 * counter in another user data source lets a set number of matrix loads be cancelled. Failures in
 * these lookups are swallowed so the event flow goes on.
 */
using CylaLia.Core.BaseLayer.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.QueryCategories;
using CylaLia.Core.DI.Database.QueryCategories.Querry;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.CustomQuerries.DataStructures;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Forms.SplitterForms;
using CylaLia.ProcessForce.Database.Objects.Document.PickOrder;
using CylaLia.ProcessForce.Database.Tables.Technology;
using CylaLia.ProcessForce.Database.UserTablesORM;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.BomUpdate;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocations;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.CreateSerialForm;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.CreateSerials;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.SelectProductQuantityForm;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.SelectProductQuantityForm.ProductQuantity;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        //Wymagane dla  InitFormRezize
        public PickOrderEventHandler()
        {
            isFormResizedForInitialization = true;
            // Registers the date box and the required items matrix as the items to validate.
            itemsToValidate = new List<string>();
            itemsToValidate.Add("porDatBox");
            itemsToValidate.Add("porRqIMtx");
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // AssgForm holds the UID of a child form opened from this one, written by the bin
            // allocation branch of the link handler.
            String AssgFormStr = itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value;

            if (!String.IsNullOrEmpty(AssgFormStr))
            {
                try
                {
                    // While a child form is assigned, activating the pick order hands focus to the
                    // child and stops the event, so the child stays in front. If looking up or
                    // selecting that form fails, the exception is swallowed and activation
                    // proceeds normally.
                    ConnectionHolder.Application.Forms.Item(AssgFormStr).Select();
                    SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item code link: loads the document from the form and opens item details for the
            // clicked line. The event row is passed minus one, so clicking row 3 moves the
            // document to line index 2; the same offset is used in every branch except the
            // distribution rule one.
            if (itemEvent.ItemUID == "porRqIMtx" && itemEvent.ColUID == "rqrevCCol")
            {
                Form BaseDocumentForm = itemEvent.CurrentForm;
                IPickOrder document =
                    UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PickOrder) as IPickOrder;
                (document as UIUDOBean).LoadFromForm(BaseDocumentForm);
                (document.RequiredItems).SetCurrentLine(itemEvent.Row - 1);
                FormOpener.OpenItemDetails(document.RequiredItems.U_ItemCode);
                SetBubbleEvent(false);
            }

            if (itemEvent.ItemUID == "porRqIMtx" && itemEvent.ColUID == "rqIBDECol")
            {
                Form cForm = itemEvent.CurrentForm;

                IPickOrder Picking = UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder) as IPickOrder;

                (Picking as UIUDOBean).LoadFromForm(cForm);

                // A false return from ConfigureBaseDocumentEntryColumn is reported as an invalid
                // document type on the status bar; the event is not stopped in this branch.
                if (!ConfigureBaseDocumentEntryColumn(cForm, Picking, itemEvent.Row - 1))
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                        Core.Translations.Translation.GetTranslatedMessage(
                            "DORBEFEN_PickOrder_InvalidDocumentTypeForDisplayingError"),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }

            // This branch and the next two test only the column UID, not the item UID, so any
            // matrix on the form with such a column takes them.
            if (itemEvent.ColUID.Equals("rqBinAlloc"))
            {
                IPickOrder PickOrder =
                    UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PickOrder) as IPickOrder;
                Form pickForm = itemEvent.CurrentForm;
                (PickOrder as UIUDOBean).LoadFromForm(pickForm, true);
                PickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                string ItemManageType = CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType("",
                    PickOrder.RequiredItems.U_ItemCode);
                // Items with manage type "B" or "S" go to the selector from PickOrderHelper; every
                // other type opens the bin allocation form with BinManageType.None.
                if (ItemManageType == "B" || ItemManageType == "S")
                {
                    PickOrderHelper.ShowSelector(itemEvent.CurrentForm, PickOrder, itemEvent.Row - 1);
                }
                else
                {
                    var selBinAllocFrm = new PickOrderBinAllocationForm(ConnectionHolder.Application);
                    selBinAllocFrm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/BinAllocation/DORBEFEN_POBinAlloc.xml");
                    Form prodSelForm = selBinAllocFrm.LoadForm(null);
                    // Storing the new form's UID in AssgForm is what links it to this pick order
                    // for the activate and close handlers.
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value = prodSelForm.UniqueID;
                    PickOrderBinController.FilBinAllocationForm(prodSelForm,
                        PickOrder,
                        BinManageType.None, pickForm.UniqueID, itemEvent.Row - 1);
                }

                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID == "oprCdCol")
            {
                IPickOrder PickOrder =
                    UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PickOrder) as IPickOrder;
                Form pickForm = itemEvent.CurrentForm;
                (PickOrder as UIUDOBean).LoadFromForm(pickForm, true);
                PickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                // The operation form opens only when the line has an operation code, but the event
                // is stopped in both cases.
                if (!String.IsNullOrEmpty(PickOrder.RequiredItems.U_OprCode))
                {
                    string opr = API.Tools.ItemUtils.Technology.GetOperationCode("", PickOrder.RequiredItems.U_OprCode);

                    FormOpener.OpenMasterDataForm("DORBEFEN_14", opr, ObjectTypes.Operation, false);
                }

                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID == "rqIItCCol")
            {
                IPickOrder PickOrder =
                    UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PickOrder) as IPickOrder;
                UIUDOBean uiudoBean = PickOrder as UIUDOBean;
                uiudoBean.LoadFromForm(itemEvent.CurrentForm);
                PickOrder.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                string BomCode = API.Tools.ItemUtils.Technology.GetBomCode("", PickOrder.RequiredItems.U_ItemCode,
                    PickOrder.RequiredItems.U_Revision);
                // The bill of materials opens only when a BOM code exists for the line's item and
                // revision; otherwise the event is left to bubble.
                if (!string.IsNullOrEmpty(BomCode))
                {
                    FormOpener.OpenBillOfMaterials(PickOrder.RequiredItems.U_ItemCode,
                        PickOrder.RequiredItems.U_Revision, false);

                    SetBubbleEvent(false);
                }
            }

            if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
            {
                var parentForm = application.Forms.Item(itemEvent.FormUID);
                // The row is passed as is, not minus one, together with the parent form looked up
                // by the event's form UID and the name of the pick order items object.
                SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.PickOrder,
                               "porRqIMtx", itemEvent.Row, parentForm, itemEvent.CurrentForm.UniqueID, CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.PickOrderItems.ToString());
                SetBubbleEvent(false, "");
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form selectedForm = itemEvent.CurrentForm;
            try
            {
                // Load is a countdown: while it is above zero, each matrix load is cancelled and
                // the count drops by one. With 2 stored, the next two loads are skipped and the
                // third runs. A missing or non-numeric value throws and is ignored, so the load
                // goes ahead.
                int x = Convert.ToInt32(selectedForm.DataSources.UserDataSources.Item("Load").Value);
                if (x > 0)
                {
                    SetBubbleEvent(false);
                    selectedForm.DataSources.UserDataSources.Item("Load").Value = (x - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The assigned child form's UID is trimmed and that form is closed along with the
                // pick order. When none is assigned or the form is already gone, the failure is
                // swallowed and this close continues.
                string AssgFormStr =
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value.Trim();

                ConnectionHolder.Application.Forms.Item(AssgFormStr).Close();
            }
            catch 
            {
            }
        }
    }
}
