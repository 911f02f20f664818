/*
 * Drives the costed bill-of-materials form. Its grid "data" shows the bill as a flat tree: each
 * row has a type, a parentCode naming its parent and a guid, and an expandable row's itemCode
 * starts with '+' when collapsed or '-' when expanded. Clicking an itemCode cell serializes the
 * grid's DataTable to XML, then inserts or removes child Row elements and mirrors each removal
 * into the DataTable by guid. It then grows the table by the number of added rows and writes the
 * XML back through CostedBillOfMaterialsDataManager.LoadData. Expanding a resource queries its
 * costing and adds computed queue, setup, run and stock time rows. Changing the cost category or
 * pressing refresh rebuilds the final product, the expanded groups and the expanded resources,
 * then sets the totals.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedBillOfMaterials
{
    [EnableEvent("DORBEFEN_CostedBOM")]
    public partial class CostedBillOfMaterialsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fixes the tree markers and loads the translated labels once per handler instance, so
        /// every time row this handler builds uses the same text.
        /// </summary>
        public CostedBillOfMaterialsEventHandler()
            : base()
        {
            // A regex anchored at the start, so collapsing rewrites only the leading '-' marker
            // and leaves any '-' inside the code untouched.
            _pattern = "^-";
            _collapsed = '+';
            _expanded = '-';
            // Labels written into the resource time rows that AddResourceCosting creates, one for
            // each of the four time kinds.
            _queueTime = Translation.GetTranslatedMessage("DORBEFEN_PlanningCostingDetails_QueueTime");
            _setupTime = Translation.GetTranslatedMessage("DORBEFEN_PlanningCostingDetails_SetupTime");
            _runTime = Translation.GetTranslatedMessage("DORBEFEN_PlanningCostingDetails_RunTime");
            _stockTime = Translation.GetTranslatedMessage("DORBEFEN_PlanningCostingDetails_StockTime");
        }

        /// <summary>
        /// Handles a changed combo selection; only the cost category combo triggers work, and only
        /// after the form has been flagged as initialized.
        /// </summary>
        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The first combo-select event for a form only sets the flag, whatever item raised
                // it. This keeps that first event from rebuilding the grid; every later change of
                // "costCat" refreshes all costs.
                if ((bool)FormDataHolder.GetResource(FormUID, "CostCategoryInitialized"))
                {
                    if (itemEvent.ItemUID.Equals("costCat"))
                    {
                        var form = itemEvent.CurrentForm;
                        form.Freeze(true);
                        RefreshFormData(form);
                        form.Freeze(false);
                    }
                }
                else
                {
                    // Stored per form UID, so each open costed form keeps its own flag.
                    FormDataHolder.SetResource(FormUID, "CostCategoryInitialized", true);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles the two link buttons before the platform acts on them. SetBubbleEvent(false)
        /// suppresses the default link action, so only the form chosen here opens.
        /// </summary>
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var bom = CostedBillOfMaterialsForm.GetBillOfMaterials(itemEvent.FormUID);

                // The bill-of-materials form UID is read from shared state under
                // "DORBEFEN_OBOMCode". If that form is still open, it is brought to the front
                // instead of opening a second copy.
                if (itemEvent.ItemUID.Equals("itmLnkBtn"))
                {
                    var billOfMaterialsFormUid = FormDataHolder.GetResource("DORBEFEN_OBOMCode", "billOfMaterialsFormUid");
                    if (FormExists(billOfMaterialsFormUid))
                    {
                        (ConnectionHolder.Application.Forms.Item(billOfMaterialsFormUid) as IForm).Select();
                    }
                    else
                    {
                        API.UI.FormOpener.OpenBillOfMaterials(bom.U_ItemCode, bom.U_Revision, false);
                        // Opens the bill for the item and revision held by the costed bill.
                        SetBubbleEvent(false);
                    }
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID.Equals("revLnkBtn"))
                {
                    // Resolves the item detail code from the bill's item code before opening the
                    // item master data form for it.
                    var itemCode = API.Tools.ItemUtils.ItemDetails.GetItemDetailCode(string.Empty, bom.U_ItemCode);
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", itemCode, ObjectTypes.oItems, false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles buttons and itemCode cell clicks after the platform has processed them. The
        /// itemCode check is a separate if, so it is tested on every press, whichever button branch
        /// ran first.
        /// </summary>
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("okBtn"))
                {
                    itemEvent.CurrentForm.Close();
                }
                else if (itemEvent.ItemUID.Equals("+Btn"))
                {
                    // Reloads the grid from scratch with the bill's components for the selected
                    // cost category. Freezing the form stops it redrawing while the rows are
                    // rebuilt.
                    var form = itemEvent.CurrentForm;
                    form.Freeze(true);

                    var dt = ((Grid)form.Items.Item("data").Specific).DataTable;
                    // The table is emptied before serializing, so the XML has an empty Rows
                    // element for LoadBillOfMaterialsComponents to fill.
                    dt.Rows.Clear();
                    var xml = XDocument.Parse(dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly)).Root;
                    var rows = xml.Element("Rows");

                    var costCategory = form.DataSources.UserDataSources
                        .Item("costCat")
                        .ValueEx;
                    var bom =
                        FormDataHolder.GetResource("DORBEFEN_CostedBOM",
                            "billOfMaterialsUdo" + form.UniqueID) as IBillOfMaterial;
                    CostedBillOfMaterialsDataManager.LoadBillOfMaterialsComponents(rows, bom, costCategory);

                    // Loading the serialized XML back replaces the table contents with the rows
                    // just built.
                    dt.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml.ToString());

                    form.Freeze(false);

                }
                else if (itemEvent.ItemUID.Equals("refreshBtn"))
                {
                    var form = itemEvent.CurrentForm;
                    form.Freeze(true);
                    RefreshFormData(form);
                    form.Freeze(false);
                }

                // A click in the itemCode column toggles the clicked node between collapsed and
                // expanded. The node's type in the "type" column decides which children are added
                // or removed.
                if (itemEvent.ColUID
                    .Equals("itemCode"))
                {
                    var form = itemEvent.CurrentForm;
                    form.Freeze(true);
                    var row = itemEvent.Row;
                    var dt = GetDataTable(form);
                    // Guards against header clicks, which report a negative row, and against rows
                    // outside the table.
                    if (row < dt.Rows.Count && row >= 0)
                    {
                        var bom =
                            FormDataHolder.GetResource("DORBEFEN_CostedBOM",
                                "billOfMaterialsUdo" + form.UniqueID) as IBillOfMaterial;
                        var xml = XDocument.Parse(dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly)).Root;
                        // Row count taken before any change. After an expansion, the new count
                        // minus this one is the number of rows to add to the DataTable so LoadData
                        // has room for them.
                        int rowCount = GetRowCount(xml);
                        var rows = xml.Element("Rows");

                        // The marker is still on the code here; Expanded reads it before each
                        // branch strips the marker character and any padding spaces.
                        var code = (string)dt.GetValue("itemCode", row);
                        var itemType = (string)dt.GetValue("type", row);
                        var guid = (string)dt.GetValue("guid", itemEvent.Row);

                        // Group rows: expanding adds the bill's raw material and semi-finished
                        // rows. Collapsing removes children of both types whose parentCode equals
                        // the group's code.
                        if (IsItemOfType(NodeType.RawMaterials, itemType))
                        {
                            if (!Expanded(code))
                            {
                                // Strips the marker and the padding that follows it, so "+ Raw"
                                // becomes "Raw".
                                code = code.Remove(0, 1).TrimStart(' ');
                                var sourceElement = GetElementByGuid(rows, guid);
                                var costCategory = form.DataSources.UserDataSources
                                    .Item("costCat").ValueEx;

                                // Builds the component rows for this cost category into the XML,
                                // anchored on the group row.
                                CostedBillOfMaterialsDataManager.AddItems(sourceElement, bom, costCategory);
                                var codeNode = GetCodeElement(sourceElement);
                                // Flips the group's marker to '-' in the XML so the next click
                                // takes the collapse path.
                                codeNode.Value = codeNode.Value.Replace(_collapsed, _expanded);


                                // Only additions are counted here. If nothing was added, the table
                                // is left at its size and LoadData rewrites the existing rows.
                                int count = GetRowCount(xml) - rowCount;
                                if (count > 0)
                                {
                                    dt.Rows.Add(count);
                                }

                                // Writes the whole XML back into the DataTable, row by row.
                                CostedBillOfMaterialsDataManager.LoadData(xml, dt);
                            }
                            else
                            {
                                if (Expanded(code))
                                {
                                    code = code.Remove(0, 1).TrimStart(' ');
                                    // Both child kinds are queried by parentCode and type. The
                                    // queries are lazy and are evaluated again each time they are
                                    // used.
                                    var rs = GetChildren(rows, code, NodeType.RawMaterial);
                                    var js = GetChildren(rows, code, NodeType.SemiFinished);
                                    // The guids must be taken before Remove: once the rows leave
                                    // the XML the lazy query finds nothing. GetUniqueIds copies
                                    // the values into a list, so they stay valid.
                                    var guids = GetUniqueIds(rs);
                                    // Removes the rows from the XML; RemoveFromDataSource then
                                    // removes the matching DataTable rows by guid, keeping both
                                    // views the same size.
                                    rs.Remove();
                                    RemoveFromDataSource(dt, guids);
                                    guids = GetUniqueIds(js);
                                    js.Remove();
                                    RemoveFromDataSource(dt, guids);

                                    // Finds the clicked row again by its guid and takes its
                                    // itemCode value element, so the marker can be changed in
                                    // place.
                                    var valueElement = rows.Descendants("Value") 
                                        .Where(x => x.Value == guid)
                                        .Ancestors("Cells")
                                        .Descendants("ColumnUid")
                                        .Where(x => x.Value == "itemCode")
                                        .Select(x => x.Parent)
                                        .Elements("Value").First();

                                    // Turns the leading '-' into '+', leaving the row collapsed.
                                    valueElement.Value = Regex.Replace(valueElement.Value, _pattern, _collapsed.ToString());

                                    CostedBillOfMaterialsDataManager.LoadData(xml, dt);
                                }
                            }
                        }
                        // Coproduct group: the same expand and collapse flow as raw materials,
                        // with Coproduct children built by AddCoproducts.
                        if (IsItemOfType(NodeType.Coproducts, itemType))
                        {
                            if (!Expanded(code))
                            {
                                code = code.Remove(0, 1).TrimStart(' ');
                                var sourceElement = GetElementByGuid(rows, guid);
                                var costCategory = form.DataSources.UserDataSources
                                    .Item("costCat").ValueEx;

                                CostedBillOfMaterialsDataManager.AddCoproducts(sourceElement, bom, costCategory);
                                var codeNode = GetCodeElement(sourceElement);
                                codeNode.Value = codeNode.Value.Replace(_collapsed, _expanded);

                                int count = GetRowCount(xml) - rowCount;
                                if (count > 0)
                                {
                                    dt.Rows.Add(count);
                                }

                                CostedBillOfMaterialsDataManager.LoadData(xml, dt);
                            }
                            else
                            {
                                if (Expanded(code))
                                {

                                    code = code.Remove(0, 1).TrimStart(' ');
                                    // Only Coproduct rows are children of this group, so a single
                                    // query and removal is enough.
                                    var rs = GetChildren(rows, code, NodeType.Coproduct);
                                    var guids = GetUniqueIds(rs);
                                    rs.Remove();
                                    RemoveFromDataSource(dt, guids);

                                    var valueElement = rows.Descendants("Value")
                                        .Where(x => x.Value == guid)
                                        .Ancestors("Cells")
                                        .Descendants("ColumnUid")
                                        .Where(x => x.Value == "itemCode")
                                        .Select(x => x.Parent)
                                        .Elements("Value").First();

                                    valueElement.Value = Regex.Replace(valueElement.Value, _pattern, _collapsed.ToString());

                                    CostedBillOfMaterialsDataManager.LoadData(xml, dt);
                                }
                            }
                        }

                        // Scrap group: the same flow again, with Scrap children built by
                        // AddScraps.
                        if (IsItemOfType(NodeType.Scraps, itemType))
                        {
                            if (!Expanded(code))
                            {
                                code = code.Remove(0, 1).TrimStart(' ');
                                var sourceElement = GetElementByGuid(rows, guid);
                                var costCategory = form.DataSources.UserDataSources
                                    .Item("costCat").ValueEx;

                                CostedBillOfMaterialsDataManager.AddScraps(sourceElement, bom, costCategory);
                                var codeNode = GetCodeElement(sourceElement);
                                codeNode.Value = codeNode.Value.Replace(_collapsed, _expanded);

                                int count = GetRowCount(xml) - rowCount;
                                if (count > 0)
                                {
                                    dt.Rows.Add(count);
                                }

                                CostedBillOfMaterialsDataManager.LoadData(xml, dt);
                            }
                            else
                            {
                                if (Expanded(code))
                                {

                                    code = code.Remove(0, 1).TrimStart(' ');
                                    // Scrap rows whose parentCode equals the group's code are its
                                    // only children.
                                    var rs = GetChildren(rows, code, NodeType.Scrap);
                                    var guids = GetUniqueIds(rs);
                                    rs.Remove();
                                    RemoveFromDataSource(dt, guids);

                                    var valueElement = rows.Descendants("Value")
                                        .Where(x => x.Value == guid)
                                        .Ancestors("Cells")
                                        .Descendants("ColumnUid")
                                        .Where(x => x.Value == "itemCode")
                                        .Select(x => x.Parent)
                                        .Elements("Value").First();

                                    valueElement.Value = Regex.Replace(valueElement.Value, _pattern, _collapsed.ToString());

                                    CostedBillOfMaterialsDataManager.LoadData(xml, dt);
                                }
                            }
                        }

                        // Routing rows expand to Operation rows, and Operation rows to Resource
                        // rows. This branch and the two that follow form one else-if chain,
                        // separate from the group checks above.
                        if (IsItemOfType(NodeType.Routing, itemType))
                        {
                            if (!Expanded(code))
                            {
                                code = code.Remove(0, 1).TrimStart(' ');
                                var routingNode = GetElementByGuid(rows, guid);
                                // Operations are visited in reverse and each is inserted directly
                                // after the routing row. The final order therefore matches the
                                // bill's order: A, B, C are inserted as C, B, A and end up as
                                // routing, A, B, C.
                                foreach (var billOfMaterialRoutingOperation in bom.RoutingOperations.AsEnumerable().Reverse())
                                {
                                    var operationName = API.Tools.ItemUtils.Technology.GetOperationName(string.Empty, billOfMaterialRoutingOperation.U_OprCode);
                                    if (!string.IsNullOrEmpty(billOfMaterialRoutingOperation.U_OprCode) && billOfMaterialRoutingOperation.U_RtgCode.Equals(code))
                                    {
                                        // Each new operation row starts collapsed, with extra
                                        // spaces after the '+' for indentation. The operation
                                        // branch later reads this row's parentCode as the routing
                                        // code and its aux value as the routing-operation id, so
                                        // both are set here.
                                        var record = CostedBillOfMaterialsDataManager.CreateRecordElement(
                                            code, "+   " + billOfMaterialRoutingOperation.U_OprCode, operationName, string.Empty,
                                            NodeType.Operation.ToString(), string.Empty, string.Empty, string.Empty, string.Empty,
                                            string.Empty, string.Empty, string.Empty, string.Empty, billOfMaterialRoutingOperation.U_RtgOprCode.ToString());
                                        routingNode.AddAfterSelf(record);
                                    }
                                }

                                var element = GetCodeElement(routingNode);
                                // Only the first character is replaced, so a '+' elsewhere in the
                                // routing code stays.
                                element.Value = Regex.Replace(element.Value, "^" + Regex.Escape(_collapsed.ToString()), _expanded.ToString());
                                int count = GetRowCount(xml) - rowCount;
                                if (count > 0)
                                {
                                    dt.Rows.Add(count);
                                }

                                CostedBillOfMaterialsDataManager.LoadData(xml, dt);
                            }
                            else
                            {
                                if (Expanded(code))
                                {
                                    code = code.Remove(0, 1).TrimStart(' ');
                                    // Operations of this routing are found by parentCode equal to
                                    // the routing code.
                                    var operations = GetChildren(rows, code, NodeType.Operation);
                                    var guids = GetUniqueIds(operations);
                                    // Each operation's resources and their time rows are removed
                                    // first. Those rows are found only through their parentCode,
                                    // so they would stay behind as orphans if the operation rows
                                    // went first.
                                    foreach (var operation in operations.Reverse())
                                    {
                                        RemoveOperationResources(rows, operation, dt);
                                    }

                                    // The operation guids were copied before any removal, so they
                                    // still identify the rows to drop from the DataTable.
                                    operations.Remove();
                                    RemoveFromDataSource(dt, guids);

                                    var valueElement = rows.Descendants("Value")
                                        .Where(x => x.Value == guid)
                                        .Ancestors("Cells")
                                        .Descendants("ColumnUid")
                                        .Where(x => x.Value == "itemCode")
                                        .Select(x => x.Parent)
                                        .Elements("Value").First();

                                    valueElement.Value = Regex.Replace(valueElement.Value, _pattern, _collapsed.ToString());

                                    CostedBillOfMaterialsDataManager.LoadData(xml, dt);
                                }
                            }
                        }
                        else if (IsItemOfType(NodeType.Operation, itemType))
                        {
                            // Expanding an operation lists its default resources from the bill,
                            // one collapsed Resource row each.
                            if (!Expanded(code))
                            {
                                code = code.Remove(0, 1).TrimStart(' ');

                                var operationNode = GetElementByGuid(rows, guid);
                                // parentCode holds the routing code and aux holds the
                                // routing-operation id, both set when the routing was expanded.
                                // Both are needed because the same operation code can appear more
                                // than once.
                                var parentCode = operationNode.Descendants("ColumnUid").Where(x => x.Value == "parentCode")
                                        .First().Parent.Element("Value").Value;
                                var operationId = operationNode.Descendants("ColumnUid").Where(x => x.Value == "aux")
                                        .First().Parent.Element("Value").Value;

                                // Reverse iteration with AddAfterSelf keeps the resources in the
                                // bill's order under the operation.
                                foreach (var resource in bom.RoutingOperationResources.AsEnumerable().Reverse())
                                {
                                    // A resource is shown only if it has a code, belongs to this
                                    // routing, routing-operation id and operation, and is marked
                                    // default ("Y").
                                    if (!string.IsNullOrEmpty(resource.U_RscCode) &&
                                        resource.U_RtgCode.Equals(parentCode) &&
                                        resource.U_RtgOprCode.ToString().Equals(operationId) &&
                                        resource.U_OprCode.Equals(code) && resource.U_IsDefault.Equals("Y"))
                                    {
                                        var resourceName = API.Tools.ItemUtils.Technology.GetResourceName(string.Empty, resource.U_RscCode);

                                        // The operation id goes into the new row. GetAuxData reads
                                        // it back when the resource is expanded, to get the
                                        // calculation quantity.
                                        var toAdd = CostedBillOfMaterialsDataManager.CreateRecordElement(code, "+     " + resource.U_RscCode, resourceName, string.Empty, NodeType.Resource.ToString(),
                                            string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, operationId);
                                        operationNode.AddAfterSelf(toAdd);
                                    }
                                }

                                var element = operationNode.Descendants("ColumnUid")
                                    .Where(x => x.Value == "itemCode")
                                    .First().Parent.Element("Value");

                                // Only the leading '+' is swapped for '-', marking the operation
                                // expanded.
                                element.Value = Regex.Replace(element.Value, "^" + Regex.Escape(_collapsed.ToString()), _expanded.ToString());
                                int count = GetRowCount(xml) - rowCount;
                                if (count > 0)
                                {
                                    dt.Rows.Add(count);
                                }

                                CostedBillOfMaterialsDataManager.LoadData(xml, dt);
                            }
                            else
                            {
                                if (Expanded(code))
                                {
                                    code = code.Remove(0, 1).TrimStart(' ');

                                    // The clicked operation row is the anchor for finding its
                                    // children.
                                    var parent = GetElementByGuid(rows, guid);
                                    // The children of an operation are the Resource and
                                    // ResourceTime rows that directly follow it. ResourceTime rows are left out
                                    // here because RemoveResourcesTimes removes them per resource.
                                    var children = parent.NodesAfterSelf()
                                        .Select(x => x as XElement)
                                        .TakeWhile(x => new[] { NodeType.Resource.ToString(), NodeType.ResourceTime.ToString() }
                                            .Contains(x.Descendants("ColumnUid")
                                            .Where(y => y.Value == "type")
                                            .Select(y => y.Parent).Elements("Value").First().Value))
                                        .Where(x => !x.Descendants("ColumnUid")
                                            .Where(y => y.Value == "type")
                                            .Select(y => y.Parent).Elements("Value").First().Value
                                            .Equals(NodeType.ResourceTime.ToString()));
                                    // Guids are copied before anything is removed. The children
                                    // query is lazy, and after the time rows go it yields the same
                                    // Resource rows, since they then directly follow the
                                    // operation.
                                    var guids = GetUniqueIds(children);

                                    // For each resource, its time rows are removed first, from
                                    // both the XML and the DataTable.
                                    foreach (var child in children.Reverse())
                                    {
                                        RemoveResourcesTimes(rows, child, dt);
                                    }

                                    // Removes the resource rows from the XML, then from the
                                    // DataTable by the saved guids.
                                    children.Remove();
                                    RemoveFromDataSource(dt, guids);

                                    var codeElement = GetCodeElement(parent);
                                    codeElement.Value = Regex.Replace(codeElement.Value, _pattern, _collapsed.ToString());

                                    CostedBillOfMaterialsDataManager.LoadData(xml, dt);
                                }
                            }
                        }
                        else if (IsItemOfType(NodeType.Resource, itemType))
                        {
                            // Expanding a resource computes its time and cost rows for the bill,
                            // routing, operation and cost category shown on the form.
                            if (!Expanded(code))
                            {
                                code = code.Remove(0, 1).TrimStart(' ');

                                XElement resource = GetElementByGuid(rows, guid);

                                // The resource code and the aux value (the routing-operation id)
                                // are read from the row itself.
                                var resourceCode = CostedBillOfMaterialsDataManager.GetElementCode(resource);
                                var auxData = CostedBillOfMaterialsDataManager.GetAuxData(resource);
                                // Item1 is the parent operation's code and Item2 its routing code.
                                // Note the order in the calls below: routing first, then
                                // operation.
                                var routingOperationCodes = GetRoutingAndOperationCode(resource);
                                // The bill's calculation quantity for this routing and operation
                                // id drives the run-time formulas. int.Parse throws if aux is
                                // empty or not a whole number.
                                var calcQuantity = bom.GetCalculationQuantity(routingOperationCodes.Item2, int.Parse(auxData));

                                // Bill and revision codes come from the form's user data sources,
                                // not from the bill object.
                                var bomCode = form.DataSources.UserDataSources.Item("itm").ValueEx;
                                var revCode = form.DataSources.UserDataSources.Item("rev").ValueEx;
                                var costCategory = form.DataSources.UserDataSources.Item("costCat").ValueEx;

                                // Reads the costing record for this bill, revision, routing,
                                // operation, resource and cost category.
                                var resourceDataDto = GetResourceCosting(bomCode, revCode, routingOperationCodes.Item2, routingOperationCodes.Item1, resourceCode, costCategory);

                                // Inserts up to four ResourceTime rows directly after the resource
                                // row, using the batch size to spread fixed times.
                                AddResourceCosting(code, resource, resourceDataDto, calcQuantity, bom.U_BatchSize);

                                var codeElement = resource.Descendants("ColumnUid")
                                    .Where(x => x.Value == "itemCode")
                                    .First().Parent.Element("Value");

                                // Marks the resource expanded so the next click removes its time
                                // rows.
                                codeElement.Value = Regex.Replace(codeElement.Value, "^" + Regex.Escape(_collapsed.ToString()), _expanded.ToString());
                                int count = GetRowCount(xml) - rowCount;
                                if (count > 0)
                                {
                                    dt.Rows.Add(count);
                                }

                                CostedBillOfMaterialsDataManager.LoadData(xml, dt);
                            }
                            else
                            {
                                if (Expanded(code))
                                {
                                    code = code.Remove(0, 1).TrimStart(' ');

                                    // The time rows are the ResourceTime rows whose parentCode
                                    // equals this resource's code.
                                    var toRemove = rows.Descendants("ColumnUid")
                                        .Where(x => x.Value == "parentCode")
                                        .Select(x => x.Parent)
                                        .Elements("Value")
                                        .Where(x => x.Value == code)
                                        .Ancestors("Cells")
                                        .Descendants("ColumnUid")
                                        .Where(x => x.Value == "type")
                                        .Select(x => x.Parent).Elements("Value").Where(x => x.Value == NodeType.ResourceTime.ToString())
                                        .Ancestors("Row");

                                    // Guids are copied before the XML removal; they are applied to
                                    // the DataTable after the marker is reset.
                                    var guids = GetUniqueIds(toRemove);
                                    toRemove.Remove();

                                    var valueElement = rows.Descendants("Value")
                                        .Where(x => x.Value == guid)
                                        .Ancestors("Cells")
                                        .Descendants("ColumnUid")
                                        .Where(x => x.Value == "itemCode")
                                        .Select(x => x.Parent)
                                        .Elements("Value").First();

                                    // Resets the resource's marker to '+'.
                                    valueElement.Value = Regex.Replace(valueElement.Value, _pattern, _collapsed.ToString());

                                    RemoveFromDataSource(dt, guids);

                                    CostedBillOfMaterialsDataManager.LoadData(xml, dt);
                                }
                            }
                        }
                    }
                    // Unfreezing here lets the grid redraw once, after all the XML and DataTable
                    // changes.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Opens the master data behind a grid link by the row's type. Types without a branch keep
        /// the platform's default link action.
        /// </summary>
        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var dt = ((Grid)itemEvent.CurrentForm.Items.Item("data").Specific).DataTable;
                // Group rows, time rows and unknown types all map to RawMaterial, which has no
                // branch below.
                var nodeType = GetCurrentNodeType(dt, itemEvent.Row);
                var code = GetItemCode(dt, itemEvent.Row, nodeType);
                var revisionCode = GetRevisionCode(dt, itemEvent.Row);

                // Semi-finished rows open their own bill, using the revision stored in the row's
                // "revTime" cell.
                if (nodeType.Equals(NodeType.SemiFinished))
                {
                    API.UI.FormOpener.OpenBillOfMaterials(code, revisionCode, false);
                    SetBubbleEvent(false);
                }
                else if (nodeType.Equals(NodeType.Routing))
                {
                    // A routing link opens the technology of the bill on the form, so the row's
                    // revision is replaced by the form's.
                    var bomCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("itm").ValueEx;
                    revisionCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("rev").ValueEx;

                    API.UI.FormOpener.OpenBillOfMaterialsTechnology(bomCode, revisionCode);
                    SetBubbleEvent(false);
                }
                else if (nodeType.Equals(NodeType.Operation))
                {
                    // Looks up the record Code in "@DORBEFEN_OOPR" whose U_OprCode equals the
                    // row's code. The master data form is opened by that Code.
                    var operationCode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OOPR", 
                        "Code", "U_OprCode", code);
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", operationCode, ObjectTypes.oOperation, false);
                    SetBubbleEvent(false);
                }
                else if (nodeType.Equals(NodeType.Resource))
                {
                    // Same lookup for resources in "@DORBEFEN_ORSC", matched on U_RscCode.
                    var resourceCode = QueryManager.ExecuteSimpleQuery<string>(
                        string.Empty, "@DORBEFEN_ORSC", 
                        "Code", "U_RscCode", code);
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCode, ObjectTypes.oResources, false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the grid for the current cost category while keeping which groups and resources
        /// are expanded. It works on one XML copy and mirrors every removal into the DataTable,
        /// then loads the XML back.
        /// </summary>
        private void RefreshFormData(Form form)
        {
            // The bill, item, revision and cost category are all read again, so a changed cost
            // category is used throughout.
            var bom = FormDataHolder.GetResource("DORBEFEN_CostedBOM",
                "billOfMaterialsUdo" + form.UniqueID) as IBillOfMaterial;
            var itemCode = form.DataSources.UserDataSources.Item("itm").ValueEx;
            var revision = form.DataSources.UserDataSources.Item("rev").ValueEx;
            var costCategory = form.DataSources.UserDataSources.Item("costCat").ValueEx;

            var dt = ((Grid)form.Items.Item("data").Specific).DataTable;
            // The whole grid is parsed once; every step below edits this XML copy.
            var xml = XElement.Parse(dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly));

            // removing final product
            var finalProducts = xml
                .Descendants("ColumnUid").Where(x => x.Value == "type")
                .Ancestors("Cell")
                .Elements("Value")
                .Where(x => x.Value == NodeType.FinalProduct.ToString())
                .Ancestors("Row");

            // The guids are copied before Remove, so the removed rows can still be found in the
            // DataTable.
            var guids = GetUniqueIds(finalProducts);
            finalProducts.Remove();
            RemoveFromDataSource(dt, guids);

            // adding final product
            CostedBillOfMaterialsDataManager.AddFinalProduct(xml.FirstNode as XElement, NodeType.FinalProduct, bom, costCategory);

            // Assumes the grid has a RawMaterials group row: First below throws if none is found.
            var rawMaterials = xml
                .Descendants("ColumnUid").Where(x => x.Value == "type")
                .Ancestors("Cell").Elements("Value")
                .Where(x => x.Value == NodeType.RawMaterials.ToString()).Ancestors("Row");

            // checking if raw materials item is expanded
            if (rawMaterials.Descendants("ColumnUid").Where(x => x.Value == "itemCode")
                .Ancestors("Cell").Elements("Value").First().Value.StartsWith("-"))
            {
                // remove expanded items and add new items
                var rawMaterialNodes = xml.Descendants("ColumnUid").Where(x => x.Value == "type")
                    .Ancestors("Cell").Elements("Value")
                    .Where(x => x.Value == NodeType.RawMaterial.ToString() || x.Value == NodeType.SemiFinished.ToString())
                    .Ancestors("Row");

                // Every RawMaterial and SemiFinished row in the grid is replaced, not only those
                // under this group. AddItems then rebuilds them with the current costs.
                var rawMaterialNodeIds = GetUniqueIds(rawMaterialNodes);
                rawMaterialNodes.Remove();
                RemoveFromDataSource(dt, rawMaterialNodeIds);

                // adding new items
                CostedBillOfMaterialsDataManager.AddItems(rawMaterials.First(), bom, costCategory);
            }
            
            // removing coproducts
            var coProducts = xml
                .Descendants("ColumnUid").Where(x => x.Value == "type")
                .Ancestors("Cell").Elements("Value")
                .Where(x => x.Value == NodeType.Coproducts.ToString()).Ancestors("Row");

            // Only an expanded group (itemCode starting with '-') is rebuilt. A collapsed group
            // has no child rows, and its children are built fresh when it is next expanded.
            if (coProducts.Descendants("ColumnUid").Where(x => x.Value == "itemCode")
                .Ancestors("Cell").Elements("Value").First().Value.StartsWith("-"))
            {
                // All Coproduct rows are dropped before AddCoproducts recreates them.
                var coProductsNodes = xml.Descendants("ColumnUid").Where(x => x.Value == "type")
                    .Ancestors("Cell").Elements("Value")
                    .Where(x => x.Value == NodeType.Coproduct.ToString()).Ancestors("Row");

                var coProductsNodeIds = GetUniqueIds(coProductsNodes);
                coProductsNodes.Remove();
                RemoveFromDataSource(dt, coProductsNodeIds);

                // adding new items
                CostedBillOfMaterialsDataManager.AddCoproducts(coProducts.First(), bom, costCategory);
            }

            // removing scraps
            var scraps = xml
                .Descendants("ColumnUid").Where(x => x.Value == "type")
                .Ancestors("Cell").Elements("Value")
                .Where(x => x.Value == NodeType.Scraps.ToString()).Ancestors("Row");

            // Scraps follow the same rule: rebuilt only when the group shows its children.
            if (scraps.Descendants("ColumnUid").Where(x => x.Value == "itemCode")
                .Ancestors("Cell").Elements("Value").First().Value.StartsWith("-"))
            {
                var scrapNodes = xml.Descendants("ColumnUid").Where(x => x.Value == "type")
                    .Ancestors("Cell").Elements("Value")
                    .Where(x => x.Value == NodeType.Scrap.ToString()).Ancestors("Row");

                var scrapNodeIds = GetUniqueIds(scrapNodes);
                scrapNodes.Remove();
                RemoveFromDataSource(dt, scrapNodeIds);

                // adding new items
                CostedBillOfMaterialsDataManager.AddScraps(scraps.First(), bom, costCategory);
            }

            // getting resource nodes
            var resources = xml
                .Descendants("ColumnUid").Where(x => x.Value == "type")
                .Ancestors("Cell").Elements("Value")
                .Where(x => x.Value == NodeType.Resource.ToString()).Ancestors("Row");

            // removing expanded resources and adding resource with recalculated costs
            foreach (var resource in resources)
            {
                // Only resources showing time rows are recalculated. Collapsed ones get fresh
                // figures when expanded.
                if (ElementExpanded(resource))
                {
                    // Routing and operation codes come from the resource's parent operation row.
                    var routingOperationCodes = GetRoutingAndOperationCode(resource);
                    var resourceCode = GetResourceCode(resource);
                    var newData = GetResourceCosting(itemCode, revision, routingOperationCodes.Item2, routingOperationCodes.Item1, resourceCode, costCategory);

                    // Every later row whose parentCode equals the resource code is treated as an
                    // old time row and removed before the new ones are inserted.
                    var oldTimes = resource.NodesAfterSelf().Select(x => x as XElement).Where(x => GetParentCode(x) == resourceCode);
                    var oldTimeIds = GetUniqueIds(oldTimes);
                    oldTimes.Remove();
                    RemoveFromDataSource(dt, oldTimeIds);
                    // The calculation quantity uses the routing code and the operation id stored
                    // in the resource's aux cell, as in the expand path.
                    var calcQuantity = bom.GetCalculationQuantity(routingOperationCodes.Item2, int.Parse(CostedBillOfMaterialsDataManager.GetAuxData(resource)));
                    AddResourceCosting(resourceCode, resource, newData, calcQuantity, bom.U_BatchSize);
                }
            }

            // retrieving and applying total costs
            var billOfMaterialCosts = CostedBillOfMaterialsDataManager.GetBillOfMaterialsTotalCosts(bom, costCategory);
            // Totals are recomputed from the bill and cost category and written to the form, apart
            // from the grid rows.
            CostedBillOfMaterialsDataManager.SetBillOfMaterialsTotalCosts(form, billOfMaterialCosts);

            // Removals were already applied to the DataTable, so this difference is the net number
            // of rows added by the rebuild.
            int count = GetRowCount(xml) - dt.Rows.Count;
            if(count > 0)
            {
                dt.Rows.Add(count);
            }

            // LoadData fills the now correctly sized table from the rebuilt XML.
            CostedBillOfMaterialsDataManager.LoadData(xml, dt);
        }

        /// <summary>
        /// Counts a row as expanded unless its itemCode starts with '+'. Unlike Expanded, a row
        /// with no marker at all counts as expanded here.
        /// </summary>
        private bool ElementExpanded(XElement resource)
        {
            if (resource.Descendants("ColumnUid").Where(x => x.Value == "itemCode")
                .First().Parent.Element("Value").Value.StartsWith("+"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares the row's "revTime" cell with the given text; true only on an exact match.
        /// </summary>
        private bool TimeIsOfType(string timeType, XNode source)
        {
            if ((source as XElement).Descendants("ColumnUid").Where(x => x.Value == "revTime")
                .First().Parent.Elements("Value").First().Value.Equals(timeType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the row's parentCode cell value, matching the column through GetColumnByUid.
        /// </summary>
        private string GetParentCode(XElement inner)
        {
            var code = inner.Descendants("ColumnUid").Where(x => GetColumnByUid(x, "parentCode"))
                .First().Parent.Elements("Value").First().Value;
            Console.WriteLine(code);
            return code;
        }
        private bool GetColumnByUid(XElement x, string columnUid)
        {
            return x.Value == columnUid;
        }
        /// <summary>
        /// Returns the row's itemCode without its marker character and surrounding spaces, so "+
        /// R01" yields "R01".
        /// </summary>
        private string GetResourceCode(XElement outer)
        {
            var str = outer.Descendants("ColumnUid").Where(x => GetColumnByUid(x, "itemCode"))
                .First().Parent.Elements("Value").First().Value;
            Console.WriteLine(str);
            return str.Remove(0, 1).Trim();
        }

        /// <summary>
        /// Reads one user data source of the form by name, as its ValueEx string.
        /// </summary>
        private string GetUdsValue(Form form, string udsName)
        {
            return form.DataSources.UserDataSources.Item(udsName).ValueEx;
        }

        /// <summary>
        /// Copies the guid cell values of the given rows into a list. Because it is a copy, the ids
        /// stay usable after the rows are removed from the XML.
        /// </summary>
        private IEnumerable<string> GetUniqueIds(IEnumerable<XElement> resourcesTimes)
        {
            return resourcesTimes
                .Descendants("ColumnUid").Where(x => x.Value == "guid")
                .Ancestors("Cell").Elements("Value").Select(x => x.Value).ToList();
        }

        /// <summary>
        /// Removes DataTable rows whose guid is in the given set. Indexes are gathered first and
        /// removed from highest to lowest, so no removal shifts a row still waiting to be removed:
        /// for indexes 2 and 5, row 5 goes before row 2.
        /// </summary>
        private void RemoveFromDataSource(DataTable dt, IEnumerable<string> guids)
        {
            var toRemove = new List<int>();
            // The row count is read once, before any removal.
            for (int i = dt.Rows.Count, j = 0; j < i; j++)
            {
                string guid = (string)dt.GetValue("guid", j);
                foreach (string item in guids)
                {
                    if (guid.Equals(item))
                    {
                        toRemove.Add(j);
                        break;
                    }
                }
            }

            toRemove.Reverse();
            foreach (int remove in toRemove)
            {
                dt.Rows.Remove(remove);
            }
        }

        /// <summary>
        /// Counts every Row element under the given element; used to compare row totals before and
        /// after an expansion.
        /// </summary>
        private int GetRowCount(XElement xml)
        {
            return xml.Descendants("Row").Count();
        }

        /// <summary>
        /// Inserts one ResourceTime row for each time kind with a non-zero duration, each directly
        /// after the resource row. Because each insert goes right after the resource, the kinds
        /// built in the order stock, run, setup, queue appear as queue, setup, run, stock.
        /// </summary>
        private void AddResourceCosting(string code, XElement resource, ResourceDataDto resourceData, double bomQuantity, double batchSize)
        {
            // Item1 is the time span, Item2 the hourly rate (formatted with price accuracy), Item3
            // the cost of that time, Item4 fixed overhead, Item5 variable overhead and Item6 the
            // total.
            var stockTimeResults = CalculateResourceCosting(TimeType.StockTime, resourceData, batchSize);

            // A zero duration means no time was defined or the unit was not recognized, so no row
            // is added for that kind.
            if (stockTimeResults.Item1 != default(TimeSpan))
            {
                var record = CostedBillOfMaterialsDataManager.CreateRecordElement(
                    code, string.Empty, string.Empty, string.Empty, NodeType.ResourceTime.ToString(),
                    _stockTime, FormatStringTime(stockTimeResults.Item1),
                    string.Empty,
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(stockTimeResults.Item2, AccuracyType.PriceAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(stockTimeResults.Item3, AccuracyType.TotalsAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(stockTimeResults.Item4, AccuracyType.TotalsAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(stockTimeResults.Item5, AccuracyType.TotalsAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(stockTimeResults.Item6, AccuracyType.TotalsAccuracy),
                    string.Empty);
                resource.AddAfterSelf(record);
            }


            //running
            var runTimeResults = CalculateResourceCosting(TimeType.RunTime, resourceData, batchSize, bomQuantity);
            // Only run time receives the calculation quantity; the other kinds do not depend on
            // it.
            if (runTimeResults.Item1 != default(TimeSpan))
            {
                var record = CostedBillOfMaterialsDataManager.CreateRecordElement(
                    code, string.Empty, string.Empty, string.Empty, NodeType.ResourceTime.ToString(), _runTime,
                    FormatStringTime(runTimeResults.Item1),
                    string.Empty,
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(runTimeResults.Item2, AccuracyType.PriceAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(runTimeResults.Item3, AccuracyType.TotalsAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(runTimeResults.Item4, AccuracyType.TotalsAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(runTimeResults.Item5, AccuracyType.TotalsAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(runTimeResults.Item6, AccuracyType.TotalsAccuracy),
                    string.Empty);
                resource.AddAfterSelf(record);
            }

            //setup
            var setupTimeResults = CalculateResourceCosting(TimeType.SetupTime, resourceData, batchSize);

            if (setupTimeResults.Item1 != default(TimeSpan))
            {
                var record = CostedBillOfMaterialsDataManager.CreateRecordElement(
                    code, string.Empty, string.Empty, string.Empty,
                    NodeType.ResourceTime.ToString(), _setupTime, FormatStringTime(setupTimeResults.Item1),
                    string.Empty,
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(setupTimeResults.Item2, AccuracyType.PriceAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(setupTimeResults.Item3, AccuracyType.TotalsAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(setupTimeResults.Item4, AccuracyType.TotalsAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(setupTimeResults.Item5, AccuracyType.TotalsAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(setupTimeResults.Item6, AccuracyType.TotalsAccuracy),
                    string.Empty);
                resource.AddAfterSelf(record);
            }

            // queue
            var queueTimeResults = CalculateResourceCosting(TimeType.QueueTime, resourceData, batchSize);

            if (queueTimeResults.Item1 != default(TimeSpan))
            {
                var record = CostedBillOfMaterialsDataManager.CreateRecordElement(
                    code, string.Empty, string.Empty, string.Empty,
                    NodeType.ResourceTime.ToString(), _queueTime, FormatStringTime(queueTimeResults.Item1),
                    string.Empty,
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(queueTimeResults.Item2, AccuracyType.PriceAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(queueTimeResults.Item3, AccuracyType.TotalsAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(queueTimeResults.Item4, AccuracyType.TotalsAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(queueTimeResults.Item5, AccuracyType.TotalsAccuracy),
                    CostedBillOfMaterialsDataManager.FormatStringNumeric(queueTimeResults.Item6, AccuracyType.TotalsAccuracy),
                    string.Empty);
                resource.AddAfterSelf(record);
            }
        }
        /// <summary>
        /// Turns one time kind of a resource into a duration and its costs. Queue, setup and stock
        /// use a fixed time with a unit; run time can scale with quantity, pieces per unit of time,
        /// or cycles. A zero duration tells the caller to skip the row.
        /// </summary>
        private Tuple<TimeSpan, double, double, decimal, decimal, decimal> CalculateResourceCosting(TimeType timeType, ResourceDataDto rd, double batchSize, double bomQuantity = 0)
        {
            TimeSpan time = new TimeSpan();
            double costRate = 0;
            decimal fixOH = 0, varOH = 0 , totalCost = 0;

            // Non-run kinds share one path: choose that kind's unit, time, hourly rate and
            // overheads, then convert and cost them.
            if (!timeType.Equals(TimeType.RunTime))
            {
                var unit = "";
                double time2 = 0;
                double costRate2 = 0;
                decimal fixOH2 = 0;
                decimal varOH2 = 0;
                if (timeType == TimeType.QueueTime)
                {
                    unit = rd.QueueRate;
                    time2 = rd.QueueTime;
                    costRate2 = rd.QueueHourRate;
                    fixOH2 = rd.QueueFixOH;
                    varOH2 = rd.QueueVarOH;
                }
                else if (timeType == TimeType.SetupTime)
                {
                    unit = rd.SetupRate;
                    time2 = rd.SetupTime;
                    costRate2 = rd.SetupHourRate;
                    fixOH2 = rd.SetupFixOH;
                    varOH2 = rd.SetupVarOH;
                }
                else if (timeType == TimeType.StockTime)
                {
                    unit = rd.StockRate;
                    time2 = rd.StockTime;
                    costRate2 = rd.StockHourRate;
                    fixOH2 = rd.StockFixOH;
                    varOH2 = rd.StockVarOH;
                }

                // Units are FS, FM and FH for seconds, minutes and hours. Any other unit leaves
                // the time at zero, so every cost is zero and AddResourceCosting adds no row.
                // Example: FM with a time of 90 gives 5400 seconds, that is 1 h 30 min.
                if (unit == "FS")
                {
                    time = TimeSpan.FromSeconds(time2);
                }
                else if (unit == "FM")
                {
                    time = TimeSpan.FromSeconds(time2 * 60);
                }
                else if (unit == "FH")
                {
                    time = TimeSpan.FromSeconds(time2 * 3600);
                }

                // The cost is built from the whole hours (days included), Minutes and Seconds parts
                // of the span, with the hourly rate scaled for each part. For a rate of 30 and
                // 1 h 30 min, that gives 30*1 + (30/60)*30 = 45.
                costRate = (costRate2 * (time.Days * 24 + time.Hours)) + (costRate2 / 60) * time.Minutes + (costRate2 / 3600) * time.Seconds;
                // Overheads are costed with the same hours, minutes and seconds split as the rate,
                // and only when positive; otherwise they stay 0.
                if (fixOH2 > 0)
                {
                    fixOH = (fixOH2 * (time.Days * 24 + time.Hours)) + (fixOH2 / 60) * time.Minutes + (fixOH2 / 3600) * time.Seconds;
                }
                if (varOH2 > 0)
                {
                    varOH = (varOH2 * (time.Days * 24 + time.Hours)) + (varOH2 / 60) * time.Minutes + (varOH2 / 3600) * time.Seconds;
                }

                // A fixed time covers the whole batch, so each cost is divided by the batch size:
                // a cost of 45 over a batch of 10 gives 4.5. A batch size of zero makes the
                // decimal divisions throw.
                if (unit == "FS" || unit == "FM"
                    || unit == "FH")
                {
                    costRate /= batchSize;
                    fixOH /= (decimal)batchSize;
                    varOH /= (decimal)batchSize;
                    totalCost /= (decimal)batchSize;
                }
                // The total is the time cost plus both overheads, after the batch division.
                totalCost = (decimal)costRate + fixOH + varOH;

                // Item2 is the raw hourly rate, not the cost, so the grid can show both.
                return new Tuple<TimeSpan, double, double, decimal, decimal, decimal>(time, costRate2, costRate, fixOH, varOH, totalCost);
            }

            // Run time: with cycles, the duration is whole cycles times the run time. Without
            // cycles, the run rate code decides how the calculation quantity is used.
            int hasCycles = rd.HasCycles == "Y" ? 1 : 0;
            var nrOfResources = rd.NrResources;
            var runTime = rd.RunTime;
            var runRate = rd.RunRate;
            var runHourRate = rd.RunHourRate;
            var runFixOH = rd.RunFixOH;
            var runVarOH = rd.RunVarOH;
            if (hasCycles != 0)
            {
                var runCycleCap = rd.CycleCap;

                // A cycle capacity of zero returns an all-zero result, so no run row is shown
                // instead of dividing by zero.
                if (runCycleCap == 0)
                {
                    return new Tuple<TimeSpan, double, double, decimal, decimal, decimal>(
                        default(TimeSpan), 0, 0, 0, 0, 0);
                }
                // Cycles are rounded up. A quantity of 100 on 2 resources with a capacity of 30
                // gives 100/2/30 = 1.67, so 2 cycles; with a run time of 5 in FM that is 2*5*60 =
                // 600 seconds.
                var quantity = Math.Ceiling(bomQuantity / nrOfResources / runCycleCap);


                // With cycles, only FS, FM and FH set a duration; any other rate code leaves it at
                // zero.
                if (runRate == "FS")
                {
                    time = TimeSpan.FromSeconds(quantity * runTime);
                }
                else if (runRate == "FM")
                {
                    time = TimeSpan.FromSeconds(quantity * runTime * 60);
                }
                else if (runRate == "FH")
                {
                    time = TimeSpan.FromSeconds(quantity * runTime * 3600);
                }
            }
            else
            {
                // FS, FM and FH are a fixed run time, whatever the quantity.
                if (runRate == "FS")
                {
                    time = TimeSpan.FromSeconds(runTime);
                }
                else if (runRate == "FM")
                {
                    time = TimeSpan.FromSeconds(runTime * 60);
                }
                else if (runRate == "FH")
                {
                    time = TimeSpan.FromSeconds(runTime * 3600);
                }
                else if (runRate == "SPP")
                {
                    // SPP, MPP and HPP are time per piece: quantity times run time, shared across
                    // the resources. Example for MPP: 20 pieces, 3 minutes each, 2 resources give
                    // 20*3*60/2 = 1800 seconds.
                    time = TimeSpan.FromSeconds(runTime * bomQuantity / nrOfResources);
                }
                else if (runRate == "MPP")
                {
                    time = TimeSpan.FromSeconds(runTime * bomQuantity * 60 / nrOfResources);
                }
                else if (runRate == "HPP")
                {
                    time = TimeSpan.FromSeconds(runTime * bomQuantity * 3600 / nrOfResources);
                }
                else if (runRate == "PPS")
                {
                    // PPS, PPM and PPH are pieces per unit of time, so the run time divides. A
                    // zero run time returns all zeros instead.
                    if(runTime == 0)
                    {
                        return new Tuple<TimeSpan, double, double, decimal, decimal, decimal>(
                            default (TimeSpan), 0, 0, 0, 0, 0);
                    }
                    // For PPM, 120 pieces on 1 resource at 10 pieces per minute give 120/1/10*60 =
                    // 720 seconds.
                    time = TimeSpan.FromSeconds(bomQuantity / nrOfResources / runTime);
                }
                else if (runRate == "PPM")
                {
                    if (runTime == 0)
                    {
                        return new Tuple<TimeSpan, double, double, decimal, decimal, decimal>(
                            default (TimeSpan), 0, 0, 0, 0, 0);
                    }
                    time = TimeSpan.FromSeconds(bomQuantity / nrOfResources / runTime * 60);
                }
                else if (runRate == "PPH")
                {
                    if (runTime == 0)
                    {
                        return new Tuple<TimeSpan, double, double, decimal, decimal, decimal>(
                            default (TimeSpan), 0, 0, 0, 0, 0);
                    }
                    time = TimeSpan.FromSeconds(bomQuantity / nrOfResources / runTime * 3600);
                }

            }

            // Same hours, minutes and seconds costing as the other kinds. Fractions of a second do
            // not add to the cost, since only the Seconds component is read.
            costRate = (runHourRate * (time.Days * 24 + time.Hours)) + (runHourRate / 60) * time.Minutes + (runHourRate / 3600) * time.Seconds;
            if (runFixOH > 0)
            {
                fixOH = (runFixOH * (time.Days * 24 + time.Hours)) + (runFixOH / 60) * time.Minutes + (runFixOH / 3600) * time.Seconds;
            }
            if (runVarOH > 0)
            {
                varOH = (runVarOH * (time.Days * 24 + time.Hours)) + (runVarOH / 60) * time.Minutes + (runVarOH / 3600) * time.Seconds;
            }

            // Only the fixed rate codes are spread over the batch; this applies with or without
            // cycles. The per-piece codes already scale with quantity.
            if (runRate == "FS" || runRate == "FM" || runRate == "FH")
            {
                costRate /= batchSize;
                fixOH /= (decimal)batchSize;
                varOH /= (decimal)batchSize;
                totalCost /= (decimal)batchSize;
            }
            // The total sums the run cost and both overheads after any batch division.
            totalCost = (decimal)costRate + fixOH + varOH;

            // The run hourly rate is returned as Item2 for display next to the computed cost.
            return new Tuple<TimeSpan, double, double, decimal, decimal, decimal>(time, runHourRate, costRate, fixOH, varOH, totalCost);

        }

        /// <summary>
        /// Shows the span as total hours, minutes and seconds, with days folded into hours: 1 day 2
        /// h 5 min 3 s becomes "26:05:03".
        /// </summary>
        private string FormatStringTime(TimeSpan timeSpan)
        {
            return string.Format("{0}:{1:D2}:{2:D2}",
                                    timeSpan.Days * 24 + timeSpan.Hours,
                                    timeSpan.Minutes,
                                    timeSpan.Seconds);
        }

        /// <summary>
        /// Reads the row's "revTime" cell, which the semi-finished link uses as the revision to
        /// open.
        /// </summary>
        private string GetRevisionCode(DataTable dt, int rowNumber)
        {
            return (string)dt.GetValue("revTime", rowNumber);
        }

        /// <summary>
        /// Semi-finished and raw material rows are returned as stored. Every other type has its
        /// first (marker) character removed and is trimmed.
        /// </summary>
        private string GetItemCode(DataTable dt, int rowNumber, NodeType nodeType)
        {
            var code = (string)dt.GetValue("itemCode", rowNumber);
            switch (nodeType)
            {
                case NodeType.SemiFinished:
                case NodeType.RawMaterial:
                    return code;
                default:
                    return code.Remove(0, 1).Trim();
            }
        }

        /// <summary>
        /// Maps the row's type text to a NodeType. Anything other than SemiFinished, Routing,
        /// Operation or Resource becomes RawMaterial, which the link handler leaves to the default
        /// action.
        /// </summary>
        private NodeType GetCurrentNodeType(DataTable dt, int rowNumber)
        {
            NodeType nodeType;
            string current = (string)dt.GetValue("type", rowNumber);
            if (current.Equals(NodeType.SemiFinished.ToString()))
            {
                nodeType = NodeType.SemiFinished;
            }
            else if (current.Equals(NodeType.Routing.ToString()))
            {
                nodeType = NodeType.Routing;
            }
            else if (current.Equals(NodeType.Operation.ToString()))
            {
                nodeType = NodeType.Operation;
            }
            else if (current.Equals(NodeType.Resource.ToString()))
            {
                nodeType = NodeType.Resource;
            }
            else
            {
                nodeType = NodeType.RawMaterial;
            }
            return nodeType;
        }

        /// <summary>
        /// Finds the resource's parent Operation row and returns its code as Item1 and that
        /// operation's parentCode (the routing code) as Item2.
        /// </summary>
        private Tuple<string, string> GetRoutingAndOperationCode(XElement resource)
        {
            var operation = CostedBillOfMaterialsDataManager.GetParent(resource, NodeType.Operation);
            string operationCode = CostedBillOfMaterialsDataManager.GetElementCode(operation);
            string routingCode = CostedBillOfMaterialsDataManager.GetParentCode(operation);

            return new Tuple<string, string>(operationCode, routingCode);
        }

        /// <summary>
        /// Reads one resource's queue, setup, run and stock costing through a parameterized simple
        /// query.
        /// </summary>
        private ResourceDataDto GetResourceCosting(string bomCode, string revisionCode, string routingCode, string operationCode, string resourceCode, string costCategory)
        {
            var qm = new QueryManager();
            // Source table or view for the costing query.
            qm.SimpleTableName = "DORBEFEN_CostedBomResourcesCosting";
            qm.SetSimpleResultFields(new string[]
            {
                "U_BomCode",
                "U_Quantity",
                "U_RevCode",
                "U_RtgCode",
                "U_OprCode",
                "U_RscCode",
                "U_CostCategoryCode",
                "U_QueueRate",
                "U_QueueTime",
                "QTCostType",
                "QTHourRate",
                "QTFixOH",
                "QTVarOH",
                "QTTotal",
                "U_SetupRate",
                "U_SetupTime",
                "STCostType",
                "STHourRate",
                "STFixOH",
                "STVarOH",
                "STTotal",
                "U_RunRate",
                "U_RunTime",
                "RTCostType",
                "RTHourRate",
                "RTFixOH",
                "RTVarOH",
                "RTTotal",
                "U_StockRate",
                "U_StockTime",
                "TTCostType",
                "TTHourRate",
                "TTFixOH",
                "TTVarOH",
                "TTTotal",
                "U_HasCycles",
                "U_CycleCap",
                "U_NrOfResources"
            });
            // The six filter fields must stay in the same order as the parameter array passed to
            // ExecuteSimpleParameters.
            qm.SetSimpleWhereFields(new string[]
            {
                "U_BomCode",
                "U_RevCode",
                "U_RtgCode",
                "U_OprCode",
                "U_RscCode",
                "U_CostCategoryCode"
            });

            // The record set is disposed when the block ends, after its fields have been copied
            // into the DTO.
            using (var rs = qm.ExecuteSimpleParameters(string.Empty, new object[] { bomCode, revisionCode, routingCode, operationCode, resourceCode, costCategory }))
            {
                // Fields with the prefixes QT, ST, RT and TT map to the queue, setup, run and
                // stock groups. Overheads and totals are cast to decimal; the other values are
                // assigned as returned.
                var vm = new ResourceDataDto
                {
                    QueueRate = rs.Fields.Item("U_QueueRate").Value,
                    QueueTime = rs.Fields.Item("U_QueueTime").Value,
                    QueueCostRate = rs.Fields.Item("QTCostType").Value,
                    QueueHourRate = rs.Fields.Item("QTHourRate").Value,
                    QueueFixOH = (decimal)rs.Fields.Item("QTFixOH").Value,
                    QueueVarOH = (decimal)rs.Fields.Item("QTVarOH").Value,
                    QueueCostTotal = (decimal)rs.Fields.Item("QTTotal").Value,

                    SetupRate = rs.Fields.Item("U_SetupRate").Value,
                    SetupTime = rs.Fields.Item("U_SetupTime").Value,
                    SetupCostRate = rs.Fields.Item("STCostType").Value,
                    SetupHourRate = rs.Fields.Item("STHourRate").Value,
                    SetupFixOH = (decimal)rs.Fields.Item("STFixOH").Value,
                    SetupVarOH = (decimal)rs.Fields.Item("STVarOH").Value,
                    SetupCostTotal = (decimal)rs.Fields.Item("STTotal").Value,

                    RunRate = rs.Fields.Item("U_RunRate").Value,
                    RunTime = rs.Fields.Item("U_RunTime").Value,
                    RunCostRate = rs.Fields.Item("RTCostType").Value,
                    RunHourRate = rs.Fields.Item("RTHourRate").Value,
                    RunFixOH = (decimal)rs.Fields.Item("RTFixOH").Value,
                    RunVarOH = (decimal)rs.Fields.Item("RTVarOH").Value,
                    RunCostTotal = (decimal)rs.Fields.Item("RTTotal").Value,

                    StockRate = rs.Fields.Item("U_StockRate").Value,
                    StockTime = rs.Fields.Item("U_StockTime").Value,
                    StockCostRate = rs.Fields.Item("TTCostType").Value,
                    StockHourRate = rs.Fields.Item("TTHourRate").Value,
                    StockFixOH = (decimal)rs.Fields.Item("TTFixOH").Value,
                    StockVarOH = (decimal)rs.Fields.Item("TTVarOH").Value,
                    StockCostTotal = (decimal)rs.Fields.Item("TTTotal").Value,
                    HasCycles = rs.Fields.Item("U_HasCycles").Value,
                    CycleCap = rs.Fields.Item("U_CycleCap").Value,
                    NrResources = rs.Fields.Item("U_NrOfResources").Value
                };

                return vm;
            }
        }

        /// <summary>
        /// Removes the ResourceTime rows of one resource from the DataTable and the XML. The rows
        /// are found by parentCode equal to the resource's code without its marker.
        /// </summary>
        private void RemoveResourcesTimes(XElement costedBomData, XElement resource, DataTable dt)
        {
            // This variable holds the resource row's own code, taken from its itemCode cell.
            var operationCode = resource.Descendants("ColumnUid").Where(x => x.Value == "itemCode")
                    .Select(x => x.Parent).Elements("Value").First().Value;
            operationCode = operationCode.Remove(0, 1).Trim(' ');

            var rs = GetChildren(costedBomData, operationCode, NodeType.ResourceTime);
            var guids = GetUniqueIds(rs);
            
            // The guids were copied first, so the DataTable can be updated before the XML rows are
            // removed.
            RemoveFromDataSource(dt, guids);
            rs.Remove();
        }

        /// <summary>
        /// Returns the first Row that has any cell value equal to the guid; First throws if no row
        /// matches.
        /// </summary>
        private XElement GetElementByGuid(XElement source, string guid)
        {
            return source.Descendants("Value").Where(x => x.Value == guid)
                .Ancestors("Row").First();
        }

        /// <summary>
        /// Rows whose parentCode equals the code and whose type matches. The result is lazy, so
        /// each enumeration searches the current XML again.
        /// </summary>
        private IEnumerable<XElement> GetChildren(XElement source, string code, NodeType nodeType)
        {
            return source.Descendants("ColumnUid").Where(x => x.Value == "parentCode")
                .Select(x => x.Parent).Elements("Value").Where(x => x.Value == code)
                .Ancestors("Row").Descendants("ColumnUid")
                .Where(x => x.Value == "type").Select(x => x.Parent).Elements("Value")
                .Where(x => x.Value == nodeType.ToString()).Ancestors("Row");
        }

        /// <summary>
        /// Removes an operation's resources together with their time rows, from both the XML and
        /// the DataTable.
        /// </summary>
        private void RemoveOperationResources(XElement costedBomData, XElement operation, DataTable dt)
        {
            var operationCode = operation.Descendants("ColumnUid").Where(x => x.Value == "itemCode")
                    .Select(x => x.Parent).Elements("Value").First().Value;
            operationCode = operationCode.Remove(0, 1).Trim(' ');

            var rs = GetChildren(costedBomData, operationCode, NodeType.Resource);

            var guids = GetUniqueIds(rs);
            // Each resource's time rows go first, so none are left without a resource row.
            foreach (var res in rs.Reverse())
            {
                RemoveResourcesTimes(costedBomData, res, dt);
            }

            rs.Remove();
            RemoveFromDataSource(dt, guids);
        }


        /// <summary>
        /// '+' means collapsed and '-' means expanded; a code with no marker counts as collapsed,
        /// so it never takes a collapse path.
        /// </summary>
        private bool Expanded(string code)
        {
            if (code.StartsWith(_collapsed.ToString()))
            {
                return false;
            }
            else if (code.StartsWith(_expanded.ToString()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Exact, case-sensitive comparison of the row's type text with the enum name.
        /// </summary>
        private bool IsItemOfType(NodeType nodeType, string itemType)
        {
            if (itemType.Equals(nodeType.ToString()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans every open form and reports whether any has the given unique ID.
        /// </summary>
        private bool FormExists(string formUniqueId)
        {
            bool exist = false;
            foreach (IForm form in ConnectionHolder.Application.Forms)
            {
                if (form.UniqueID.Equals(formUniqueId))
                {
                    exist = true;
                }
            }

            return exist;
        }

        /// <summary>
        /// The grid "data" holds the whole tree; its DataTable is the table that is serialized and
        /// reloaded.
        /// </summary>
        private static DataTable GetDataTable(Form form)
        {
            return ((Grid)form.Items.Item("data").Specific).DataTable;
        }

        /// <summary>
        /// Returns the row's itemCode value element itself, so callers can rewrite the marker in
        /// place.
        /// </summary>
        private static XElement GetCodeElement(XElement operation)
        {
            return operation.Descendants("ColumnUid")
                .Where(x => x.Value == "itemCode").First().Parent.Element("Value");
        }

        /// <summary>
        /// Limits this handler to forms of type "DORBEFEN_CostedBOM".
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedBOM");
        }
    }
}
