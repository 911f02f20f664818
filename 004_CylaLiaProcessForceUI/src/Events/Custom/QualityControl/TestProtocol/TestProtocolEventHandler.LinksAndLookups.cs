/*
 * Handles link-arrow presses, matrix loads and choose-from-list openings on the test protocol
 * form. Most handlers build a test protocol document from the current form, move the relevant line
 * collection to the clicked row, and then either open a related master data form or narrow a
 * choose-from-list before it opens. Where the add-on takes over a lookup, it calls
 * SetBubbleEvent(false) so the client does not also run its own action. OnMatrixLoadBefore treats
 * the "Load" user data source as a countdown of matrix loads to cancel. The two private helpers
 * turn the document's item and warehouse codes into choose-from-list conditions.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Modules;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    partial class TestProtocolEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Chooses what to open from ItemUID and ColUID: the properties matrix, the item properties
        /// matrix, and three columns of the frequency rule matrix. Each branch loads its own
        /// document so it reads the form's current values.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is a COM reference, so it is released in finally on every path, including
            // after an exception.
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "tprPrpMtx")
                {
                    ITestProtocol doc = (ITestProtocol)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                    doc.LoadFromForm(form);
                    doc.Properties.SetCurrentLine(itemEvent.Row - 1);
                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        // Bubbling is cancelled before the lookup, so the default link action is
                        // suppressed even when no code is found and nothing opens.
                        SetBubbleEvent(false);
                        // The matrix holds the property's own code, not the record key, so the
                        // Code of @DORBEFEN_OTPR is looked up by U_TestPrpCode. An empty result
                        // opens nothing.
                        string TestPropertyCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", doc.Properties.U_PrpCode);
                        if (!string.IsNullOrEmpty(TestPropertyCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_49", TestPropertyCode, API.Core.ObjectTypes.QCTestProperty);
                        }
                    }
                    else if (itemEvent.ColUID == "prpRfCCol")
                    {
                        SetBubbleEvent(false);
                        // Reference codes are stored as word codes and resolved to the Code of
                        // @DORBEFEN_OWRD before the generic reference code form is opened.
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", doc.Properties.U_RefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", code, API.Core.ObjectTypes.GenericReferenceCode);
                        }
                    }
                }
                else if (itemEvent.ItemUID == "tprIPrMtx")
                {
                    ITestProtocol doc = (ITestProtocol)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                    doc.LoadFromForm(form);
                    doc.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                    if (itemEvent.ColUID == "iprCodCol")
                    {
                        SetBubbleEvent(false);
                        // Item properties resolve through @DORBEFEN_OIPR by U_PrpCode rather than
                        // the test property table used for the properties matrix.
                        string TestPropertyCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OIPR", "Code", "U_PrpCode", doc.ItemProperties.U_PrpCode);
                        if (!string.IsNullOrEmpty(TestPropertyCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_33", TestPropertyCode, API.Core.ObjectTypes.ItemTestProperty);
                        }
                    }
                    else if (itemEvent.ColUID == "iprRfCCol")
                    {
                        SetBubbleEvent(false);
                        // This is the same word code resolution as in the properties matrix,
                        // applied to the item property line's reference code.
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", doc.ItemProperties.U_RefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", code, API.Core.ObjectTypes.GenericReferenceCode);
                        }
                    }
                }
                else if (itemEvent.ItemUID == "DORBEFEN_TCL9" && itemEvent.ColUID == "CtrSchCode")
                {
                    ITestProtocol doc = (ITestProtocol)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                    doc.LoadFromForm(form);
                    doc.FrequencyRules.SetCurrentLine(itemEvent.Row - 1);

                    SetBubbleEvent(false);
                    // The counter scheme code is passed straight to the form as its key, without a
                    // query. An empty cell opens nothing.
                    if (!string.IsNullOrEmpty(doc.FrequencyRules.U_CounterSchemeCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_OCTR", doc.FrequencyRules.U_CounterSchemeCode, API.Core.ObjectTypes.PFCounterScheme);
                    }
                }
                else if (itemEvent.ItemUID == "DORBEFEN_TCL9" && itemEvent.ColUID == "BPQCFrom")
                {
                    ITestProtocol doc = (ITestProtocol)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                    doc.LoadFromForm(form);
                    doc.FrequencyRules.SetCurrentLine(itemEvent.Row - 1);

                    SetBubbleEvent(false);
                    // The quality code form opens only when the row has a "from" code.
                    if (!string.IsNullOrEmpty(doc.FrequencyRules.U_BPQualCodeFrom))
                    {
                        FormDispatcher.Dispatch("DORBEFEN_OQCQ").LoadForm();
                    }
                }
                else if (itemEvent.ItemUID == "DORBEFEN_TCL9" && itemEvent.ColUID == "BPQCTo")
                {
                    ITestProtocol doc = (ITestProtocol)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                    doc.LoadFromForm(form);
                    doc.FrequencyRules.SetCurrentLine(itemEvent.Row - 1);

                    SetBubbleEvent(false);
                    // The "to" column opens the same form as the "from" column, gated on its own
                    // code.
                    if (!string.IsNullOrEmpty(doc.FrequencyRules.U_BPQualCodeTo))
                    {
                        FormDispatcher.Dispatch("DORBEFEN_OQCQ").LoadForm();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported, not rethrown. If the throw came after
                // SetBubbleEvent(false), bubbling stays cancelled.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { Memory.ReleaseComObject(form); }
        }
        /// <summary>
        /// The "Load" user data source counts how many upcoming matrix loads to cancel. For
        /// example, a value of "2" cancels the next load and stores "1", cancels the one after that
        /// and stores "0", and lets the third load run.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // A missing "Load" source or a non-numeric value throws here. The empty catch
                // swallows it, so the load proceeds normally.
                int doNotLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (doNotLoad > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (doNotLoad - 1).ToString();
                }
            }
            catch { }
            finally { Memory.ReleaseComObject(form); }
        }
        /// <summary>
        /// Runs before a choose-from-list opens. It either sets conditions on the list, or cancels
        /// it and shows a custom selector or a status message instead.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent CFLEvent = itemEvent.CFL_Event;
                string CFL = CFLEvent.ChooseFromListUID;
                switch (CFL)
                {
                    case "CFL_ResourceCode":
                        // The resource and item lists get fixed conditions from the matching
                        // Get…Conditions methods each time they open.
                        itemEvent.CurrentForm.ChooseFromLists.Item("CFL_ResourceCode").SetConditions(GetQcResourceConditions());
                        break;
                    case "CFL_ItemItemCode":
                        itemEvent.CurrentForm.ChooseFromLists.Item("CFL_ItemItemCode").SetConditions(GetQcItemConditions()); 
                        break;
                    case "CFL_RevisionCode":
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;

                            ITestProtocol doc = (ITestProtocol)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                            doc.LoadFromForm(form);
                            // The form is released straight after loading the document. Later code
                            // in this case uses only FormUID and the loaded values.
                            Memory.ReleaseComObject(form);

                            // The selector's title, captions, source form and query are assigned
                            // before it is dispatched, so they must all be set before LoadForm.
                            DataSelectorForm.FormUid = FormUID;
                            // The query lists revision rows of @DORBEFEN_IDT1 whose parent item
                            // matches and whose header in @DORBEFEN_OIDT is for the same item. The
                            // MS SQL version uses bracketed names and the other version uses
                            // quoted identifiers. Single quotes are doubled so the code stays
                            // inside the literal, so O'Brien becomes O''Brien. A null item code
                            // becomes an empty string.
                            DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == DatabaseType.MsSQL ?
                                "SELECT U_Code, U_Description, U_Status, U_ValidFrom, U_ValidTo FROM [@DORBEFEN_IDT1] WHERE U_ParentItemCode = N'{0}' AND Code IN (SELECT Code FROM [@DORBEFEN_OIDT] WHERE U_ItemCode = N'{0}')" :
                                "SELECT \"U_Code\", \"U_Description\", \"U_Status\", \"U_ValidFrom\", \"U_ValidTo\" FROM \"@DORBEFEN_IDT1\" WHERE \"U_ParentItemCode\" = n'{0}' AND \"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = n'{0}')", (doc.U_ItemCode ?? string.Empty).Replace("'", "''"));

                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelectorTitle");
                            // The captions follow the five selected columns in order: code,
                            // description, status, valid from and valid to.
                            DataSelectorForm.GridCaptions = new string[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_CodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_DescriptionColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_StatusColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidFromColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidToColumn"),
                            };
                            FormDispatcher.Dispatch("DataSelector").LoadForm();

                            // The standard list is cancelled because the data selector replaces
                            // it.
                            SetBubbleEvent(false);
                        }
                        break;
                    case "CFL_ReferenceCode":
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;

                            ITestProtocol doc = (ITestProtocol)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                            doc.LoadFromForm(form);
                            // Reference code conditions depend on the property chosen on the same
                            // row, so the row must have a property code first. Otherwise a message
                            // is shown and the list does not open.
                            doc.Properties.SetCurrentLine(itemEvent.Row - 1);

                            if (string.IsNullOrEmpty(doc.Properties.U_PrpCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_TestProtocol_SelectTestPropertyFirst");
                                SetBubbleEvent(false);
                            }
                            else
                                form.ChooseFromLists.Item(CFLEvent.ChooseFromListUID).SetConditions(GetTestPropertyReferenceCodeConditions(form, itemEvent.Row - 1));
                        }
                        break;
                    case "CFL_ItemsReferenceCode":
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;

                            ITestProtocol doc = (ITestProtocol)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                            doc.LoadFromForm(form);
                            doc.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                            // The item properties matrix follows the same rule: with no property
                            // code on the row the list is blocked, otherwise conditions come from
                            // the row's index.
                            if (string.IsNullOrEmpty(doc.ItemProperties.U_PrpCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_TestProtocol_SelectItemPropertyFirst");
                                SetBubbleEvent(false);
                            }
                            else
                                form.ChooseFromLists.Item(CFLEvent.ChooseFromListUID).SetConditions(GetReferenceCodeConditions(form, itemEvent.Row - 1));
                        }
                        break;
                    case "CFL_WarehouseCode":
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;
                            try
                            {
                                // The form is frozen while the document is read and the conditions
                                // are applied, and unfrozen in finally, even on error.
                                form.Freeze(true);
                                ITestProtocol doc = (ITestProtocol)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                                doc.LoadFromForm(form);
                                // Only warehouses that hold a record for the header item code are
                                // offered.
                                form.ChooseFromLists.Item(CFLEvent.ChooseFromListUID).SetConditions(GetWarehouseConditions(doc.U_ItemCode));
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                        }
                        break;
                    case "CFL_BinCode":
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;
                            try
                            {
                                form.Freeze(true);
                                ITestProtocol doc = (ITestProtocol)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                                doc.LoadFromForm(form);
                                // Bins are limited to the warehouse currently entered on the
                                // header.
                                form.ChooseFromLists.Item(CFLEvent.ChooseFromListUID).SetConditions(GetBinLocationConditions(doc.U_WhsCode));
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any error is registered with the exception, and the event continues with
                // whatever bubble state was set before the throw.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Reads every OITW row for the item and builds one equality condition per warehouse, each
        /// in its own brackets and joined by OR. For example, 01 and 02 give (WhsCode = 01) OR
        /// (WhsCode = 02). With no rows, an empty Conditions collection is returned.
        /// </summary>
        private static SAPbouiCOM.Conditions GetWarehouseConditions(string itemCode)
        {
            // Get available warehouses for item
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "OITW";
            queryManager.SetSimpleResultFields(new string[] { "WhsCode" });
            queryManager.SetSimpleWhereFields(new string[] { "ItemCode" });
            CTRecordset recordset = queryManager.ExecuteSimpleParameters("", itemCode);

            List<string> warehouseCodes = new List<string>();

            // The loop walks the recordset by RecordCount, reading WhsCode and then advancing with
            // MoveNext.
            for (int i = 0; i < recordset.RecordCount; i++)
            {
                warehouseCodes.Add(recordset.Fields.Item("WhsCode").Value);
                recordset.MoveNext();
            }
            // Recordset memory is cleaned only after all codes have been copied into the list.
            recordset.CleanMemory();

            // Create conditions for choose from list
            SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
            foreach (string warehouseCode in warehouseCodes)
            {
                SAPbouiCOM.Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "WhsCode";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                condition.CondVal = warehouseCode;
                condition.BracketCloseNum = 1;
                // Every condition except the last gets an OR, so the chain does not end on a
                // dangling relationship. The check compares values, not positions.
                if (warehouseCode != warehouseCodes[warehouseCodes.Count - 1])
                {
                    condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                }
            }
            return conditions;
        }
        /// <summary>
        /// Builds a single bracketed condition matching WhsCode to the given code, which is passed
        /// on unchanged even when null or empty.
        /// </summary>
        private static SAPbouiCOM.Conditions GetBinLocationConditions(string whsCode)
        {
            SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();

            SAPbouiCOM.Condition condition = conditions.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "WhsCode";
            condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
            condition.CondVal = whsCode;
            condition.BracketCloseNum = 1;

            return conditions;
        }
    }
}
