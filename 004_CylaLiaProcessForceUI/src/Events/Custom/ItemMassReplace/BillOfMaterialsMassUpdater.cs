/*
 * Supports replacing one component with another across many bills of materials. It reads the BoM
 * lines that use an item and revision, shows them in a form DataTable, reads back the rows the
 * user marked Y, checks the replacement input, and then rewrites each chosen line. The usual path
 * is GetBomData, SetDataTable, GetSelectedBoms, ValidateItems, then UpdateBoms. For each chosen
 * line UpdateBoms captures the old values, detaches the routing operation bindings tied to the
 * line, sets the new item and revision with scaled quantities, and then reattaches the bindings
 * before saving. Every member is static and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemMassReplace
{
    /// <summary>
    /// The class has no fields; each method creates the recordsets and documents it needs within
    /// the call itself.
    /// </summary>
    class BillOfMaterialsMassUpdater
    {
        #region Private internal methods

        /// <summary>
        /// Gets the code of the revision that is active by default for a specified item.
        /// </summary>
        /// <param name="itemCode">Item code</param>
        /// <returns>Item revision code.</returns>
        public static string GetDefaultRevsion(string itemCode)
        {
            try
            {
                // A null or empty item code returns an empty string without touching the database,
                // and so does an item whose query finds no row, so callers cannot tell these two
                // cases apart.
                if (string.IsNullOrEmpty(itemCode)) return string.Empty;

                // The recordset is disposed when the block ends, including when DoQuery throws.
                using(var recordset = QueryManager.CreateRecordset(""))
                {
                    // The query text is looked up by resource name, and the item code is passed to
                    // DoQuery as a separate argument.
                    recordset.DoQuery(CylaLia.ProcessForce.API.Resources.Technology.QueryResourceManager.GetResurce("ItemMassReplaceDefaultRevision"), itemCode);
                    if (recordset.RecordCount == 0) return string.Empty;

                    // Only the current row after the query is read, so if several rows come back,
                    // the first in the query's order wins.
                    var defaultRev = (string)recordset.Fields.Item("U_Code").Value;

                    return defaultRev;
                }
            }
            catch (Exception)
            {
                // The catch only rethrows, so any database error reaches the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// Gets the query for the specified components replace.
        /// </summary>
        /// <param name="componentsReplace">Components Replace</param>
        /// <returns>The query string.</returns>
        private static string GetQueryByType(ComponentsReplace componentsReplace)
        {
            switch (componentsReplace)
            {
                // Item lines use the resource query text exactly as stored.
                case ComponentsReplace.Item:
                    return CylaLia.ProcessForce.API.Resources.Technology.QueryResourceManager.GetResurce("ItemMassReplaceBomData");
                case ComponentsReplace.Coproduct:
                    // Co-products and scraps use the same query text as items, with only the line
                    // table name swapped. The resource query must therefore name @DORBEFEN_BOM1
                    // literally.
                    return CylaLia.ProcessForce.API.Resources.Technology.QueryResourceManager.GetResurce("ItemMassReplaceBomData").Replace("@DORBEFEN_BOM1", "@DORBEFEN_BOM3");
                case ComponentsReplace.Scrap:
                    // Scrap lines are read from @DORBEFEN_BOM4 by the same string replacement used
                    // for co-products.
                    return CylaLia.ProcessForce.API.Resources.Technology.QueryResourceManager.GetResurce("ItemMassReplaceBomData").Replace("@DORBEFEN_BOM1", "@DORBEFEN_BOM4");
                // Any other enum value yields an empty query string, which GetBomData passes to
                // DoQuery as it is.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Gets the message ID by components replace.
        /// </summary>
        /// <param name="componentsReplace">Componentes Replace</param>
        /// <returns>The message ID</returns>
        private static string getMessageIDByComponentsReplace(ComponentsReplace componentsReplace)
        {
            // Stays empty for an enum value not listed below, so the translation lookup then
            // receives an empty message ID.
            string messageID = string.Empty;
            switch (componentsReplace)
            {
                case ComponentsReplace.Item:
                    messageID = "DORBEFEN_MOR_Documents_Item";
                    break;
                case ComponentsReplace.Coproduct:
                    // Co-product and scrap reuse message IDs of the costed bill of materials form,
                    // so their labels follow that form's translations.
                    messageID = "CostedBillOfMaterialsForm_TypeColumnValidValue_Coproduct";
                    break;
                case ComponentsReplace.Scrap:
                    messageID = "CostedBillOfMaterialsForm_TypeColumnValidValue_Scrap";
                    break;
            }
            return messageID;
        }

        /// <summary>
        /// Translates components replace type enumerator value.
        /// </summary>
        /// <param name="componentsReplace">Components Replace</param>
        /// <returns>The translated value.</returns>
        public static string ComponentsReplaceToTranslatedMessage(ComponentsReplace componentsReplace)
        {            
            try
            {                
                // Maps the enum to a message ID and translates it; SetDataTable puts the result in
                // the CompColTr column as the display label.
                return Translation.GetTranslatedMessage(getMessageIDByComponentsReplace(componentsReplace)); ;
            }
            catch (Exception)
            {                
                throw;
            }
        }

        #endregion Private internal methods        

        /// <summary>
        /// Gets the Bill of Materials for an Item.
        /// </summary>
        /// <param name="itemCode">Item code</param>
        /// <param name="revision">Item revision code.</param>
        /// <param name="componentsReplace">Components Replace enum</param>
        /// <returns>The BoM data.</returns>
        public static List<BillOfMaterialsHeaderData> GetBomData(string itemCode, string revision, ComponentsReplace componentsReplace)
        {
            try
            {
                // An empty item code returns a new empty list, never null, so callers can iterate
                // the result directly.
                if (string.IsNullOrEmpty(itemCode)) return new List<BillOfMaterialsHeaderData>();

                using (var recordset = QueryManager.CreateRecordset(""))
                {                                        
                    // The item code and the revision are the query's parameters @p0 and @p1.
                    recordset.DoQuery(GetQueryByType(componentsReplace), itemCode, revision);
                    // A query with no matching lines also gives an empty list rather than null.
                    if (recordset.RecordCount == 0)
                        return new List<BillOfMaterialsHeaderData>();
                    var resultList = new List<BillOfMaterialsHeaderData>();
                    // Rows are read from the first until EoF; the MoveNext at the end of the loop
                    // body is what advances, and without it the loop would never end.
                    recordset.MoveFirst();
                    while (!recordset.EoF)
                    {
                        // Each field name must be a column of the query result; Code is the BoM
                        // key that UpdateBoms later passes to GetByKey to load the document.
                        string bomCode = recordset.Fields.Item("Code").Value;
                        string bomItemCode = recordset.Fields.Item("U_ItemCode").Value;
                        // The description is not in the query result; it is looked up per row by
                        // item code, so N lines cost N extra lookups.
                        string bomItemDescription = CylaLia.Core.DI.Tools.ItemUtils.GetItemName(string.Empty, bomItemCode);
                        string bomRevision = recordset.Fields.Item("U_Revision").Value;
                        // U_LineNum identifies the line inside its BoM; UpdateBoms finds the line
                        // to change by comparing this value, not by row position.
                        int bomLineNum = recordset.Fields.Item("U_LineNum").Value;
                        int bomSequence = recordset.Fields.Item("U_Sequence").Value;
                        double bomQuantity = recordset.Fields.Item("U_Quantity").Value;
                        double bomFactor = recordset.Fields.Item("U_Factor").Value;
                        double bomResult = recordset.Fields.Item("U_Result").Value;                        

                        // The component type is stored on each record so later steps know whether
                        // the line belongs to Items, CoProducts or Scraps.
                        resultList.Add(new BillOfMaterialsHeaderData(
                            componentsReplace,
                            bomCode,
                            bomItemCode,
                            bomItemDescription,
                            bomRevision,
                            bomLineNum,
                            bomSequence,
                            bomQuantity,
                            bomFactor,
                            bomResult));
                        recordset.MoveNext();
                    }
                    return resultList;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Validates input data.
        /// </summary>
        /// <param name="orgItemCode">Original item code</param>
        /// <param name="newItemCode">New item code</param>
        /// <param name="originalRevisionCode">Original revision code</param>
        /// <param name="revisionCode">New revision code</param>        
        /// <param name="qtyRatio">Quantity ratio</param>
        /// <param name="scrapRatio">Scrap ratio</param>
        /// <returns>Validation result enum.</returns>
        public static ValidationResult ValidateItems(string orgItemCode, string newItemCode, string originalRevisionCode, string revisionCode, double qtyRatio, double scrapRatio)
        {
            try
            {
                // The checks run in this order and the first failure is returned, so an empty new
                // item code is reported before any warehouse lookup runs.
                if (string.IsNullOrEmpty(orgItemCode)) return ValidationResult.InvalidOriginalItemCodeError;
                if (string.IsNullOrEmpty(newItemCode)) return ValidationResult.InvalidNewItemCodeError;
                // The new item needs a default warehouse because UpdateBoms falls back to it
                // whenever a line has no warehouse, or has one for which the new item has no OITW
                // row.
                if (!CheckDefaultWarehouse(newItemCode)) return ValidationResult.NoDefaultWarehouseForNewItem;
                // Zero is accepted for both ratios; a quantity ratio of 0 would set every replaced
                // quantity to 0.
                if (qtyRatio < 0) return ValidationResult.InvalidQuantityRatio;
                if (scrapRatio < 0) return ValidationResult.InvalidScrapRatio;
                // Only an identical item and revision pair is rejected; for example, replacing
                // item A revision R1 with A revision R2 passes, and so does A R1 with B R1.
                if (orgItemCode == newItemCode && originalRevisionCode == revisionCode) return ValidationResult.ItemsAreTheSameError;
                return ValidationResult.Success;
            }
            catch (Exception)
            {                
                throw;
            }
        }

        /// <summary>
        /// Checks for the default warehouse for the specified item.
        /// </summary>
        /// <param name="newItemCode">Item code</param>
        /// <returns>If the warehouse exists, true; otherwise, false.</returns>
        private static bool CheckDefaultWarehouse(string newItemCode)
        {
            try
            {
                // GetDefaultWarehouseCodeForItem throws both for an empty code and for an item
                // without a default warehouse, and the catch below turns either case into false.
                if (string.IsNullOrEmpty(GetDefaultWarehouseCodeForItem(newItemCode))) return false;                
                return true;
            }
            catch (Exception)
            {                
                // Any exception, including a database error, is reported the same way as a missing
                // default warehouse.
                return false;
            }
        }

        /// <summary>
        /// Updates all Bill of Materials records in the specified data context.
        /// </summary>
        /// <param name="data">The data context.</param>
        /// <param name="itemCode">Item code</param>
        /// <param name="revisionCode">Item revision code</param>
        /// <param name="qtyRatio">Quantity ratio</param>
        /// <param name="scrapRatio">Scrap ratio</param>
        /// <param name="replaceItems">Flag indicating that Items should be updated</param>
        /// <param name="replaceCoProducts">Flag indicating that Coproducts should be updated</param>
        /// <param name="replaceScraps">Flag indicating that Scraps should be updated</param>
        /// <returns>Operation results for each Bill of Materials record.</returns>
        public static List<Tuple<string, string, bool, string>> UpdateBoms(List<BillOfMaterialsHeaderData> data, string itemCode, string revisionCode, double qtyRatio, double scrapRatio, bool replaceItems, bool replaceCoProducts, bool replaceScraps)
        {
            try
            {
                //Operation results collection.
                var retVal = new List<Tuple<string, string, bool, string>>();

                // The method refuses to start while the connection already has an open
                // transaction; the bare exception carries no message and is rethrown by the outer
                // catch before any BoM is loaded.
                if (ConnectionHolder.InTransaction(string.Empty))
                {
                    throw new Exception(); //Exception won't be handled because this should never happen.
                }


                //Stores udf names.
                string[] itemUDFNames = null;
                string[] coproductUDFNames = null;
                string[] scrapUDFNames = null;                

                // Each element is one BoM line, and results get one tuple per element: its
                // ItemCode, its RevisionCode, a success flag and a message. Several elements may
                // share a BoM code, and each then loads and updates that BoM separately.
                foreach (var element in data)
                {
                    //First we need to find the bill by its document key.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.protoBillOfMaterial) as IBillOfMaterial;                    
                    // The UDF name arrays start null and are filled from the first document
                    // created, then reused for every later element, so the names are read once per
                    // call.
                    if(itemUDFNames == null)
                        itemUDFNames = udo.Items.UDFItems.getUDFNames();
                    if (coproductUDFNames == null)
                        coproductUDFNames = udo.CoProducts.UDFItems.getUDFNames();
                    if (scrapUDFNames == null)
                        scrapUDFNames = udo.Scraps.UDFItems.getUDFNames();
                    

                    // A failed load is recorded as an error and this element is skipped, so the
                    // line search and Update do not run for it.
                    if (udo.GetByKey(element.Code) != 0)
                    {
                        int udoErrorCode;
                        string udoErrorMessage;
                        // The message recorded for a failed load is the company's last error text.
                        ConnectionHolder.Company.GetLastError(out udoErrorCode, out udoErrorMessage);
                        retVal.Add(new Tuple<string, string, bool, string>(element.ItemCode, element.RevisionCode, false, udoErrorMessage));
                        continue;
                    }
                    // These stay empty and 0 when no line has the element's line number; Update
                    // then still runs on the unchanged document.
                    string updatedItem = string.Empty;
                    int updatedSequence = 0;
                    // Only one of the three blocks below runs, chosen by the element's component
                    // type; the Item block is the only one that scales the scrap percentage.
                    if (element.ComponentsReplace == ComponentsReplace.Item)
                    {
                        for (int i = 0; i < udo.Items.Count; i++) //Due to the system limitations, we must iterate through VirtualTable until we find what we need.
                        {
                            udo.Items.SetCurrentLine(i);
                            // Matches on the stored U_LineNum taken from GetBomData, not on the
                            // loop index i.
                            if (udo.Items.U_LineNum == element.LineNo)
                            {                                
                                // The old item code and sequence are kept only for the error
                                // message built if Update fails.
                                updatedItem = udo.Items.U_ItemCode;
                                updatedSequence = udo.Items.U_Sequence;
                                
                                //Stores old values
                                double itemQuantity = udo.Items.U_Quantity;
                                double itemScrapPercentage = udo.Items.U_ScrapPercentage;                                
                                double itemFactor = udo.Items.U_Factor;
                                string itemFormula = udo.Items.U_Formula;
                                string itemWarehouse = udo.Items.U_WhsCode;
                                // The line's UDF values are read while it is the current line,
                                // before any field changes, and are written back after the item
                                // code is replaced.
                                Dictionary<string, object> udfmap = GetItemsUdfData(itemUDFNames, udo);
                                // Bindings are detached before the item code changes and are
                                // reattached at the end of this block with the new item code.
                                var operationBindings = RemoveOperationBindings(udo, element.LineNo);

                                var itemType = udo.Items.U_IssueType;

                                //Sets new values.
                                udo.Items.U_ItemCode = itemCode;                                
                                udo.Items.U_Revision = revisionCode;                                
                                udo.Items.U_IssueType = itemType;
                                udo.Items.U_Factor = itemFactor;
                                // Worked example: quantity 1.5 with qtyRatio 2 becomes 3, and
                                // scrap percentage 10 with scrapRatio 0.5 becomes 5.
                                udo.Items.U_Quantity = itemQuantity * qtyRatio;
                                udo.Items.U_ScrapPercentage = itemScrapPercentage * scrapRatio;
                                udo.Items.U_Formula = itemFormula;
                                // An empty warehouse takes the new item's default. A set warehouse
                                // is kept only if the new item has an OITW row for it; otherwise
                                // the default is used. GetDefaultWarehouseCodeForItem throws when
                                // there is no default, and that exception is outside the inner
                                // try, so it ends the whole call instead of being recorded for
                                // this element.
                                if(string.IsNullOrEmpty(itemWarehouse))
                                {
                                    udo.Items.U_WhsCode = GetDefaultWarehouseCodeForItem(itemCode);
                                }
                                else
                                {
                                    udo.Items.U_WhsCode = CheckWarehouseExistenceForItem(itemCode, itemWarehouse) ? 
                                        itemWarehouse :
                                        GetDefaultWarehouseCodeForItem(itemCode);
                                }
                                //Sets user defined fields values.
                                foreach (var udfName in udfmap.Keys)
                                {
                                    // Every captured UDF value is written back by name onto the
                                    // current line.
                                    udo.Items.UDFItems.Item(udfName).Value = udfmap[udfName];
                                }

                                // Reattaches the captured bindings with the new item code and the
                                // same line number; its exceptions also propagate out of
                                // UpdateBoms, ending the run.
                                RestoreOperationBindings(operationBindings, udo, itemCode, element.LineNo);
                                // Stops after the first line whose number matches, so at most one
                                // line changes per element.
                                break;
                            }

                        }                        
                    }
                    // Co-product lines also keep their factor description, project and
                    // description; only the quantity is scaled, by qtyRatio, and scrapRatio is not
                    // applied here.
                    if (element.ComponentsReplace == ComponentsReplace.Coproduct)
                    {
                        for (int i = 0; i < udo.CoProducts.Count; i++)
                        {
                            udo.CoProducts.SetCurrentLine(i);
                            if (udo.CoProducts.U_LineNum == element.LineNo)
                            {                                
                                updatedItem = udo.CoProducts.U_ItemCode;
                                updatedSequence = udo.CoProducts.U_Sequence;

                                //Stores old values
                                double coproductQuantity = udo.CoProducts.U_Quantity;                                
                                double coproductFactor = udo.CoProducts.U_Factor;
                                string coproductFormula = udo.CoProducts.U_Formula;
                                string coproductWarehouse = udo.CoProducts.U_WhsCode;
                                string coproductFactorDescription = udo.CoProducts.U_FactorDescription;
                                string coproductProject = udo.CoProducts.U_Project;
                                string coproductDescription = udo.CoProducts.U_Description;
                                Dictionary<string, object> udfmap = GetCoProductsUdfData(coproductUDFNames, udo);
                                var operationBindings = RemoveOperationBindings(udo, element.LineNo);


                                var itemType = udo.CoProducts.U_IssueType;

                                //Sets new values.
                                udo.CoProducts.U_ItemCode = itemCode;
                                udo.CoProducts.U_Revision = revisionCode;                                
                                udo.CoProducts.U_IssueType = itemType;
                                udo.CoProducts.U_Factor = coproductFactor;
                                // Example: quantity 4 with qtyRatio 0.25 becomes 1.
                                udo.CoProducts.U_Quantity = coproductQuantity * qtyRatio;                                
                                udo.CoProducts.U_Formula = coproductFormula;
                                udo.CoProducts.U_FactorDescription = coproductFactorDescription;                                
                                udo.CoProducts.U_Project = coproductProject;
                                udo.CoProducts.U_Description = coproductDescription;
                                if (string.IsNullOrEmpty(coproductWarehouse))
                                {
                                    udo.CoProducts.U_WhsCode = GetDefaultWarehouseCodeForItem(itemCode);
                                }
                                else
                                {
                                    // Same warehouse rule as for item lines: the old warehouse is
                                    // kept only if the new item has it, otherwise the new item's
                                    // default is used.
                                    udo.CoProducts.U_WhsCode = CheckWarehouseExistenceForItem(itemCode, coproductWarehouse) ? coproductWarehouse : GetDefaultWarehouseCodeForItem(itemCode);
                                }
                                //Sets user defined fields values.
                                foreach (var udfName in udfmap.Keys)
                                {
                                    udo.CoProducts.UDFItems.Item(udfName).Value = udfmap[udfName];
                                }

                                RestoreOperationBindings(operationBindings, udo, itemCode, element.LineNo);
                                break;
                            }
                        }                        
                    }
                    // Scrap lines keep their unit of measure, scrap type and remarks; as with
                    // co-products, only the quantity is scaled.
                    if (element.ComponentsReplace == ComponentsReplace.Scrap)
                    {
                        for (int i = 0; i < udo.Scraps.Count; i++)
                        {
                            udo.Scraps.SetCurrentLine(i);                            
                            if (udo.Scraps.U_LineNum == element.LineNo)
                            {                                
                                updatedItem = udo.Scraps.U_ItemCode;
                                updatedSequence = udo.Scraps.U_Sequence;

                                //Stores old values
                                double scrapQuantity = udo.Scraps.U_Quantity;                                
                                double scrapFactor = udo.Scraps.U_Factor;
                                string scrapFormula = udo.Scraps.U_Formula;
                                string scrapWarehouse = udo.Scraps.U_WhsCode;
                                string scrapInventoryUofM = udo.Scraps.U_InventoryUoM;
                                ScrapType scrapType = udo.Scraps.U_Type;
                                string scrapRemarks = udo.Scraps.U_Remarks;                                
                                Dictionary<string, object> udfmap = GetScrapsUdfData(scrapUDFNames, udo);
                                var operationBindings = RemoveOperationBindings(udo, element.LineNo);


                                var itemType = udo.Scraps.U_IssueType;

                                //Sets new values.
                                udo.Scraps.U_ItemCode = itemCode;
                                udo.Scraps.U_Revision = revisionCode;
                                udo.Scraps.U_IssueType = itemType;
                                udo.Scraps.U_Factor = scrapFactor;
                                udo.Scraps.U_Quantity = scrapQuantity * qtyRatio;                                
                                udo.Scraps.U_Formula = scrapFormula;
                                udo.Scraps.U_InventoryUoM = scrapInventoryUofM;
                                udo.Scraps.U_Type = scrapType;
                                udo.Scraps.U_Remarks = scrapRemarks;
                                if (string.IsNullOrEmpty(scrapWarehouse))
                                {
                                    udo.Scraps.U_WhsCode = GetDefaultWarehouseCodeForItem(itemCode);
                                }
                                else
                                {
                                    udo.Scraps.U_WhsCode = CheckWarehouseExistenceForItem(itemCode, scrapWarehouse) ? scrapWarehouse : GetDefaultWarehouseCodeForItem(itemCode);
                                }
                                //Sets user defined fields values.
                                foreach (var udfName in udfmap.Keys)
                                {
                                    udo.Scraps.UDFItems.Item(udfName).Value = udfmap[udfName];
                                }

                                RestoreOperationBindings(operationBindings, udo, itemCode, element.LineNo);
                                break;
                            }
                        }
                    }

                    // Only Update and the recording of its result are inside this try, so an
                    // exception from Update becomes a failed result for this element and the loop
                    // moves on to the next one.
                    try
                    {
                        // A non-zero return is a failure. The message joins the old item code, a
                        // translated text, the old sequence (for example 10), more translated text
                        // and then the error text.
                        if(udo.Update() != 0)
                        {
                            int udoErrorCode;
                            string udoErrorMessage;
                            ConnectionHolder.Company.GetLastError(out udoErrorCode, out udoErrorMessage);
                            var message = updatedItem + " " + Translation.GetTranslatedMessage("DORBEFEN_ItemMassReplace_ItemWithSequenceNumber") + updatedSequence.ToString() + Translation.GetTranslatedMessage("DORBEFEN_ItemMassReplace_CausedAProblemUpdatingBom") + udoErrorMessage;                            
                            retVal.Add(new Tuple<string, string, bool, string>(element.ItemCode, element.RevisionCode, false, message));
                        }
                        else
                        {
                            // The success text depends on the component type; an element of any
                            // other type adds no result at all.
                            switch (element.ComponentsReplace)
                            {
                                case ComponentsReplace.Item:
                                    retVal.Add(new Tuple<string, string, bool, string>(element.ItemCode, element.RevisionCode, true, Translation.GetTranslatedMessage("DORBEFEN_ItemMassReplace_ReplaceSuccessful")));
                                    break;
                                case ComponentsReplace.Coproduct:
                                    retVal.Add(new Tuple<string, string, bool, string>(element.ItemCode, element.RevisionCode, true, Translation.GetTranslatedMessage("DORBEFEN_CoproductsMassReplace_ReplaceSuccessful")));
                                    break;
                                case ComponentsReplace.Scrap:
                                    retVal.Add(new Tuple<string, string, bool, string>(element.ItemCode, element.RevisionCode, true, Translation.GetTranslatedMessage("DORBEFEN_ScrapsMassReplace_ReplaceSuccessful")));
                                    break;
                            }                            
                        }
                    }
                    catch(Exception ex)
                    {                        
                        // Only ex.Message is stored, so this message does not name the old item or
                        // its sequence.
                        retVal.Add(new Tuple<string, string, bool, string>(element.ItemCode, element.RevisionCode, false, ex.Message));
                    }

                }

                //Returns the operation results.
                return retVal;
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the default warehouse code for item.
        /// </summary>
        /// <param name="itemCode">Item code</param>
        /// <returns>Warehouse code</returns>
        private static string GetDefaultWarehouseCodeForItem(string itemCode)
        {
            // An empty code throws rather than returning empty, so callers that test for a missing
            // warehouse, such as CheckDefaultWarehouse, must catch.
            if (string.IsNullOrEmpty(itemCode))
            {
                throw new Exception("Invalid item code.");
            }

            // Reads the DfltWH column of OITM for the row with this item code.
            string warehouse = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OITM", "DfltWH", "ItemCode", itemCode);
            // A missing or empty default warehouse is raised as an error rather than returned as
            // an empty result.
            if(string.IsNullOrEmpty(warehouse))
            {
                throw new Exception(string.Format("The {0} item does not have a default warehouse defined.", itemCode));
            }

            return warehouse;
        }

        /// <summary>
        /// Checks the warehouse existence for item.
        /// </summary>
        /// <param name="itemCode">Item code</param>
        /// <param name="whsCode">Warehouse code</param>
        /// <returns>If item has a warehouse, true; otherwise, false.</returns>
        private static bool CheckWarehouseExistenceForItem(string itemCode, string whsCode)
        {
            if (string.IsNullOrEmpty(itemCode))
            {
                throw new Exception("Invalid item code.");
            }

            // Looks for an OITW row matching both the item code and the warehouse code; any
            // non-empty WhsCode returned means the item has that warehouse.
            return !string.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OITW", "WhsCode", new string[] { "ItemCode", "WhsCode" }, new object[] { itemCode, whsCode }));
        }

        /// <summary>
        /// Sets the data table.
        /// </summary>
        /// <param name="src">The source.</param>
        /// <param name="dest">The destination.</param>
        /// <param name="updateItems">Flag indicating that Items should be updated</param>
        /// <param name="updateCoproducts">Flag indicating that Coproducts should be updated</param>
        /// <param name="updateScraps">Flag indicationg that Scraps should be updated</param>
        public static void SetDataTable(List<BillOfMaterialsHeaderData> src, DataTable dest, bool updateItems, bool updateCoproducts, bool updateScraps)
        {
            try
            {

                int i = 0;
                // Existing rows are cleared first, so each call replaces the grid's contents
                // rather than appending to them.
                dest.Rows.Clear();
                foreach (var element in src)
                {

                    // Starts as Y, so a component type not listed below is marked for update.
                    string updateColumnValue = "Y";
                    switch (element.ComponentsReplace)
                    {
                        case ComponentsReplace.Item:
                            updateColumnValue = (updateItems ? "Y" : "N");
                            break;
                        case ComponentsReplace.Coproduct:
                            updateColumnValue = (updateCoproducts ? "Y" : "N");
                            break;
                        case ComponentsReplace.Scrap:
                            updateColumnValue = (updateScraps ? "Y" : "N");
                            break;
                    }

                    // Adds one row and fills it at index i; i counts the rows added here, which
                    // matches the table's row index because the rows were cleared first.
                    dest.Rows.Add(1);
                    // RowNoCol is 1-based: the first element shows 1.
                    dest.SetValue("RowNoCol", i, i + 1);
                    dest.SetValue("UpdateCol", i, updateColumnValue);
                    // CompCol holds the enum name, which GetSelectedBoms parses back into the
                    // enum; CompColTr holds only the translated label for display.
                    dest.SetValue("CompCol", i, element.ComponentsReplace.ToString());
                    dest.SetValue("CompColTr", i, ComponentsReplaceToTranslatedMessage(element.ComponentsReplace));
                    dest.SetValue("BomCodeCol", i, element.Code);
                    dest.SetValue("ItmCodeCol", i, element.ItemCode);
                    dest.SetValue("ItmDescCol", i, element.ItemDescription);
                    dest.SetValue("RevCodeCol", i, element.RevisionCode);
                    // The revision name is not carried on the record; it is looked up per row by
                    // item and revision code.
                    dest.SetValue("RevNameCol", i, CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetRevisionName(string.Empty, element.ItemCode, element.RevisionCode));
                    dest.SetValue("LineNoCol", i, element.LineNo);
                    dest.SetValue("SeqCol", i, element.Sequence);
                    dest.SetValue("QtyCol", i, element.Quantity);
                    dest.SetValue("FctCol", i, element.Factor);
                    dest.SetValue("RstCol", i, element.Result);
                    i++;
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the header list with the rows whose Update column is set to true.
        /// </summary>
        /// <param name="src">Data table source</param>
        /// <returns>The list of rows whose Update column is set to true.</returns>
        public static List<BillOfMaterialsHeaderData> GetSelectedBoms(DataTable src)
        {
            try
            {
                var retVal = new List<BillOfMaterialsHeaderData>();
                for(int i = 0; i < src.Rows.Count; i++)
                {
                    // Only rows whose UpdateCol holds Y are turned back into records; all other
                    // rows are ignored.
                    if(src.GetValue("UpdateCol", i) == "Y")
                    {
                        string code = src.GetValue("BomCodeCol", i);
                        string itemCode = src.GetValue("ItmCodeCol", i);
                        string itemDescription = src.GetValue("ItmDescCol", i);
                        string revisionCode = src.GetValue("RevCodeCol", i);
                        int lineNum = src.GetValue("LineNoCol", i);
                        int sequence = src.GetValue("SeqCol", i);
                        double quantity = src.GetValue("QtyCol", i);
                        double factor = src.GetValue("FctCol", i);
                        double result = src.GetValue("RstCol", i);
                        
                        string componentReplace = src.GetValue("CompCol", i);
                        // Parsing ignores case, and a name that is not in the enum throws.
                        var componentReplaceEnum = (ComponentsReplace)Enum.Parse(typeof(ComponentsReplace), componentReplace, true);


                        retVal.Add(new BillOfMaterialsHeaderData(
                            componentReplaceEnum, 
                            code, 
                            itemCode,
                            itemDescription,
                            revisionCode,
                            lineNum,
                            sequence,
                            quantity,
                            factor,
                            result
                            ));
                    }
                }
                return retVal;
            }
            catch (Exception)
            {
                // Any exception, such as a bad CompCol value in a single row, discards all rows
                // and returns an empty list, so the caller sees nothing selected.
                return new List<BillOfMaterialsHeaderData>();
            }
        }

        #region Private methods used while updating Item/Coproduct/Scrap

        /// <summary>
        /// Gets the issue type based on the item type.
        /// </summary>        
        /// <param name="itemCode">Code of the corresponding item</param>
        private static string GetIssueType(string itemCode)
        {
            string retVal = string.Empty;
            switch (ItemUtils.GetItemManageType(string.Empty, itemCode))
            {
                case "B":
                case "S":
                    retVal = "M";
                    break;
                case "N":
                    retVal = "B";
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Gets the item user defined field data.
        /// </summary>
        /// <param name="names">The udf names.</param>
        /// <param name="udo">The BoM</param>
        /// <returns>The user defined field data mapping.</returns>
        private static Dictionary<string, object> GetItemsUdfData(string[] names, IBillOfMaterial udo)
        {
            Dictionary<string, object> retVal = new Dictionary<string, object>();
            foreach(var element in names)
            {
                // Reads from the current Items line, so the caller must have called SetCurrentLine
                // first; Dictionary.Add throws if names holds a duplicate.
                retVal.Add(element, udo.Items.UDFItems.Item(element).Value);
            }            
            return retVal;
        }

        /// <summary>
        /// Gets the coproduct user defined field data.
        /// </summary>
        /// <param name="names">The udf names.</param>
        /// <param name="udo">The BoM</param>
        /// <returns>The user defined field data mapping.</returns>
        private static Dictionary<string, object> GetCoProductsUdfData(string[] names, IBillOfMaterial udo)
        {
            Dictionary<string, object> retVal = new Dictionary<string, object>();
            foreach (var element in names)
            {
                // Reads from the current CoProducts line, which the caller must have selected with
                // SetCurrentLine.
                retVal.Add(element, udo.CoProducts.UDFItems.Item(element).Value);
            }            
            return retVal;
        }

        /// <summary>
        /// Gets the scrap user defined field data.
        /// </summary>
        /// <param name="names">The udf names.</param>
        /// <param name="udo">The BoM</param>
        /// <returns>The user defined field data mapping.</returns>
        private static Dictionary<string, object> GetScrapsUdfData(string[] names, IBillOfMaterial udo)
        {
            Dictionary<string, object> retVal = new Dictionary<string, object>();
            foreach (var element in names)
            {
                // Reads from the current Scraps line, which the caller must have selected with
                // SetCurrentLine.
                retVal.Add(element, udo.Scraps.UDFItems.Item(element).Value);
            }                
            return retVal;
        }

        /// <summary>
        /// Removes the operation bindings and returns the removed values.
        /// </summary>
        /// <param name="udo">The BoM</param>
        /// <param name="itemLineNo">Item line number</param>
        /// <returns>The list of removed bindings.</returns>
        private static List<OperationInputOutput> RemoveOperationBindings(IBillOfMaterial udo, int itemLineNo)
        {
            // Copies of the matching bindings and their properties go into retVal, the matching
            // binding rows are then deleted, and the copies are returned for
            // RestoreOperationBindings.
            var retVal = new List<OperationInputOutput>();
            var toBeRemoved = new List<int>();

            for (int i = 0; i < udo.RoutingsOperationInputOutput.Count; i++)
            {
                udo.RoutingsOperationInputOutput.SetCurrentLine(i);
                // Only bindings whose base line is this line and whose type is Item are moved.
                // Bindings of other lines or other component types stay where they are.
                if (udo.RoutingsOperationInputOutput.U_BaseLine == itemLineNo && udo.RoutingsOperationInputOutput.U_ItemType == ManufacturingComponentType.Item)
                {
                    // Indexes are only collected during the scan and deletion waits until after
                    // it, so rows do not shift while the loop is still reading them.
                    toBeRemoved.Add(i);
                    OperationInputOutput newIo = new OperationInputOutput();

                    newIo.U_BomCode = udo.RoutingsOperationInputOutput.U_BomCode;
                    newIo.U_RevCode = udo.RoutingsOperationInputOutput.U_RevCode;
                    newIo.U_RtgCode = udo.RoutingsOperationInputOutput.U_RtgCode;
                    newIo.U_RtgOprCode = udo.RoutingsOperationInputOutput.U_RtgOprCode;
                    newIo.U_OprCode = udo.RoutingsOperationInputOutput.U_OprCode;
                    newIo.U_ItemCode = udo.RoutingsOperationInputOutput.U_ItemCode;
                    newIo.U_Direction = udo.RoutingsOperationInputOutput.U_Direction;
                    newIo.U_ItemType = udo.RoutingsOperationInputOutput.U_ItemType;
                    newIo.U_BaseLine = udo.RoutingsOperationInputOutput.U_BaseLine;

                    // A property belongs to this binding when all four codes match, including
                    // U_IOOprCode. That code is not copied to newIo, because
                    // RestoreOperationBindings assigns the binding's new one.
                    for (int j = 0; j < udo.RoutingsOperationInputOutputProperties.Count; j++)
                    {
                        udo.RoutingsOperationInputOutputProperties.SetCurrentLine(j);
                        if (
                            udo.RoutingsOperationInputOutputProperties.U_RtgCode == udo.RoutingsOperationInputOutput.U_RtgCode &&
                            udo.RoutingsOperationInputOutputProperties.U_RtgOprCode == udo.RoutingsOperationInputOutput.U_RtgOprCode &&
                            udo.RoutingsOperationInputOutputProperties.U_IOOprCode == udo.RoutingsOperationInputOutput.U_IOOprCode &&
                            udo.RoutingsOperationInputOutputProperties.U_OprCode == udo.RoutingsOperationInputOutput.U_OprCode
                            )
                        {
                            var newProperty = new OperationInputOutputProperty();
                            newProperty.U_BomCode = udo.RoutingsOperationInputOutputProperties.U_BomCode;
                            newProperty.U_RevCode = udo.RoutingsOperationInputOutputProperties.U_RevCode;
                            newProperty.U_RtgCode = udo.RoutingsOperationInputOutputProperties.U_RtgCode;
                            newProperty.U_RtgOprCode = udo.RoutingsOperationInputOutputProperties.U_RtgOprCode;
                            newProperty.U_OprCode = udo.RoutingsOperationInputOutputProperties.U_OprCode;
                            newProperty.U_PrpCode = udo.RoutingsOperationInputOutputProperties.U_PrpCode;
                            newProperty.U_PrpConType = udo.RoutingsOperationInputOutputProperties.U_PrpConType;
                            newProperty.U_PrpConValue = udo.RoutingsOperationInputOutputProperties.U_PrpConValue;
                            newProperty.U_PrpConValueTo = udo.RoutingsOperationInputOutputProperties.U_PrpConValueTo;
                            newProperty.U_UnitOfMeasure = udo.RoutingsOperationInputOutputProperties.U_UnitOfMeasure;
                            newIo.Properties.Add(newProperty);
                        }
                    }
                    retVal.Add(newIo);
                }
            }
            // Deleting from the highest index down keeps the lower indexes valid. For example,
            // with rows 1 and 3 marked, row 3 goes first and then row 1; deleting 1 first would
            // move the old row 3 to index 2.
            toBeRemoved.Reverse();
            foreach (var pos in toBeRemoved)
            {
                // Any return other than 1 throws, and the exception leaves UpdateBoms as well.
                if (udo.RoutingsOperationInputOutput.DelRowAtPos(pos) != 1)
                {
                    throw new Exception("Operation bindings could not be removed.");
                }
            }            
            return retVal;
        }

        /// <summary>
        /// Restores the operation bindings.
        /// </summary>
        /// <param name="oprIoData">The operation input/output bindings data.</param>
        /// <param name="udo">The BoM.</param>
        /// <param name="itemCode">Item code</param>
        /// <param name="itemLineNo">item line number</param>
        private static void RestoreOperationBindings(List<OperationInputOutput> oprIoData, IBillOfMaterial udo, string itemCode, int itemLineNo)
        {
            // For each saved binding, one row is written to the binding table and then one row per
            // saved property, so each property can carry that binding's new U_IOOprCode.
            foreach(var element in oprIoData)
            {
                //We must add new rows to the lists
                udo.RoutingsOperationInputOutput.SetCurrentLine(udo.RoutingsOperationInputOutput.Count - 1);
                // A last row that already holds an item code is taken as filled, and Add is called
                // before writing; a last row with an empty item code is written over directly.
                if (!string.IsNullOrEmpty(udo.RoutingsOperationInputOutput.U_ItemCode)) //then line is ready to be saved
                {
                    if(udo.RoutingsOperationInputOutput.Add() != 1)
                    {
                        throw new Exception("Record could not be added.");
                    }
                }
                
                //Then we can add the values we need.
                udo.RoutingsOperationInputOutput.U_RtgCode = element.U_RtgCode;
                udo.RoutingsOperationInputOutput.U_RtgOprCode = element.U_RtgOprCode;
                udo.RoutingsOperationInputOutput.U_OprCode = element.U_OprCode;
                // The item code is the replacement item and the base line is the edited line's
                // number, not the values saved from the old binding.
                udo.RoutingsOperationInputOutput.U_ItemCode = itemCode;
                udo.RoutingsOperationInputOutput.U_Direction = element.U_Direction;
                udo.RoutingsOperationInputOutput.U_ItemType = element.U_ItemType;
                udo.RoutingsOperationInputOutput.U_BaseLine = itemLineNo;

                //We add the last row again to save the values.
                if(udo.RoutingsOperationInputOutput.Add() != 1)
                {
                    throw new Exception("Operation could not be restored.");
                }

                //In order to get the io operation code, we must search for it.
                int ioOperationCode = -1;
                // The new U_IOOprCode is found by scanning all rows for one whose seven fields
                // equal what was just written; the first such row is used.
                for (int i = 0; i < udo.RoutingsOperationInputOutput.Count; i++)
                {
                    udo.RoutingsOperationInputOutput.SetCurrentLine(i);
                    if (udo.RoutingsOperationInputOutput.U_RtgCode == element.U_RtgCode &&
                        udo.RoutingsOperationInputOutput.U_RtgOprCode == element.U_RtgOprCode &&
                        udo.RoutingsOperationInputOutput.U_OprCode == element.U_OprCode &&
                        udo.RoutingsOperationInputOutput.U_ItemCode == itemCode &&
                        udo.RoutingsOperationInputOutput.U_Direction == element.U_Direction &&
                        udo.RoutingsOperationInputOutput.U_ItemType == element.U_ItemType &&
                        udo.RoutingsOperationInputOutput.U_BaseLine == itemLineNo)
                    {
                        ioOperationCode = udo.RoutingsOperationInputOutput.U_IOOprCode;
                        break;
                    }
                }
                // -1 means no row matched; the method then throws before any property is written
                // for this binding.
                if (ioOperationCode == -1)
                {
                    throw new Exception("The U_IOOprCode value could not be resolved.");
                }

                //Properties must be also restored after restoring the operations themselves.
                foreach(var prop in element.Properties)
                {
                    // Same last-row test as for bindings, but U_PrpCode decides whether the last
                    // property row is already filled.
                    udo.RoutingsOperationInputOutputProperties.SetCurrentLine(udo.RoutingsOperationInputOutputProperties.Count - 1);
                    if(!string.IsNullOrEmpty(udo.RoutingsOperationInputOutputProperties.U_PrpCode)) //then line is ready to be saved
                    {
                        if (udo.RoutingsOperationInputOutputProperties.Add() != 1)
                        {
                            throw new Exception("Record could not be added.");
                        }
                    }

                    udo.RoutingsOperationInputOutputProperties.U_RtgCode = prop.U_RtgCode;
                    udo.RoutingsOperationInputOutputProperties.U_RtgOprCode = prop.U_RtgOprCode;
                    udo.RoutingsOperationInputOutputProperties.U_OprCode = prop.U_OprCode;
                    udo.RoutingsOperationInputOutputProperties.U_PrpCode = prop.U_PrpCode;
                    udo.RoutingsOperationInputOutputProperties.U_PrpConType = prop.U_PrpConType;
                    udo.RoutingsOperationInputOutputProperties.U_PrpConValue = prop.U_PrpConValue;
                    udo.RoutingsOperationInputOutputProperties.U_PrpConValueTo = prop.U_PrpConValueTo;
                    udo.RoutingsOperationInputOutputProperties.U_UnitOfMeasure = prop.U_UnitOfMeasure;
                    // Links the property to the binding just restored through the looked-up
                    // U_IOOprCode.
                    udo.RoutingsOperationInputOutputProperties.U_IOOprCode = ioOperationCode;

                    //We do the same as above.
                    if(udo.RoutingsOperationInputOutputProperties.Add() != 1)
                    {
                        throw new Exception("Operation property could not be resolved.");
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Loads the item details for itemCode and succeeds only when exactly one revision has
        /// Active status; revisionData then holds its code and description. With zero or several
        /// active revisions it returns false and sets revisionData to null.
        /// </summary>
        internal static bool ItemHasSingleActiveRevision(string itemCode, out Tuple<string, string> revisionData)
        {
            var itemDetails = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.protoItemDetails) as IItemDetails);

            itemDetails.GetByItemCode(itemCode);

            IEnumerable<IItemDetailsRevisions> activeRevisions = itemDetails.Revisions.Where(revision => revision.U_Status == RevisionStatus.Active);

            // Count() and Single() each enumerate the filtered sequence; Single cannot throw here
            // because the count has just been checked to be 1.
            if (activeRevisions.Count() == 1)
            {
                var revision = activeRevisions.Single();
                revisionData = Tuple.Create(revision.U_Code, revision.U_Description);
                return true;
            }

            revisionData = null;
            return false;

        }

        private static IItemDetails GetItemDetails(string itemDetailsKey)
        {
            IItemDetails udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.protoItemDetails) as IItemDetails;
            udo.GetByKey(itemDetailsKey);
            return udo;
        }

    }
}
