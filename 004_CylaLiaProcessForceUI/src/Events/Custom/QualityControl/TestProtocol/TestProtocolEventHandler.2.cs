/*
 * Prepares the test protocol form's choose-from-lists before they open, choosing the action by the
 * list's id. Most branches load the form's current values into a test protocol document made by
 * the UDO factory and derive list conditions from it. The warehouse list is limited to the
 * warehouses recorded for the item, the bin list to the chosen warehouse, and the two
 * reference-code lists to conditions built for the current matrix row. The revision list is not
 * opened at all: a query is handed to the DataSelector form through its static fields, that form
 * is loaded, and the standard list is cancelled. Exceptions are passed to the exception handler
 * and not rethrown.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using SAPbouiCOM;
using System;
using System.Runtime.InteropServices;
using DataSelector = CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    internal partial class TestProtocolEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before a choose-from-list opens. Unless a branch calls SetBubbleEvent(false), the
        /// list still opens, now using any conditions set here. A list id matching no case is left
        /// untouched.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent formEvent = itemEvent.CFL_Event;
                // The ids compared here are the ChooseFromList unique ids defined on the form, so
                // a renamed list on the form silently falls through every case.
                switch (formEvent.ChooseFromListUID)
                {
                    case "CFL_ResourceCode":
                        Form formResource = itemEvent.CurrentForm;
                        // The resource and item lists take their conditions from the shared
                        // quality control test tools, keyed by the form's unique id.
                        formResource.ChooseFromLists.Item("CFL_ResourceCode").SetConditions(QualityControlTest.QualityControlTestTools.GetQcResourceConditions(formResource.UniqueID));
                        break;

                    case "CFL_ItemItemCode":
                        Form formItem = itemEvent.CurrentForm;
                        formItem.ChooseFromLists.Item("CFL_ItemItemCode").SetConditions(QualityControlTest.QualityControlTestTools.GetQcItemConditions(formItem.UniqueID));
                        break;

                    case "CFL_RevisionCode":
                        Form formRevision = itemEvent.CurrentForm;
                        // Reads the form's current values into a document so the item code can be
                        // used without reading form items directly.
                        ITestProtocol document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfTestProtocol);
                        (document as API.Core.UIUDOBean).LoadFromForm(formRevision);
                        // The DataSelector form reads these static fields when it loads, so all of
                        // them must be assigned before the LoadForm call below.
                        DataSelector.DataSelectorForm.FormUid = FormUID;
                        // Picks SQL Server bracket syntax or quoted-identifier syntax by database
                        // type. The item code is matched against both the revision lines and their
                        // header. A null item code becomes an empty string, and each single quote
                        // is doubled for the literal, so A'1 becomes A''1.
                        DataSelector.DataSelectorForm.DataTable = string.Format(CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.dst_MSSQL ? "SELECT U_Code, U_Description, U_Status, U_ValidFrom, U_ValidTo FROM [@DORBEFEN_IDT1] WHERE U_ParentItemCode = N'{0}' AND Code IN (SELECT Code FROM [@DORBEFEN_OIDT] WHERE U_ItemCode = N'{0}')" : "SELECT \"U_Code\", \"U_Description\", \"U_Status\", \"U_ValidFrom\", \"U_ValidTo\" FROM \"@DORBEFEN_IDT1\" WHERE \"U_ParentItemCode\" = n'{0}' AND \"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = n'{0}')", ((string)document.U_ItemCode ?? string.Empty).Replace("'", "''"));
                        DataSelector.DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelectorTitle");
                        // The captions are in the same order as the five columns selected by the
                        // query.
                        DataSelector.DataSelectorForm.GridCaptions = new string[]
                        {
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_CodeColumn"),
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_DescriptionColumn"),
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_StatusColumn"),
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidFromColumn"),
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidToColumn")
                        };
                        FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                        // Cancels the standard list so that only the DataSelector form is shown.
                        SetBubbleEvent(false);
                        break;

                    case "CFL_ReferenceCode":
                        Form formReference = itemEvent.CurrentForm;
                        ITestProtocol TestProtocolPropertyReference = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfTestProtocol);
                        (TestProtocolPropertyReference as API.Core.UIUDOBean).LoadFromForm(formReference);
                        ((API.Core.IUDOChildBean)TestProtocolPropertyReference.Properties).SetCurrentLine(itemEvent.Row - 1);
                        // A reference code can only be chosen once the row has a test property.
                        // Otherwise a status message is shown and the list is cancelled.
                        if (string.IsNullOrEmpty(TestProtocolPropertyReference.Properties.U_PrpCode))
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_TestProtocol_SelectTestPropertyFirst");
                            SetBubbleEvent(false);
                        }
                        else
                        {
                            formReference.ChooseFromLists.Item(formEvent.ChooseFromListUID).SetConditions(GetTestPropertyReferenceCodeConditions(formReference, itemEvent.Row - 1));
                        }
                        break;

                    case "CFL_ItemsReferenceCode":
                        Form formItemsReference = itemEvent.CurrentForm;
                        ITestProtocol ItemPropertyReference = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfTestProtocol);
                        (ItemPropertyReference as API.Core.UIUDOBean).LoadFromForm(formItemsReference);
                        ((API.Core.IUDOChildBean)ItemPropertyReference.ItemProperties).SetCurrentLine(itemEvent.Row - 1);
                        // Same check as the test property branch, but against the item properties
                        // lines and their own message and condition builder.
                        if (string.IsNullOrEmpty(ItemPropertyReference.ItemProperties.U_PrpCode))
                        {
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_TestProtocol_SelectItemPropertyFirst");
                            SetBubbleEvent(false);
                        }
                        else
                        {
                            formItemsReference.ChooseFromLists.Item(formEvent.ChooseFromListUID).SetConditions(GetReferenceCodeConditions(formItemsReference, itemEvent.Row - 1));
                        }
                        break;

                    case "CFL_WarehouseCode":
                        Form warehouseForm = itemEvent.CurrentForm;
                        try
                        {
                            // The form stays frozen while the document is loaded and the
                            // conditions are set. The finally block unfreezes it even if either
                            // step throws.
                            warehouseForm.Freeze(true);
                            ITestProtocol WarehouseForm = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfTestProtocol);
                            (WarehouseForm as API.Core.UIUDOBean).LoadFromForm(warehouseForm);
                            // Warehouses are limited by the item code on the header, as read from
                            // the form.
                            warehouseForm.ChooseFromLists.Item(formEvent.ChooseFromListUID).SetConditions(GetWarehouseConditions(WarehouseForm.U_ItemCode));
                        }
                        finally
                        {
                            warehouseForm.Freeze(false);
                        }
                        break;

                    case "CFL_BinCode":
                        Form binForm = itemEvent.CurrentForm;
                        try
                        {
                            binForm.Freeze(true);
                            ITestProtocol binLocation = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfTestProtocol);
                            (binLocation as API.Core.UIUDOBean).LoadFromForm(binForm);
                            // Bins are limited by the warehouse code on the header, not by the
                            // item.
                            binForm.ChooseFromLists.Item(formEvent.ChooseFromListUID).SetConditions(GetBinLocationConditions(binLocation.U_WhsCode));
                        }
                        finally
                        {
                            binForm.Freeze(false);
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // The error is registered and the event returns normally, so the bubble flag keeps
                // whatever value was set before the failure.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Builds conditions that match any warehouse holding a record for the given item. It first
        /// collects the codes with a query and then turns them into one condition per code.
        /// </summary>
        private static Conditions GetWarehouseConditions(string itemCode)
        {
            System.Collections.Generic.List<string> warehouseData = new System.Collections.Generic.List<string>();
            var queryManager = new CylaLia.Core.DI.Database.QueryManager { SimpleTableName = "OITW" };
            queryManager.SetSimpleResultFields("WhsCode");
            queryManager.SetSimpleWhereFields("ItemCode");
            // Queries OITW for WhsCode rows whose ItemCode equals the given code.
            CylaLia.Core.DI.Database.CTRecordset recordset = queryManager.ExecuteSimpleParameters(string.Empty, itemCode);
            // Reads exactly RecordCount rows, advancing after each read. CleanMemory is called
            // only after every value has been copied into the list.
            for (int i = 0; i < recordset.RecordCount; i++)
            {
                warehouseData.Add(recordset.Fields.Item("WhsCode").Value);
                recordset.MoveNext();
            }
            recordset.CleanMemory();
            // Creates an empty Conditions collection through COM so it can be filled here without
            // a form.
            Conditions conditions = (Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
            foreach (string warehouseCode in warehouseData)
            {
                Condition condition = conditions.Add();
                // Each code becomes its own bracketed WhsCode equals condition.
                condition.BracketOpenNum = 1;
                condition.Alias = "WhsCode";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = warehouseCode;
                condition.BracketCloseNum = 1;
                // A condition whose code differs from the final list entry is joined to the next
                // with OR, so the final condition ends the chain. For codes 01, 02, 03 the result
                // is (01) OR (02) OR (03).
                if (warehouseCode != warehouseData[warehouseData.Count - 1])
                {
                    condition.Relationship = BoConditionRelationship.cr_OR;
                }
            }

            return conditions;
        }

        /// <summary>
        /// Returns a single bracketed condition that matches rows whose WhsCode equals the given
        /// warehouse code.
        /// </summary>
        private static Conditions GetBinLocationConditions(string whsCode)
        {
            Conditions conditions = (Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
            Condition condition = conditions.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "WhsCode";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = whsCode;
            condition.BracketCloseNum = 1;
            return conditions;
        }
    }
}
