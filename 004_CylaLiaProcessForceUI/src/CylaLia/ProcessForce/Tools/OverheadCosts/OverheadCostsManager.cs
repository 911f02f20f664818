/*
 * Builds and applies the overhead cost selection for one warehouse, type and subtype of an item
 * costing document. An instance is created from the item costing form's id and selection data. It
 * merges overhead definitions from the @DORBEFEN_OOHT table with the matching lines already on the
 * costing form, and Display shows them as matrix rows on a selection form. Display also writes the
 * parent form id, costing code, warehouse and type codes into user data sources. The static
 * UpdateItemCostingForm reads these back to validate the selection and to write the edited values
 * and warehouse totals into the parent form.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using System.Collections.Generic;
using System.Linq;
using UDOBase = CylaLia.ProcessForce.API.Core.UIUDOBean;

namespace CylaLia.ProcessForce.Tools.OverheadCosts
{
    /// <summary>
    /// The instance side only prepares and shows the selection form. Applying the result is static
    /// and works only from the selection form's data sources, so no instance is needed between
    /// Display and UpdateItemCostingForm.
    /// </summary>
    class OverheadCostsManager
    {
        /// <summary>
        /// Unique id of the open item costing form. It is used to fetch that form from the
        /// application and is stored on the selection form as ParentForm.
        /// </summary>
        public string ItemCostingFormId { get; private set; }
        /// <summary>
        /// Costing document code. It is written to the selection form, where Validate compares it
        /// with the code loaded from the parent form.
        /// </summary>
        public string ItemCostingCode { get; private set; }
        /// <summary>
        /// Warehouse code that filters the existing overhead lines and is written to the selection
        /// form for the later update.
        /// </summary>
        public string Warehouse { get; private set; }
        /// <summary>
        /// Selects which definitions from the overhead table are offered, by comparing with each
        /// definition's Type.
        /// </summary>
        public API.Documents.Costing.ItemCosting.OverheadType Type { get; private set; }
        /// <summary>
        /// Subtype given to every offered row, both existing and new, and written to each row of
        /// the data table.
        /// </summary>
        public API.Documents.Costing.ItemCosting.OverheadSubtype Subtype { get; private set; }

        /// <summary>
        /// Definitions read from the overhead table whose type code is F or V.
        /// InitializeOverheadCosts fills this list.
        /// </summary>
        public List<OverheadCostDefinition> OverheadCosts { get; private set; }
        /// <summary>
        /// Rows shown in the selection form: the document's existing lines for this warehouse, type
        /// and subtype, plus zero-valued entries for same-type definitions not yet present.
        /// </summary>
        public List<OverheadCostDefinition> ItemCostingOverheadCosts { get; private set; }

        /// <summary>
        /// Only copies the selection data. Nothing is read from the database or forms until Display
        /// runs Initialize.
        /// </summary>
        public OverheadCostsManager(string formId, OverheadCostsSelectionData data)
        {
            ItemCostingFormId = formId;
            ItemCostingCode = data.ItemCostingCode;
            Warehouse = data.Warehouse;
            Type = data.Type;
            Subtype = data.Subtype;

            // Both lists start empty. The Initialize methods clear them before filling, so calling
            // Display again does not pile up rows.
            OverheadCosts = new List<OverheadCostDefinition>(1);
            ItemCostingOverheadCosts = new List<OverheadCostDefinition>(1);
        }

        /// <summary>
        /// Reads Code, Name and U_Type from the overhead type table. Rows with U_Type F become
        /// Fixed and V become Variable; any other code is skipped without error.
        /// </summary>
        private void InitializeOverheadCosts()
        {
            OverheadCosts.Clear();

            Core.DI.Database.QueryManager queryManager = new Core.DI.Database.QueryManager();

            queryManager.SimpleTableName = "@DORBEFEN_OOHT";
            queryManager.SetSimpleResultFields("Code", "Name", "U_Type");

            // The using block disposes the recordset, including on the early return for zero
            // records.
            using (var data = queryManager.ExecuteSimpleParameters(""))
            {
                int count = data.RecordCount;

                // With no records the list stays empty, and Initialize turns that into an error.
                if (count == 0)
                {
                    return;
                }

                for (int i = 0; i < count; i++)
                {
                    // The recordset is walked with MoveNext, so Fields always refers to the
                    // current row. Without MoveNext the first row would be read count times.
                    var type = data.Fields.Item("U_Type").Value;

                    if (type == "F")
                    {
                        OverheadCosts.Add(new OverheadCostDefinition(data.Fields.Item("Code").Value, data.Fields.Item("Name").Value, API.Documents.Costing.ItemCosting.OverheadType.Fixed));
                    }
                    else if (type == "V")
                    {
                        OverheadCosts.Add(new OverheadCostDefinition(data.Fields.Item("Code").Value, data.Fields.Item("Name").Value, API.Documents.Costing.ItemCosting.OverheadType.Variable));
                    }

                    data.MoveNext();
                }
            }
        }

        /// <summary>
        /// Loads the costing document from the parent form's current contents. It copies each
        /// filled overhead line whose warehouse, type and subtype match this selection, keeping the
        /// line's stored value.
        /// </summary>
        private void InitializeItemCostingOverheadCosts()
        {
            ItemCostingOverheadCosts.Clear();

            // The form COM object is released in the finally block whether loading succeeds or
            // throws.
            SAPbouiCOM.Form form = Core.Connection.ConnectionHolder.Application.Forms.Item(ItemCostingFormId);

            try
            {
                API.Documents.Costing.ItemCosting.IItemCosting document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemCosting) as API.Documents.Costing.ItemCosting.IItemCosting;
                document.LoadFromForm(form);

                int count = document.OverheadCosts.Count;

                for (int i = 0; i < count; i++)
                {
                    document.OverheadCosts.SetCurrentLine(i);

                    // DS_IsRowFilled keeps blank lines out of the offered rows. All four
                    // conditions must hold, so lines of other warehouses or subtypes are ignored.
                    if (document.OverheadCosts.DS_IsRowFilled && document.OverheadCosts.U_WhsCode == Warehouse && document.OverheadCosts.U_OverheadType == Type && document.OverheadCosts.U_OverheadSubtype == Subtype)
                    {
                        ItemCostingOverheadCosts.Add(new OverheadCostDefinition(document.OverheadCosts.U_OverheadTypeCode, document.OverheadCosts.U_OverheadTypeName, document.OverheadCosts.U_OverheadType, document.OverheadCosts.U_OverheadSubtype, document.OverheadCosts.U_Value));
                    }
                }

                document.OverheadCosts.SetCurrentLine(document.OverheadCosts.Count - 1);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Maps a one-letter type code from tables and data sources to the enum. Any other string,
        /// including empty, gives Unspecified, which Validate rejects.
        /// </summary>
        private static API.Documents.Costing.ItemCosting.OverheadType ConvertType(string type)
        {
            if (type == "F")
            {
                return API.Documents.Costing.ItemCosting.OverheadType.Fixed;
            }
            else if (type == "V")
            {
                return API.Documents.Costing.ItemCosting.OverheadType.Variable;
            }

            return API.Documents.Costing.ItemCosting.OverheadType.Unspecified;
        }

        /// <summary>
        /// Inverse of the string overload: Fixed gives F, Variable gives V, and anything else gives
        /// U, which maps back to Unspecified.
        /// </summary>
        private static string ConvertType(API.Documents.Costing.ItemCosting.OverheadType type)
        {
            if (type == API.Documents.Costing.ItemCosting.OverheadType.Fixed)
            {
                return "F";
            }
            else if (type == API.Documents.Costing.ItemCosting.OverheadType.Variable)
            {
                return "V";
            }

            return "U";
        }

        /// <summary>
        /// Maps the codes F, FO, V, VO, FP and VP to their subtype values, and anything else to
        /// Unspecified. For example FP becomes FixedPercentage, which later selects the U_FixOHPrct
        /// field of the costing detail line.
        /// </summary>
        private static API.Documents.Costing.ItemCosting.OverheadSubtype ConvertSubtype(string subtype)
        {
            if (subtype == "F")
            {
                return API.Documents.Costing.ItemCosting.OverheadSubtype.Fixed;
            }
            else if (subtype == "FO")
            {
                return API.Documents.Costing.ItemCosting.OverheadSubtype.FixedOther;
            }
            else if (subtype == "V")
            {
                return API.Documents.Costing.ItemCosting.OverheadSubtype.Variable;
            }
            else if (subtype == "VO")
            {
                return API.Documents.Costing.ItemCosting.OverheadSubtype.VariableOther;
            }
            else if (subtype == "FP")
            {
                return API.Documents.Costing.ItemCosting.OverheadSubtype.FixedPercentage;
            }
            else if (subtype == "VP")
            {
                return API.Documents.Costing.ItemCosting.OverheadSubtype.VariablePercentage;
            }

            return API.Documents.Costing.ItemCosting.OverheadSubtype.Unspecified;
        }

        /// <summary>
        /// Inverse of the string overload. Unspecified or unknown values give U, which converts
        /// back to Unspecified and so fails Validate.
        /// </summary>
        private static string ConvertSubtype(API.Documents.Costing.ItemCosting.OverheadSubtype type)
        {
            if (type == API.Documents.Costing.ItemCosting.OverheadSubtype.Fixed)
            {
                return "F";
            }
            else if (type == API.Documents.Costing.ItemCosting.OverheadSubtype.FixedOther)
            {
                return "FO";
            }
            else if (type == API.Documents.Costing.ItemCosting.OverheadSubtype.Variable)
            {
                return "V";
            }
            else if (type == API.Documents.Costing.ItemCosting.OverheadSubtype.VariableOther)
            {
                return "VO";
            }
            else if (type == API.Documents.Costing.ItemCosting.OverheadSubtype.FixedPercentage)
            {
                return "FP";
            }
            else if (type == API.Documents.Costing.ItemCosting.OverheadSubtype.VariablePercentage)
            {
                return "VP";
            }

            return "U";
        }

        /// <summary>
        /// Builds the rows to display. Definitions must exist, or an error is thrown. Existing
        /// document lines are then loaded, and every definition of the selected Type that the
        /// document lacks is added with value 0 and the selected Subtype.
        /// </summary>
        private void Initialize()
        {
            InitializeOverheadCosts();

            if (OverheadCosts.Count == 0)
            {
                throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ThereAreNoOverheadTypesDefinedInSystemError"));
            }

            InitializeItemCostingOverheadCosts();

            if (ItemCostingOverheadCosts.Count == 0)
            {
                // No matching lines on the document yet, so every definition of the selected type
                // is offered. If none exist, Fixed and Variable each throw their own error; for
                // any other Type nothing is thrown and the list stays empty.
                var queryResult = OverheadCosts.Where(x => x.Type == Type);

                if (queryResult == null || queryResult.Count() == 0)
                {
                    if (Type == API.Documents.Costing.ItemCosting.OverheadType.Fixed)
                    {
                        throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ThereAreNoFixedOverheadTypesDefinedError"));
                    }
                    else if (Type == API.Documents.Costing.ItemCosting.OverheadType.Variable)
                    {
                        throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ThereAreNoVariableOverheadTypesDefinedError"));
                    }
                }

                foreach (var result in queryResult)
                {
                    ItemCostingOverheadCosts.Add(new OverheadCostDefinition(result.Code, result.Name, result.Type, Subtype, 0d));
                }
            }
            else
            {
                // Matching lines exist, so only definitions whose Code is not yet present are
                // added, and existing rows keep their stored values. Example: the document has A=5
                // and the definitions of this type are A and B, giving rows A=5 and B=0.
                var queryResult = OverheadCosts.Where(x => x.Type == Type);

                if (queryResult != null)
                {
                    foreach (var element in queryResult)
                    {
                        // Matching on Code alone is enough here because the existing rows were
                        // already filtered to this warehouse, type and subtype.
                        var existingValue = ItemCostingOverheadCosts.Where(x => x.Code == element.Code).FirstOrDefault();

                        if (existingValue == null)
                        {
                            ItemCostingOverheadCosts.Add(new OverheadCostDefinition(element.Code, element.Name, element.Type, Subtype, 0d));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs Initialize first, so errors about missing definitions are thrown before the
        /// selection form opens. It then loads the form and fills its data table and user data
        /// sources.
        /// </summary>
        public void Display()
        {
            try
            {
                Initialize();

                var systemForm = FormDispatcher.Dispatch("ITCOvrCst").LoadForm();
                var dataSource = systemForm.DataSources;
                var dataTables = dataSource.DataTables;
                var dataTable = dataTables.Item("Data");
                var dataRows = dataTable.Rows;
                var userDataSources = dataSource.UserDataSources;
                var dsParentFormId = userDataSources.Item("ParentForm");
                var dsItemCostId = userDataSources.Item("ItemCostId");
                var dsWarehouse = userDataSources.Item("Warehouse");
                var dsType = userDataSources.Item("Type");
                var dsSubtype = userDataSources.Item("Subtype");
                var items = systemForm.Items;
                var dataItem = items.Item("DataMtx");
                // Every COM object obtained above is released in the inner finally, in roughly the
                // reverse order of acquisition.
                var matrix = dataItem.Specific as SAPbouiCOM.Matrix;

                try
                {
                    // Freeze stops redrawing while rows are added. It is undone in the finally
                    // block even if filling fails.
                    systemForm.Freeze(true);

                    // These user data sources are the only link from the selection form back to
                    // the costing form. The static Get helpers read them in Validate and
                    // UpdateItemCostingForm.
                    dsParentFormId.ValueEx = ItemCostingFormId;
                    dsItemCostId.ValueEx = ItemCostingCode;
                    dsWarehouse.ValueEx = Warehouse;
                    dsType.ValueEx = ConvertType(Type);
                    dsSubtype.ValueEx = ConvertSubtype(Subtype);

                    foreach (var element in ItemCostingOverheadCosts)
                    {
                        dataRows.Add();
                        // Rows.Add appends, so the new row is the last one. RowNo is the 1-based
                        // position, so the third row gets index 2 and RowNo 3.
                        int index = dataRows.Count - 1;

                        dataTable.SetValue("RowNo", index, index + 1);
                        dataTable.SetValue("Code", index, element.Code);
                        dataTable.SetValue("Name", index, element.Name);
                        dataTable.SetValue("Type", index, ConvertType(element.Type));
                        // The subtype comes from the manager, not the element, so every row
                        // carries the selected subtype. GetOverheadCosts later reads it back per
                        // row.
                        dataTable.SetValue("Subtype", index, ConvertSubtype(Subtype));
                        dataTable.SetValue("Value", index, element.Value);
                    }

                    // Copies the data table into the matrix once all rows are set.
                    matrix.LoadFromDataSourceEx(false);
                }
                finally
                {
                    systemForm.Freeze(false);

                    Core.DI.Tools.Memory.ReleaseComObject(matrix);
                    Core.DI.Tools.Memory.ReleaseComObject(dataItem);
                    Core.DI.Tools.Memory.ReleaseComObject(items);
                    Core.DI.Tools.Memory.ReleaseComObject(dsSubtype);
                    Core.DI.Tools.Memory.ReleaseComObject(dsType);
                    Core.DI.Tools.Memory.ReleaseComObject(dsWarehouse);
                    Core.DI.Tools.Memory.ReleaseComObject(dsItemCostId);
                    Core.DI.Tools.Memory.ReleaseComObject(dsParentFormId);
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                    Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                    Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    Core.DI.Tools.Memory.ReleaseComObject(systemForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks the selection form before it is applied, throwing a translated message at the
        /// first failing rule. The rules are checked in order: form type, a parent form id that is
        /// present and still open, costing code, type and subtype codes that convert to known
        /// values, and warehouse. It then checks that the parent still shows the same document and
        /// that it has a costing detail line for the warehouse.
        /// </summary>
        private static void Validate(SAPbouiCOM.Form form)
        {
            if (form.TypeEx != "DORBEFEN_ITCOverCst")
            {
                throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_InvalidFormError"));
            }

            var parentFormId = GetParentFormId(form);

            if (string.IsNullOrEmpty(parentFormId))
            {
                throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_InvalidItemCostingFormError"));
            }
            else
            {
                try
                {
                    // Only checks that the parent form can still be fetched. Any exception from
                    // that lookup is reported as a closed form, and the returned object is
                    // released at once.
                    Core.DI.Tools.Memory.ReleaseComObject(Core.Connection.ConnectionHolder.Application.Forms.Item(parentFormId));
                }
                catch
                {
                    throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ItemCostingFormIsClosedError"));
                }
            }

            var itemCostingCode = GetItemCostingCode(form);

            if (string.IsNullOrEmpty(itemCostingCode))
            {
                throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ItemCostingCodeIsInvalidError"));
            }

            var type = GetType(form);

            if (string.IsNullOrEmpty(type) || ConvertType(type) == API.Documents.Costing.ItemCosting.OverheadType.Unspecified)
            {
                throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_TypeIsInvalidError"));
            }

            var subtype = GetSubtype(form);

            if (string.IsNullOrEmpty(subtype) || ConvertSubtype(subtype) == API.Documents.Costing.ItemCosting.OverheadSubtype.Unspecified)
            {
                throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_SubtypeIsInvalidError"));
            }

            var warehouseCode = GetWarehouseCode(form);

            if (string.IsNullOrEmpty(warehouseCode))
            {
                throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_WarehouseIsInvalidError"));
            }

            // Loads the parent form again as a document to compare its code. The form object is
            // released after loading, even if loading throws.
            var parentForm = Core.Connection.ConnectionHolder.Application.Forms.Item(parentFormId);
            var document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemCosting) as API.Documents.Costing.ItemCosting.IItemCosting;
            try
            {
                document.LoadFromForm(parentForm);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(parentForm);
            }

            // A different code means the parent form now holds another costing document than the
            // one the selection was made for.
            if (document.Code != itemCostingCode)
            {
                throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ItemCostingDataOnTheFormIsDifferentError"));
            }

            // Throws when no costing detail line has this warehouse, since the totals written
            // later would have no line to go to.
            var queryResult = document.CostingDetails.Where(x => x.U_WhsCode == warehouseCode).FirstOrDefault();

            if (queryResult == null || queryResult.Count() == 0)
            {
                throw new Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_NoCostingDetailsWithSpecifiedWarehouseError"));
            }
        }

        /// <summary>
        /// Applies the selection form to its parent costing form. Validation failures are shown on
        /// the status bar and end the method without throwing; later failures propagate to the
        /// caller.
        /// </summary>
        public static void UpdateItemCostingForm(SAPbouiCOM.Form form)
        {
            try
            {
                try
                {
                    Validate(form);
                }
                catch (Exception ex)
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }

                // An empty matrix leaves everything unchanged and the selection form open.
                var overheadCosts = GetOverheadCosts(form);

                if (overheadCosts.Count() > 0)
                {
                    var parentForm = Core.Connection.ConnectionHolder.Application.Forms.Item(GetParentFormId(form));

                    try
                    {
                        string warehouse;

                        // Changes are made on a document loaded from the parent form and written
                        // back with LoadToForm near the end. If a step throws before that, the
                        // parent form is not updated.
                        var document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemCosting) as API.Documents.Costing.ItemCosting.IItemCosting;
                        document.LoadFromForm(parentForm);

                        warehouse = GetWarehouseCode(form);

                        // Makes the last overhead line current and calls Add, so a fresh line is
                        // ready for the first inserted cost. Each inserted cost calls Add again,
                        // and the code always fills the last line.
                        document.OverheadCosts.SetCurrentLine(document.OverheadCosts.Count - 1);
                        document.OverheadCosts.Add();

                        foreach (var cost in overheadCosts)
                        {
                            // A cost matches only when warehouse, code, type and subtype all
                            // agree. With no match it is written into the last line; with a match
                            // only the Value of the first matching line changes.
                            var queryResult = document.OverheadCosts.Where(x => x.U_WhsCode == warehouse && x.U_OverheadTypeCode == cost.Code && x.U_OverheadType == cost.Type && x.U_OverheadSubtype == cost.Subtype).FirstOrDefault();

                            if (queryResult == null || queryResult.Count() == 0)
                            {
                                document.OverheadCosts.SetCurrentLine(document.OverheadCosts.Count - 1);

                                document.OverheadCosts.U_WhsCode = warehouse;
                                document.OverheadCosts.U_OverheadTypeCode = cost.Code;
                                document.OverheadCosts.U_OverheadTypeName = cost.Name;
                                document.OverheadCosts.U_OverheadType = cost.Type;
                                document.OverheadCosts.U_OverheadSubtype = cost.Subtype;
                                document.OverheadCosts.U_Value = cost.Value;

                                document.OverheadCosts.Add();
                            }
                            else
                            {
                                int count = document.OverheadCosts.Count;

                                for (int i = 0; i < count; i++)
                                {
                                    document.OverheadCosts.SetCurrentLine(i);

                                    if (document.OverheadCosts.U_WhsCode == warehouse && document.OverheadCosts.U_OverheadTypeCode == cost.Code && document.OverheadCosts.U_OverheadType == cost.Type && document.OverheadCosts.U_OverheadSubtype == cost.Subtype)
                                    {
                                        document.OverheadCosts.U_Value = cost.Value;

                                        break;
                                    }
                                }
                            }
                        }

                        // The subtype read from the selection form picks which one field of the
                        // warehouse's costing detail line gets the summed value. For example,
                        // costs 10 and 2.5 under subtype VO set U_VarOHOther to 12.5.
                        var subtype = ConvertSubtype(GetSubtype(form));

                        int countCD = document.CostingDetails.Count;

                        for (int i = 0; i < countCD; i++)
                        {
                            document.CostingDetails.SetCurrentLine(i);

                            if (document.CostingDetails.U_WhsCode == warehouse)
                            {
                                if (subtype == API.Documents.Costing.ItemCosting.OverheadSubtype.Fixed)
                                {
                                    document.CostingDetails.U_FixOH = GetTotal(overheadCosts);
                                }
                                else if (subtype == API.Documents.Costing.ItemCosting.OverheadSubtype.FixedOther)
                                {
                                    document.CostingDetails.U_FixOHOther = GetTotal(overheadCosts);
                                }
                                else if (subtype == API.Documents.Costing.ItemCosting.OverheadSubtype.Variable)
                                {
                                    document.CostingDetails.U_VarOH = GetTotal(overheadCosts);
                                }
                                else if (subtype == API.Documents.Costing.ItemCosting.OverheadSubtype.VariableOther)
                                {
                                    document.CostingDetails.U_VarOHOther = GetTotal(overheadCosts);
                                }
                                else if (subtype == API.Documents.Costing.ItemCosting.OverheadSubtype.FixedPercentage)
                                {
                                    document.CostingDetails.U_FixOHPrct = GetTotal(overheadCosts);
                                }
                                else if (subtype == API.Documents.Costing.ItemCosting.OverheadSubtype.VariablePercentage)
                                {
                                    document.CostingDetails.U_VarOHPrct = GetTotal(overheadCosts);
                                }

                                // Only the first costing detail line for the warehouse is updated.
                                break;
                            }
                        }

                        // The parent form is frozen for the rest of the update. The finally block
                        // unfreezes it and releases the form object.
                        parentForm.Freeze(true);

                        // The selection data stored on the parent form under this key decides
                        // whether subtotals are recalculated and pushed into the rolled costs.
                        // Without it, only the overhead lines and the detail field are written.
                        OverheadCostsSelectionData dataObj = Core.UI.Tools.FormDataHolder.GetResource(parentForm.UniqueID, "MultistructureOverheadCosts");

                        if (dataObj != null)
                        {
                            // Recalculates the costing details so the subtotal read below reflects
                            // the field just set.
                            document.CostingDetails.Recalculate();

                            if (dataObj.Type == API.Documents.Costing.ItemCosting.OverheadType.Fixed)
                            {
                                if (UI.Forms.Custom.Costing.ItemCosting.ItemCostingForm.CostHolder.ContainsKey(parentForm.UniqueID))
                                {
                                    var itemCosting = UI.Forms.Custom.Costing.ItemCosting.ItemCostingForm.CostHolder[parentForm.UniqueID].Where(x => x.Warehouse == warehouse).FirstOrDefault();

                                    if (itemCosting != null)
                                    {
                                        // Diff moves the cached subtotal for this warehouse up to
                                        // the recalculated one. The same difference is added to
                                        // each used rolled-cost line of the warehouse. Example:
                                        // cached 100 and new 130 give diff 30, so the cache
                                        // becomes 130 and ATLFixOH, ATLTotal, TCFixOH and TCTotal
                                        // each rise by 30.
                                        var diff = document.CostingDetails.U_FixOHSubTotal - itemCosting.FixedOhSubTotal;
                                        itemCosting.FixedOhSubTotal += diff;

                                        // The rolled-cost fields are decimal, so the difference is
                                        // converted once before the loop.
                                        var decDiff = Convert.ToDecimal(diff);

                                        foreach (var item in document.RolledCostPrecision.Where(d => d.DS_IsUsed)
                                                                                          .Where(d => d.U_WhsCode == warehouse))
                                        {
                                            item.ATLFixOH = item.ATLFixOH + decDiff;
                                            item.ATLTotal = item.ATLTotal + decDiff;

                                            item.TCFixOH = item.TCFixOH + decDiff;
                                            item.TCTotal = item.TCTotal + decDiff;
                                        }                                        
                                    }
                                }
                            }
                            else if (dataObj.Type == API.Documents.Costing.ItemCosting.OverheadType.Variable)
                            {
                                if (UI.Forms.Custom.Costing.ItemCosting.ItemCostingForm.CostHolder.ContainsKey(parentForm.UniqueID))
                                {
                                    var itemCosting = UI.Forms.Custom.Costing.ItemCosting.ItemCostingForm.CostHolder[parentForm.UniqueID].Where(x => x.Warehouse == warehouse).FirstOrDefault();

                                    if (itemCosting != null)
                                    {
                                        // Same step as the fixed branch, using the variable
                                        // subtotal and the VarOH and total fields.
                                        var diff = document.CostingDetails.U_VarOHSubTotal - itemCosting.VariableOhSubTotal;
                                        itemCosting.VariableOhSubTotal += diff;

                                        var decDiff = Convert.ToDecimal(diff);

                                        foreach (var item in document.RolledCostPrecision.Where(d => d.DS_IsUsed)
                                                                                          .Where(d => d.U_WhsCode == warehouse))
                                        {
                                            item.ATLVarOH = item.ATLVarOH + decDiff;
                                            item.ATLTotal = item.ATLTotal + decDiff;

                                            item.TCVarOH = item.TCVarOH + decDiff;
                                            item.TCTotal = item.TCTotal + decDiff;
                                        }
                                    }
                                }
                            }

                        }

                        // Writes the whole modified document back to the parent form.
                        document.LoadToForm(parentForm);

                        // Marks a form not in add mode as updated so its changes count as pending;
                        // a form in add mode stays in add mode.
                        if (parentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            parentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }

                        // The selection form closes only after the parent form has been updated.
                        form.Close();
                    }
                    finally
                    {
                        parentForm.Freeze(false);

                        Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sum of Value over all rows. The caller only reaches it when the list has at least one
        /// row.
        /// </summary>
        private static double GetTotal(List<OverheadCostDefinition> costs)
        {
            return costs.Sum(x => x.Value);
        }

        /// <summary>
        /// Reads one user data source written by Display. The return value is taken before the
        /// finally block releases the COM objects; the other Get helpers follow the same pattern.
        /// </summary>
        private static string GetParentFormId(SAPbouiCOM.Form form)
        {
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var dsParentFormId = userDataSources.Item("ParentForm");

            try
            {
                return dsParentFormId.ValueEx;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(dsParentFormId);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }

        private static string GetItemCostingCode(SAPbouiCOM.Form form)
        {
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var dsItemCostId = userDataSources.Item("ItemCostId");

            try
            {
                return dsItemCostId.ValueEx;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(dsItemCostId);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }

        private static string GetWarehouseCode(SAPbouiCOM.Form form)
        {
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var dsWarehouse = userDataSources.Item("Warehouse");

            try
            {
                return dsWarehouse.ValueEx;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(dsWarehouse);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }

        private static string GetType(SAPbouiCOM.Form form)
        {
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var dsType = userDataSources.Item("Type");

            try
            {
                return dsType.ValueEx;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(dsType);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }

        private static string GetSubtype(SAPbouiCOM.Form form)
        {
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var dsSubtype = userDataSources.Item("Subtype");

            try
            {
                return dsSubtype.ValueEx;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(dsSubtype);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Rebuilds the cost list from the selection form's data table. Type and subtype codes go
        /// back through the Convert methods, and Value is parsed from its string form.
        /// </summary>
        private static List<OverheadCostDefinition> GetOverheadCosts(SAPbouiCOM.Form form)
        {
            var formDataSource = form.DataSources;
            var dataTables = formDataSource.DataTables;
            var dataTable = dataTables.Item("Data");
            var dataRows = dataTable.Rows;
            var items = form.Items;
            var item = items.Item("DataMtx");
            var matrix = item.Specific as SAPbouiCOM.Matrix;

            try
            {
                // Without this flush, values typed into the matrix would not yet be in the data
                // table, and the old values would be read.
                matrix.FlushToDataSource();

                List<OverheadCostDefinition> overheadCosts = new List<OverheadCostDefinition>(1);

                int count = dataRows.Count;
                for (int i = 0; i < count; i++)
                {
                    overheadCosts.Add(new OverheadCostDefinition(dataTable.GetValue("Code", i).ToString(), dataTable.GetValue("Name", i).ToString(), ConvertType(dataTable.GetValue("Type", i).ToString()), ConvertSubtype(dataTable.GetValue("Subtype", i).ToString()), Core.UI.Tools.Converters.DoubleConverter.Converter.Convert(dataTable.GetValue("Value", i).ToString())));
                }

                return overheadCosts;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(matrix);
                Core.DI.Tools.Memory.ReleaseComObject(item);
                Core.DI.Tools.Memory.ReleaseComObject(items);
                Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                Core.DI.Tools.Memory.ReleaseComObject(formDataSource);
            }
        }
    }
}
