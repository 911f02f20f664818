using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.UI.Tools.DataTables;
using DataTable = CylaLia.ProcessForce.API.UI.Tools.DataTables.DataTable;
using SAPbouiCOM;
using ItemUtils = CylaLia.Core.DI.Tools.ItemUtils;
using System;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.ProcessForce.Scheduling.Task.Realtions;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    [UDOObject(ObjectTypes.BoM, ObjectTypes.BOM, ObjectTypes.dOBOM, ObjectTypes.BillOfMaterials, ObjectTypes.BillOfMaterial, ObjectTypes.Estimation, ObjectTypes.otBillOfMaterials, ObjectTypes.otBillOfMaterial, ObjectTypes.CT_OBOM, ObjectTypes.ptBillOfMaterials, ObjectTypes.DorbeFenBom, ObjectTypes.PF_OBOM, ObjectTypes.BillOfMaterials_ObjectType, ObjectTypes.protoBillOfMaterial, ObjectTypes.btBillOfMaterials, ObjectTypes.OBillOfMaterials, ObjectTypes.ObjectTypeBillOfMaterial, ObjectTypes.etBillOfMaterial, ObjectTypes.pfBillOfMaterial, ObjectTypes.DORBEFEN_OBOMCode, ObjectTypes.DORBEFEN_OBOM, ObjectTypes.WorkOrderBillOfMaterials)]
    public partial class BillOfMaterial : ExtendedUDO, IBillOfMaterial, IUIBillOfMaterial
    {
        private readonly BillOfMaterialItems items;
        private readonly BillOfMaterialCoProducts coProducts;
        private readonly BillOfMaterialScraps scraps;
        private readonly BillOfMaterialPhantoms phantoms;
        private readonly BillOfMaterialRoutings routings;
        private readonly BillOfMaterialRoutingOperations routingOperations;
        private readonly BillOfMaterialRoutingOperationProperties routingOperationProperties;
        private readonly BillOfMaterialRoutingOperationInputOutput routingsOperationInputOutput;
        private readonly BillOfMaterialRoutingOperationInputOutputProperties routingsOperationInputOutputProperties;
        private readonly BillOfMaterialRoutingOperationResources routingOperationResources;
        private readonly BillOfMaterialRoutingOperationResourceProperties routingsOperationResourceProperties;
        private readonly BillOfMaterialRoutingOperationRelations routingsOperationRelation;

        public BillOfMaterial(string token) : base(token)
        {
            items = RegisterChild(new BillOfMaterialItems(this), "Items");
            coProducts = RegisterChild(new BillOfMaterialCoProducts(this), "CoProducts");
            scraps = RegisterChild(new BillOfMaterialScraps(this), "Scraps");
            phantoms = RegisterChild(new BillOfMaterialPhantoms(this), "Phantoms");
            routings = RegisterChild(new BillOfMaterialRoutings(this));
            routingOperations = RegisterChild(new BillOfMaterialRoutingOperations(this));
            routingOperationProperties = RegisterChild(new BillOfMaterialRoutingOperationProperties(this));
            routingsOperationInputOutput = RegisterChild(new BillOfMaterialRoutingOperationInputOutput(this));
            routingsOperationInputOutputProperties = RegisterChild(new BillOfMaterialRoutingOperationInputOutputProperties(this));
            routingOperationResources = RegisterChild(new BillOfMaterialRoutingOperationResources(this));
            routingsOperationResourceProperties = RegisterChild(new BillOfMaterialRoutingOperationResourceProperties(this));
            routingsOperationRelation = RegisterChild(new BillOfMaterialRoutingOperationRelations(this));
            attachments = RegisterChild(new BillOfMaterialAttachments(this));
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OBOMCode"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OBOM"; }
        }

        public void LoadToFormWithourRefreshingComboBoxes(SAPbouiCOM.Form form)
        {
            LoadToForm(form);
        }

        /// <summary>
        /// The bill is shown with its revision list and, but while an update writes it back (WithoutComBoBox), its routing
        /// lists refreshed (LoadToFormWithourRefreshingComboBoxes leaves them).
        /// </summary>
        void UIUDOBean.LoadToForm(SAPbouiCOM.Form form)
        {
            AddEmptyPropertyLines();
            LoadToForm(form);
            RefreshRevisionComboBox(form);
            FillRoutingComboBoxes(form);
        }

        public override void LoadToFormAfterLoad(SAPbouiCOM.Form form)
        {
            AddEmptyPropertyLines();
            base.LoadToFormAfterLoad(form);
            RefreshRevisionComboBox(form);
            FillRoutingComboBoxes(form);
        }

        /// <summary>
        /// Each operation of the bill's routings gets an empty property line with its keys, and each resource an empty
        /// resource property line with its keys, unless it has one, so the technology screen's property grids show a line
        /// to pick a property in, as their pick and add row take the keys of a line shown (Validate drops it unpicked).
        /// </summary>
        private void AddEmptyPropertyLines()
        {
            foreach (BillOfMaterialRoutingOperations operation in routingOperations.Childs.Cast<BillOfMaterialRoutingOperations>().Where(p => p.U_RtgOprCode != 0 && !string.IsNullOrEmpty(p.U_OprCode)))
            {
                if (routingOperationProperties.Any(p => p.U_RtgCode == operation.U_RtgCode && p.U_RtgOprCode == operation.U_RtgOprCode && string.IsNullOrEmpty(p.U_PrpCode)))
                    continue;
                routingOperationProperties.Add();
                routingOperationProperties.U_RtgCode = operation.U_RtgCode;
                routingOperationProperties.U_RtgOprCode = operation.U_RtgOprCode;
                routingOperationProperties.U_OprCode = operation.U_OprCode;
            }
            foreach (BillOfMaterialRoutingOperationResources resource in routingOperationResources.Childs.Cast<BillOfMaterialRoutingOperationResources>().Where(p => !string.IsNullOrEmpty(p.U_RscCode)))
            {
                if (routingsOperationResourceProperties.Any(p => p.U_RtgCode == resource.U_RtgCode && p.U_RtgOprCode == resource.U_RtgOprCode && p.U_RtOpRscCode == resource.U_RtgOprRscCode && string.IsNullOrEmpty(p.U_PrpCode)))
                    continue;
                routingsOperationResourceProperties.Add();
                routingsOperationResourceProperties.U_RtgCode = resource.U_RtgCode;
                routingsOperationResourceProperties.U_RtgOprCode = resource.U_RtgOprCode;
                routingsOperationResourceProperties.U_RtOpRscCode = resource.U_RtgOprRscCode;
                routingsOperationResourceProperties.U_OprCode = resource.U_OprCode;
            }
        }

        /// <summary>
        /// On the technology screen: the routing lists of its property tabs and bindings (rtgOPCbx, rtgRPCbx, rtgInCbx,
        /// rtgOBCbx, rtgOBPCbx) offer "0" (none chosen, as its handlers reset them) and the bill's routings by their codes,
        /// as its routings matrix shows them.
        /// </summary>
        private void FillRoutingComboBoxes(SAPbouiCOM.Form form)
        {
            for (int i = 0; i < form.Items.Count && !WithoutComBoBox; i++)
            {
                if (System.Array.IndexOf(new[] { "rtgOPCbx", "rtgRPCbx", "rtgInCbx", "rtgOBCbx", "rtgOBPCbx" }, form.Items.Item(i).UniqueID) < 0)
                {
                    continue;
                }
                var comboBox = (SAPbouiCOM.ComboBox)form.Items.Item(i).Specific;
                while (comboBox.ValidValues.Count > 0)
                {
                    comboBox.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
                }
                comboBox.ValidValues.Add("0", string.Empty);
                foreach (string rtgCode in Routings.Select(p => p.U_RtgCode).Where(p => !string.IsNullOrEmpty(p)).Distinct())
                {
                    comboBox.ValidValues.Add(rtgCode, rtgCode);
                }
            }
        }

        /// <summary>
        /// The bill is read from its screen with its lines as the screen shows them: what the user typed into a line is in
        /// the matrix of the lines, not yet in its data source (a quantity typed was lost to the reload of the line's
        /// validation), so those matrices are written into their data sources first.
        /// </summary>
        void UIUDOBean.LoadFromForm(SAPbouiCOM.Form form)
        {
            FlushLineMatrices(form);
            LoadFromForm(form);
        }

        void UIUDOBean.LoadFromForm(SAPbouiCOM.Form form, params string[] itemsToLoad)
        {
            FlushLineMatrices(form);
            LoadFromForm(form, itemsToLoad);
        }

        private static void FlushLineMatrices(SAPbouiCOM.Form form)
        {
            for (int i = 0; i < form.Items.Count; i++)
            {
                SAPbouiCOM.Item item = form.Items.Item(i);
                if (item.Specific is SAPbouiCOM.Matrix matrix && System.Array.IndexOf(new[] { "Items", "CoProducts", "Scraps", "Phantoms" }, item.UniqueID) >= 0)
                {
                    matrix.FlushToDataSource();
                }
            }
        }

        /// <summary>On a form with the bill's revision combo box (13): its values are the revisions of the bill's item.</summary>
        private void RefreshRevisionComboBox(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.ComboBox comboBox = null;
            for (int i = 0; i < form.Items.Count; i++)
            {
                if (form.Items.Item(i).UniqueID == "13")
                {
                    comboBox = form.Items.Item(i).Specific as SAPbouiCOM.ComboBox;
                }
            }
            if (comboBox == null)
            {
                return;
            }
            while (comboBox.ValidValues.Count > 0)
            {
                comboBox.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            foreach (var revision in Tools.ItemUtils.ItemDetails.GetListOfRevisonsForItem(Token, U_ItemCode ?? string.Empty))
            {
                comboBox.ValidValues.Add(revision.Key, revision.Value);
            }
        }

        public void LoadToFormWithoutUIOperations(SAPbouiCOM.Form form, params string[] parts)
        {
            LoadToForm(form, parts);
        }

        /// <summary>
        /// A bill is not saved when its own item comes back below it (FG1 -> SF1 -> FG1): a component or phantom line of
        /// the bill's item, or of an item whose bills, through any number of levels, have the bill's item among their
        /// component or phantom lines, would make roll-ups, orders and MRP walk the loop;
        /// ItemCodeAlreadyUsedInParentBillOfMaterialsExcpetion names the item whose bill uses it. An operation or resource
        /// property line without a property (the line to pick one in) is not saved.
        /// </summary>
        protected override bool Validate()
        {
            foreach (ChildBeans lines in new ChildBeans[] { routingOperationProperties, routingsOperationResourceProperties })
                for (int i = lines.Count - 1; i >= 0; i--)
                    if (string.IsNullOrEmpty((string)lines.Childs[i].FieldDictionary["U_PrpCode"].Value))
                        lines.DelRowAtPos(i);
            var walked = new HashSet<string>();
            foreach (ChildBeans line in items.Childs.Concat(phantoms.Childs))
            {
                CheckItemNotUsedBelow((string)line.FieldDictionary["U_ItemCode"].Value, U_ItemCode, walked);
            }
            return true;
        }

        /// <summary>
        /// The time totals (seconds) of the bill's resource lines, worked out when the bill is saved by the rules of 001's
        /// upgrade action RestoreBom16TotalTimes, which corrects saved bills once: queue, setup and stock time by their
        /// rate units; the run time by its rate unit, a unit per piece or pieces per time for the bill's batch size shared
        /// by the operation's default machine lines (not shared on a labour line), in cycles (rounded up) on a line that
        /// has them; a tool line takes the totals of its machine's line in the operation, else of the operation's first
        /// machine line, the default first.
        /// </summary>
        // A judgement, as the order's scheduling reads it: a line has cycles only when U_HasCycles is Y.
        protected override void BeforeSave()
        {
            Func<ChildBeans, string, string> text = (line, field) => System.Convert.ToString(line.FieldDictionary[field].Value);
            Func<ChildBeans, string, double> number = (line, field) => text(line, field).Length == 0 ? 0d : System.Convert.ToDouble(line.FieldDictionary[field].Value, System.Globalization.CultureInfo.InvariantCulture);
            var lines = routingOperationResources.Childs.Where(p => p.IsRowFilled()).ToList();
            Func<ChildBeans, List<ChildBeans>> operation = line => lines.Where(p => text(p, "U_RtgCode") == text(line, "U_RtgCode") && text(p, "U_OprCode") == text(line, "U_OprCode")
                && text(p, "U_RtgOprCode") == text(line, "U_RtgOprCode")).ToList();
            string[] totals = { "U_QueueTotal", "U_SetupTotal", "U_RunTotal", "U_StockTotal" };
            foreach (ChildBeans line in lines.Where(p => text(p, "U_RscType") != "T"))
            {
                double share = text(line, "U_RscType") == "L" ? U_BatchSize
                    : U_BatchSize / Math.Max(1, operation(line).Count(p => text(p, "U_RscType") != "L" && text(p, "U_RscType") != "T" && text(p, "U_IsDefault") == "Y"));
                string rate = text(line, "U_RunRate");
                double time = number(line, "U_RunTime"), cycles = Math.Ceiling(share / (number(line, "U_CycleCap") == 0 ? 1 : number(line, "U_CycleCap")));
                double perPiece = rate == "SPP" ? 1 : rate == "MPP" ? 60 : rate == "HPP" ? 3600 : 0, piecesPer = rate == "PPS" ? 1 : rate == "PPM" ? 60 : rate == "PPH" ? 3600 : 0;
                double run = text(line, "U_HasCycles") == "Y" ? (rate == "FH" || rate == "FM" || rate == "FS" ? cycles * FixedSeconds(rate, time) : 0)
                    : perPiece > 0 ? share * time * perPiece : piecesPer > 0 ? (time == 0 ? 0 : share / time * piecesPer) : FixedSeconds(rate, time);
                double[] values = { FixedSeconds(text(line, "U_QueueRate"), number(line, "U_QueueTime")), FixedSeconds(text(line, "U_SetupRate"), number(line, "U_SetupTime")), run,
                    FixedSeconds(text(line, "U_StockRate"), number(line, "U_StockTime")) };
                for (int i = 0; i < totals.Length; i++)
                {
                    line.FieldDictionary[totals[i]].Value = (int)Math.Round(values[i]);
                }
            }
            foreach (ChildBeans tool in lines.Where(p => text(p, "U_RscType") == "T"))
            {
                ChildBeans machine = operation(tool).Where(p => text(p, "U_RscType") == "M").OrderByDescending(p => text(p, "U_RscCode") == text(tool, "U_MachineCode"))
                    .ThenByDescending(p => text(p, "U_IsDefault") == "Y").FirstOrDefault();
                for (int i = 0; machine != null && i < totals.Length; i++)
                {
                    tool.FieldDictionary[totals[i]].Value = machine.FieldDictionary[totals[i]].Value;
                }
            }
        }

        /// <summary>A time in seconds by its rate unit: hours (FH) and minutes (FM) in seconds, any other as it is.</summary>
        internal static double FixedSeconds(string rate, double time)
        {
            return rate == "FH" ? time * 3600 : rate == "FM" ? time * 60 : time;
        }

        private void CheckItemNotUsedBelow(string itemCode, string parentItemCode, HashSet<string> walked)
        {
            if (string.IsNullOrEmpty(itemCode))
            {
                return;
            }
            if (itemCode == U_ItemCode)
            {
                throw new ItemCodeAlreadyUsedInParentBillOfMaterialsExcpetion(string.Format(
                    "The item {0} is already used in a bill of materials of {1}, which this bill of materials of {0} uses: a bill of materials cannot use its own item.", U_ItemCode, parentItemCode));
            }
            if (!walked.Add(itemCode))
            {
                return;
            }
            var lines = new List<string>();
            using (var rs = new CTRecordset(Token))
            {
                rs.DoQuery("SELECT L.\"U_ItemCode\" FROM \"@DORBEFEN_OBOM\" H INNER JOIN \"@DORBEFEN_BOM1\" L ON L.\"Code\" = H.\"Code\" WHERE H.\"U_ItemCode\" = @p0 " +
                    "UNION SELECT L.\"U_ItemCode\" FROM \"@DORBEFEN_OBOM\" H INNER JOIN \"@DORBEFEN_BOM5\" L ON L.\"Code\" = H.\"Code\" WHERE H.\"U_ItemCode\" = @p0", itemCode);
                for (; !rs.EoF; rs.MoveNext())
                {
                    lines.Add(System.Convert.ToString(rs.Fields.Item(0).Value));
                }
            }
            foreach (string line in lines)
            {
                CheckItemNotUsedBelow(line, itemCode, walked);
            }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); TakeItem(FieldDictionary, Token, old, value, false, false); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public double U_BatchSize { get { return Get<double>(); } set { Set(value); } }

        public IBillOfMaterialItems Items
        {
            get { return items; }
        }

        public IBillOfMaterialCoProducts CoProducts
        {
            get { return coProducts; }
        }

        public IBillOfMaterialScraps Scraps
        {
            get { return scraps; }
        }

        public IBillOfMaterialPhantoms Phantoms
        {
            get { return phantoms; }
        }

        public IBillOfMaterialRoutings Routings
        {
            get { return routings; }
        }

        public IBillOfMaterialRoutingOperations RoutingOperations
        {
            get { return routingOperations; }
        }

        public IBillOfMaterialRoutingOperationProperties RoutingOperationProperties
        {
            get { return routingOperationProperties; }
        }

        public IBillOfMaterialRoutingOperationInputOutput RoutingsOperationInputOutput
        {
            get { return routingsOperationInputOutput; }
        }

        public IBillOfMaterialRoutingOperationInputOutputProperties RoutingsOperationInputOutputProperties
        {
            get { return routingsOperationInputOutputProperties; }
        }

        public IBillOfMaterialRoutingOperationResources RoutingOperationResources
        {
            get { return routingOperationResources; }
        }

        public IBillOfMaterialRoutingOperationResourceProperties RoutingsOperationResourceProperties
        {
            get { return routingsOperationResourceProperties; }
        }

        public IBillOfMaterialRoutingOperationRelations RoutingsOperationRelation
        {
            get { return routingsOperationRelation; }
        }

        /// <summary>
        /// An item code set on the bill or on one of its lines in place of another (the screens clear the code before they
        /// set the one picked, so a pick is always a change): the bill or line takes the item's name as its description
        /// and, but for a phantom line, its inventory unit, as 001's UpdateDescriptionOnBOM fills them; a line the item's
        /// default revision, which the screens read right after the code; a component, co-product or scrap line the item's
        /// default warehouse and its issue method as issue type (B backflush, M manual), as the initial data creator
        /// fills them. What a screen keeps of a line's former values it sets again after the code. A manufacturing order's
        /// line of the same kind takes the same, the unit where its table holds one.
        /// </summary>
        internal static void TakeItem(FieldDictionary fields, string token, string oldCode, string itemCode, bool line, bool stock)
        {
            if (string.IsNullOrEmpty(itemCode) || itemCode == oldCode)
            {
                return;
            }
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"ItemName\", \"InvntryUom\", \"DfltWH\", \"IssueMthd\" FROM \"OITM\" WHERE \"ItemCode\" = @p0", itemCode);
                if (rs.RecordCount == 0)
                {
                    return;
                }
                fields["U_Description"].Value = rs.Fields.Item(0).Value;
                if ((!line || stock) && fields.ContainsKey("U_InventoryUoM"))
                {
                    fields["U_InventoryUoM"].Value = rs.Fields.Item(1).Value;
                }
                if (stock)
                {
                    fields["U_WhsCode"].Value = rs.Fields.Item(2).Value;
                    fields["U_IssueType"].Value = rs.Fields.Item(3).Value;
                }
            }
            if (line)
            {
                fields["U_Revision"].Value = Tools.ItemUtils.ItemDetails.GetDefaultRevision(token, itemCode).Code;
            }
        }

        /// <summary>
        /// A routing set on a routing line of the bill (the technology screen clears the code before it sets the one picked,
        /// so a pick is always a change): the bill takes the routing's operations (DORBEFEN_RTG1), their property lines (RTG2),
        /// resources (RTG3) and resource property lines (RTG4) as its lines of that routing (BOM12, BOM13, BOM16, BOM17), in
        /// place of those it had, each under the routing's code. A code of no routing leaves the bill as it is; the line's
        /// former routing (the code cleared) leaves the bill with its lines.
        /// </summary>
        internal void TakeRouting(string oldCode, string rtgCode)
        {
            foreach (ChildBeans lines in new ChildBeans[] { routingOperations, routingOperationProperties, routingOperationResources, routingsOperationResourceProperties })
            {
                for (int i = lines.Count - 1; i >= 0; i--)
                {
                    if (!string.IsNullOrEmpty(oldCode) && oldCode != rtgCode && (string)lines.Childs[i].FieldDictionary["U_RtgCode"].Value == oldCode)
                    {
                        lines.DelRowAtPos(i);
                    }
                }
            }
            if (string.IsNullOrEmpty(rtgCode))
            {
                return;
            }
            var routing = (Routing.IRouting)API.Core.Factory.UdoFactoryClass.CreateDocument(Token, ObjectTypes.Routing);
            if (routing.GetByKey(Tools.ItemUtils.Technology.GetRoutingCode(Token, rtgCode) ?? string.Empty) != 0)
            {
                return;
            }
            ILookup<int, string> operationCodes = routing.Operations.Where(p => p.IsRowFilled()).ToLookup(p => p.U_RtgOprCode, p => p.U_OprCode);
            TakeRoutingLines(routingOperations, (ChildBeans)routing.Operations, rtgCode, operationCodes);
            TakeRoutingLines(routingOperationProperties, (ChildBeans)routing.OperationProperties, rtgCode, operationCodes);
            TakeRoutingLines(routingOperationResources, (ChildBeans)routing.OperationResources, rtgCode, operationCodes);
            TakeRoutingLines(routingsOperationResourceProperties, (ChildBeans)routing.OperationResourceProperties, rtgCode, operationCodes);
        }

        /// <summary>
        /// Puts the routing's lines in place of the bill's lines of the routing (of its operation of the number given, when
        /// one is: the operation's lines), each field of the table taking the routing line's field of the
        /// same name (the line number aside: the save numbers the lines), the operation's code by the line's operation
        /// number, and a resource or resource property line its resource's number (an operation line's U_OprRscCode).
        /// </summary>
        private void TakeRoutingLines(ChildBeans target, ChildBeans source, string rtgCode, ILookup<int, string> operationCodes, int rtgOprCode = 0)
        {
            for (int i = target.Count - 1; i >= 0; i--)
            {
                if ((string)target.Childs[i].FieldDictionary["U_RtgCode"].Value == rtgCode && (rtgOprCode == 0 || Convert.ToInt32((object)target.Childs[i].FieldDictionary["U_RtgOprCode"].Value ?? 0) == rtgOprCode))
                {
                    target.DelRowAtPos(i);
                }
            }
            List<string> fields = target.FieldDictionary.GetFieldInformations.Select(p => p.DatabasePropertyName)
                .Where(p => p.StartsWith("U_") && BeanFields.HasUserField(target.TableName, Token, p)).ToList();
            foreach (ChildBeans line in source.Childs.Where(p => p.IsRowFilled()))
            {
                target.AddCopyOf(line, fields.Contains);
                target.FieldDictionary["U_RtgCode"].Value = rtgCode;
                if (rtgOprCode != 0)
                {
                    target.FieldDictionary["U_RtgOprCode"].Value = rtgOprCode;
                }
                target.FieldDictionary["U_OprCode"].Value = operationCodes[Convert.ToInt32((object)target.FieldDictionary["U_RtgOprCode"].Value ?? 0)].FirstOrDefault();
                foreach (string number in new[] { "U_RtgOprRscCode", "U_RtOpRscCode" }.Where(fields.Contains))
                {
                    target.FieldDictionary[number].Value = line.FieldDictionary[line.FieldDictionary.ContainsKey("U_OprRscCode") ? "U_OprRscCode" : "U_RtgOprRscCode"].Value;
                }
            }
        }

        /// <summary>
        /// The bill's operation of a routing (its number given) takes the operation's lines in place of its own, as the
        /// routing's operation does: the operation's properties (OPR1), resources (OPR2) and their properties (OPR3) as its
        /// lines of BOM13, BOM16 and BOM17, a resource keeping its number in the operation.
        /// </summary>
        internal void TakeOperationLines(string rtgCode, int rtgOprCode, string operationCode)
        {
            var operation = (Operation.IOperation)API.Core.Factory.UdoFactoryClass.CreateDocument(Token, ObjectTypes.Operation);
            if (operation.GetByKey(Tools.ItemUtils.Technology.GetOperationCode(Token, operationCode) ?? string.Empty) != 0)
            {
                return;
            }
            ILookup<int, string> operationCodes = new[] { rtgOprCode }.ToLookup(p => p, p => operationCode);
            TakeRoutingLines(routingOperationProperties, (ChildBeans)operation.OperationProperties, rtgCode, operationCodes, rtgOprCode);
            TakeRoutingLines(routingOperationResources, (ChildBeans)operation.OperationResources, rtgCode, operationCodes, rtgOprCode);
            TakeRoutingLines(routingsOperationResourceProperties, (ChildBeans)operation.OperationResourceProperties, rtgCode, operationCodes, rtgOprCode);
        }

        public int GetByItemCodeAndRevision(string itemCode, string revision)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "@" + TableName;
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_ItemCode", "U_Revision" });
            string code;
            using (CTRecordset rs = qm.ExecuteSimpleParameters(Token, itemCode, revision))
            {
                if (rs.RecordCount == 0)
                {
                    ErrorDescription = string.Format("The item {0} has no bill of materials for revision {1}.", itemCode, revision);
                    return -1;
                }
                code = System.Convert.ToString(rs.Fields.Item("Code").Value);
            }
            return GetByKey(code);
        }
    }

    public partial class BillOfMaterialItems : ChildBeans<IBillOfMaterialItems>, IBillOfMaterialItems
    {
        public BillOfMaterialItems(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM1"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); BillOfMaterial.TakeItem(FieldDictionary, MasterBean.Token, old, value, true, true); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BinCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Formula { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_Result { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts : ChildBeans<IBillOfMaterialCoProducts>, IBillOfMaterialCoProducts
    {
        public BillOfMaterialCoProducts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM3"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); BillOfMaterial.TakeItem(FieldDictionary, MasterBean.Token, old, value, true, true); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BinCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Formula { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_Result { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialScraps : ChildBeans<IBillOfMaterialScraps>, IBillOfMaterialScraps
    {
        public BillOfMaterialScraps(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM4"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); BillOfMaterial.TakeItem(FieldDictionary, MasterBean.Token, old, value, true, true); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BinCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Formula { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_Result { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialPhantoms : ChildBeans<IBillOfMaterialPhantoms>, IBillOfMaterialPhantoms
    {
        public BillOfMaterialPhantoms(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM5"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); BillOfMaterial.TakeItem(FieldDictionary, MasterBean.Token, old, value, true, false); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BinCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Formula { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_Result { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutings : ChildBeans<IBillOfMaterialRoutings>, IBillOfMaterialRoutings
    {
        public BillOfMaterialRoutings(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM11"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); ((BillOfMaterial)MasterBean).TakeRouting(old, value); } }
        public string U_IsDefault { get { return Get<string>(); } set { Set(value); } }
        public string U_IsRollUpDefault { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperations : ChildBeans<IBillOfMaterialRoutingOperations>, IBillOfMaterialRoutingOperations
    {
        public BillOfMaterialRoutingOperations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM12"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); if (U_RtgOprCode == 0) U_RtgOprCode = this.Where(p => p.U_RtgCode == value).Select(p => p.U_RtgOprCode).DefaultIfEmpty(0).Max() + 1; } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); TakeOperation(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_OprSequence { get { return Get<int>(); } set { Set(value); } }
        public string U_OprOverlayCode { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// A line given an operation (the technology screen's pick) takes, when it has none yet, the next operation number
        /// of its routing on the bill (the key its properties and resources name) and the sequence ten after the routing's
        /// last one, then the operation's lines under that number, as the routing's operation pick does.
        /// </summary>
        private void TakeOperation(string operationCode)
        {
            var line = (BillOfMaterialRoutingOperations)CurrentChild;
            if (string.IsNullOrEmpty(operationCode) || line == null) return;
            var others = Childs.Cast<BillOfMaterialRoutingOperations>().Where(p => p != line && p.U_RtgCode == line.U_RtgCode).ToList();
            if (line.U_RtgOprCode == 0) line.U_RtgOprCode = others.Select(p => p.U_RtgOprCode).DefaultIfEmpty(0).Max() + 1;
            if (line.U_OprSequence == 0) line.U_OprSequence = others.Select(p => p.U_OprSequence).DefaultIfEmpty(0).Max() + 10;
            ((BillOfMaterial)MasterBean).TakeOperationLines(line.U_RtgCode, line.U_RtgOprCode, operationCode);
        }
    }

    public partial class BillOfMaterialRoutingOperationProperties : ChildBeans<IBillOfMaterialRoutingOperationProperties>, IBillOfMaterialRoutingOperationProperties
    {
        public BillOfMaterialRoutingOperationProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM13"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationInputOutput : ChildBeans<IBillOfMaterialRoutingOperationInputOutput>, IBillOfMaterialRoutingOperationInputOutput
    {
        public BillOfMaterialRoutingOperationInputOutput(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM14"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_BomCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_IOOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public ManufacturingComponentType U_ItemType { get { return Get<ManufacturingComponentType>(); } set { Set(value); } }
        public ItemDirection U_Direction { get { return Get<ItemDirection>(); } set { Set(value); } }
        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public double U_Ratio { get { return Get<double>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationInputOutputProperties : ChildBeans<IBillOfMaterialRoutingOperationInputOutputProperties>, IBillOfMaterialRoutingOperationInputOutputProperties
    {
        public BillOfMaterialRoutingOperationInputOutputProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM15"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_IOOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationResources : ChildBeans<IBillOfMaterialRoutingOperationResources>, IBillOfMaterialRoutingOperationResources
    {
        public BillOfMaterialRoutingOperationResources(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM16"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); if (U_RtgOprRscCode == 0) U_RtgOprRscCode = this.Where(p => p.U_RtgCode == U_RtgCode && p.U_RtgOprCode == value).Select(p => p.U_RtgOprRscCode).DefaultIfEmpty(0).Max() + 1; } }
        public int U_RtgOprRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); TakeResource(value); } }
    }

    public partial class BillOfMaterialRoutingOperationResourceProperties : ChildBeans<IBillOfMaterialRoutingOperationResourceProperties>, IBillOfMaterialRoutingOperationResourceProperties
    {
        public BillOfMaterialRoutingOperationResourceProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM17"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_RtgOprRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationRelations : ChildBeans<IBillOfMaterialRoutingOperationRelations>, IBillOfMaterialRoutingOperationRelations
    {
        public BillOfMaterialRoutingOperationRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM20"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PhantomItemCode { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    public partial interface IBillOfMaterialItems
    {
        double U_Factor { get; set; }
        double U_ScrapPercentage { get; set; }
    }

    public partial interface IBillOfMaterialCoProducts
    {
        double U_Factor { get; set; }
        string U_FactorDescription { get; set; }
        string U_Project { get; set; }
    }

    public partial interface IBillOfMaterialScraps
    {
        double U_Factor { get; set; }
        ScrapType U_Type { get; set; }
        string U_Remarks { get; set; }
    }

    public partial interface IBillOfMaterialRoutingOperationInputOutputProperties
    {
        string U_BomCode { get; set; }
        string U_RevCode { get; set; }
        string U_OprCode { get; set; }
        ConditionType U_PrpConType { get; set; }
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
    }

    public partial class BillOfMaterialItems
    {
        public double U_Factor { get { return Get<double>(); } set { Set(value); } }
        public double U_ScrapPercentage { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts
    {
        public double U_Factor { get { return Get<double>(); } set { Set(value); } }
        public string U_FactorDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialScraps
    {
        public double U_Factor { get { return Get<double>(); } set { Set(value); } }
        public ScrapType U_Type { get { return Get<ScrapType>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationInputOutputProperties
    {
        public string U_BomCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public ConditionType U_PrpConType { get { return Get<ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
    }

    // The fields of the header and the lines (as 001 declares them) that the bill of materials screen reads and sets.
    public partial interface IBillOfMaterial
    {
        string U_YieldFormula { get; set; }
        string U_ItemFormula { get; set; }
        string U_ScrapFormula { get; set; }
        string U_CoproductFormula { get; set; }
        string U_Project { get; set; }
        string U_BpCode { get; set; }
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
    }

    public partial interface IBillOfMaterialItems
    {
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
        string U_Project { get; set; }
    }

    public partial interface IBillOfMaterialCoProducts
    {
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
    }

    public partial interface IBillOfMaterialScraps
    {
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
        string U_Project { get; set; }
    }

    public partial class BillOfMaterial
    {
        public string U_YieldFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_ScrapFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_CoproductFormula { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        public string U_BpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialItems
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialScraps
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
    }

    // What a line shows besides its table's columns (not saved): the revision's name, and for a component
    // the item's name, procurement type and unit of measure and whether it has substitutes ("Y").
    public partial interface IBillOfMaterialPhantoms
    {
        string RevisionName { get; set; }
    }

    public partial class BillOfMaterialItems
    {
        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "RevisionName", "ItemName", "ItemType", "ItemUOM", "HasSubstitute" }; }
        }

        public string RevisionName { get { return Get<string>(); } set { Set(value); } }
        public string ItemName { get { return Get<string>(); } set { Set(value); } }
        public string ItemType { get { return Get<string>(); } set { Set(value); } }
        public string ItemUOM { get { return Get<string>(); } set { Set(value); } }
        public string HasSubstitute { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts
    {
        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "RevisionName" }; }
        }

        public string RevisionName { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialScraps
    {
        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "RevisionName" }; }
        }

        public string RevisionName { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialPhantoms
    {
        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "RevisionName" }; }
        }

        public string RevisionName { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    public partial interface IUIBillOfMaterial
    {
        /// <summary>
        /// Fills the technology screen's tables of components that may still be bound to the routing
        /// operation (routing code, routing operation code): inputs (items, phantoms) in OBInptDT,
        /// outputs (co-products, scraps) in OBOutDT; the components already bound to it are left out.
        /// </summary>
        void LoadInOutItems(Form form, string rtgCode, int rtgOprCode);
    }

    public partial interface IBillOfMaterialItems
    {
        string DS_ItemName { get; }
        // Read by the technology screen's operation overlay list; no table of 001 declares the
        // field, so it reads empty.
        System.DateTime U_RevDate { get; set; }
    }

    public partial interface IBillOfMaterialCoProducts
    {
        string DS_ItemName { get; }
    }

    public partial interface IBillOfMaterialScraps
    {
        string DS_ItemName { get; }
    }

    public partial interface IBillOfMaterialPhantoms
    {
        string DS_ItemName { get; }
    }

    public partial interface IBillOfMaterialRoutingOperations
    {
        int U_OprOverlayId { get; set; }
        double U_OprOverlayQty { get; set; }
        YesNoType U_HasRelations { get; set; }
        OperationRelationType U_RelationType { get; set; }
        string U_PhantomBOMCode { get; set; }
    }

    // The bill's routing operation is the operation the relations screen edits (its context menu hands it over).
    public partial interface IBillOfMaterialRoutingOperations : CylaLia.ProcessForce.API.Common.RoutingOperationRelations.IBaseOperationRelation
    {
    }

    public partial interface IBillOfMaterialRoutingOperationInputOutput
    {
        YesNoType U_InTimeCalc { get; set; }
        // Read by the technology screen's operation overlay list (phantom lines); no table of 001
        // declares the field, so it reads empty.
        string U_LineType { get; set; }
    }

    public partial interface IBillOfMaterialRoutingOperationResourceProperties
    {
        string U_OprCode { get; set; }
        int U_RtOpRscCode { get; set; }
        string U_WordCode { get; set; }
    }

    public partial interface IBillOfMaterialRoutingOperationProperties
    {
        string U_WordCode { get; set; }
    }

    public partial interface IBillOfMaterialRoutingOperationInputOutputProperties
    {
        string U_WordCode { get; set; }
    }

    public partial class BillOfMaterial
    {
        /// <summary>Set by the technology screen while an update writes the object back to it.</summary>
        public bool WithoutComBoBox { get; set; }

        public void LoadInOutItems(Form form, string rtgCode, int rtgOprCode)
        {
            var bound = RoutingsOperationInputOutput
                .Where(p => p.IsRowFilled() && p.U_BaseLine != 0 && p.U_RtgCode == rtgCode && p.U_RtgOprCode == rtgOprCode)
                .Select(p => p.U_ItemType + ":" + p.U_BaseLine).ToList();

            var inputs = Items.Where(p => !string.IsNullOrEmpty(p.U_ItemCode) && !bound.Contains(ManufacturingComponentType.Item + ":" + p.U_LineNum))
                .Select(p => new DataTableRow("IT", p.U_ItemCode, p.DS_ItemName, p.U_Sequence, p.U_LineNum))
                .Concat(Phantoms.Where(p => !string.IsNullOrEmpty(p.U_ItemCode) && !bound.Contains(ManufacturingComponentType.Phantom + ":" + p.U_LineNum))
                .Select(p => new DataTableRow("PH", p.U_ItemCode, p.DS_ItemName, p.U_Sequence, p.U_LineNum)));
            var outputs = CoProducts.Where(p => !string.IsNullOrEmpty(p.U_ItemCode) && !bound.Contains(ManufacturingComponentType.CoProduct + ":" + p.U_LineNum))
                .Select(p => new DataTableRow("CP", p.U_ItemCode, p.DS_ItemName, p.U_Sequence, p.U_LineNum))
                .Concat(Scraps.Where(p => !string.IsNullOrEmpty(p.U_ItemCode) && !bound.Contains(ManufacturingComponentType.Scrap + ":" + p.U_LineNum))
                .Select(p => new DataTableRow("SC", p.U_ItemCode, p.DS_ItemName, p.U_Sequence, p.U_LineNum)));

            form.DataSources.DataTables.Item("OBInptDT").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, new DataTable { Rows = inputs.ToArray() }.Toxml());
            form.DataSources.DataTables.Item("OBOutDT").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, new DataTable { Rows = outputs.ToArray() }.Toxml());
        }
    }

    public partial class BillOfMaterialItems
    {
        public string DS_ItemName { get { return ItemUtils.GetItemName(MasterBean.Token, U_ItemCode); } }
        public System.DateTime U_RevDate { get { return Get<System.DateTime>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts
    {
        public string DS_ItemName { get { return ItemUtils.GetItemName(MasterBean.Token, U_ItemCode); } }
    }

    public partial class BillOfMaterialScraps
    {
        public string DS_ItemName { get { return ItemUtils.GetItemName(MasterBean.Token, U_ItemCode); } }
    }

    public partial class BillOfMaterialPhantoms
    {
        public string DS_ItemName { get { return ItemUtils.GetItemName(MasterBean.Token, U_ItemCode); } }
    }

    public partial class BillOfMaterialRoutingOperations
    {
        public double U_OprOverlayQty { get { return Get<double>(); } set { Set(value); } }
        public string U_PhantomBOMCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationInputOutput
    {
        public YesNoType U_InTimeCalc { get { return Get<YesNoType>(); } set { Set(value); } }
        public string U_LineType { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationResourceProperties
    {
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtOpRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationProperties
    {
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationInputOutputProperties
    {
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutings
    {
        /// <summary>The name of the routing the technology screen's routing list picked (shown beside its code; not stored).</summary>
        public string RtgName { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    public partial interface IBillOfMaterial
    {
        /// <summary>
        /// The quantity a resource of the routing operation (routing code, routing operation line)
        /// is costed for on the costed bill of materials screen.
        /// </summary>
        double GetCalculationQuantity(string routingCode, int routingOperationCode);
    }

    public partial class BillOfMaterial
    {
        /// <summary>
        /// The bill's quantity: the costed bill of materials screen recalculates the same expanded
        /// resource rows with U_Quantity when its costs are refreshed, so expanding a resource gives
        /// the same figures.
        /// </summary>
        public double GetCalculationQuantity(string routingCode, int routingOperationCode)
        {
            return U_Quantity;
        }
    }

    public partial interface IBillOfMaterialRoutingOperationResources
    {
        /// <summary>Whether the resource is the operation's default one (Y/N; field IsDefault of DORBEFEN_BOM16).</summary>
        string U_IsDefault { get; set; }
    }

    public partial class BillOfMaterialRoutingOperationResources
    {
        public string U_IsDefault { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    /// <summary>The bill of materials as a scheduling task: the filled operations of its selected routing are its operations.</summary>
    public partial class BillOfMaterial : IManufacturingOrderTask
    {
        private IBaseTask parentTask;
        private List<IOperationTask> operationTasks;
        private List<IManufacturingOrderTask> predacessorOrders;
        private List<IManufacturingOrderTask> sucessorOrders;
        private bool freeze;
        private int priority;
        private DateTime start;
        private DateTime finish;
        private TaskState taskState;

        /// <summary>The routing (U_RtgCode) whose operations the bill of materials is looked at through.</summary>
        public string SelectedRouting { get; set; }

        List<IOperationTask> IManufacturingOrderTask.Operations
        {
            get
            {
                return operationTasks ?? RoutingOperations
                    .Where(p => p.IsRowFilled() && (SelectedRouting == null || p.U_RtgCode == SelectedRouting))
                    .Cast<IOperationTask>().ToList();
            }
            set { operationTasks = value; }
        }

        List<IManufacturingOrderTask> IManufacturingOrderTask.Predacessor
        {
            get { return predacessorOrders; }
            set { predacessorOrders = value; }
        }

        List<IManufacturingOrderTask> IManufacturingOrderTask.Sucessors
        {
            get { return sucessorOrders; }
            set { sucessorOrders = value; }
        }

        bool IManufacturingOrderTask.Freeze
        {
            get { return freeze; }
            set { freeze = value; }
        }

        int IManufacturingOrderTask.Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        IBaseTask IBaseTask.Parent
        {
            get { return parentTask; }
            set { parentTask = value; }
        }

        int IBaseTask.DocNumber
        {
            get { return DocEntry; }
            set { DocEntry = value; }
        }

        DateTime IBaseTask.Start
        {
            get { return start; }
            set { start = value; }
        }

        DateTime IBaseTask.Finish
        {
            get { return finish; }
            set { finish = value; }
        }

        TaskState IBaseTask.TaskState
        {
            get { return taskState; }
            set { taskState = value; }
        }

        bool IBaseTask.Clean(bool recurrentlyAll)
        {
            operationTasks = null;
            return true;
        }
    }

    /// <summary>A routing operation as a scheduling task, tied to the others of its routing as RoutingOperationPredacessors tells.</summary>
    public partial class BillOfMaterialRoutingOperations : IOperationTask
    {
        private IBaseTask parentTask;
        private List<IOperationTask> predacessors;
        private List<IResourceTask> childs = new List<IResourceTask>();
        private RelationType? relationType;
        private DateTime start;
        private DateTime finish;
        private TaskState taskState;

        public int U_OprOverlayId { get { return Get<int>(); } set { Set(value); } }
        public YesNoType U_HasRelations { get { return Get<YesNoType>(); } set { Set(value); } }
        public OperationRelationType U_RelationType { get { return Get<OperationRelationType>(); } set { Set(value); } }

        List<IOperationTask> IOperationTask.Predacessors
        {
            get { return predacessors ?? (predacessors = FindPredacessors()); }
            set { predacessors = value; }
        }

        private List<IOperationTask> FindPredacessors()
        {
            var bom = (IBillOfMaterial)MasterBean;
            return RoutingOperationPredacessors.Find<IBillOfMaterialRoutingOperations>(this,
                bom.RoutingOperations.Where(p => p.IsRowFilled() && p.U_RtgCode == U_RtgCode), p => p.U_LineNum, p => p.U_OprSequence,
                U_HasRelations == YesNoType.Yes, U_OprOverlayId,
                bom.RoutingsOperationRelation.Cast<BillOfMaterialRoutingOperationRelations>()
                    .Where(p => p.IsRowFilled() && p.U_RtgCode == U_RtgCode && p.U_BaseLine == U_LineNum).Select(p => p.U_POprLine));
        }

        RelationType IOperationTask.RelationType
        {
            get { return relationType ?? RoutingOperationPredacessors.RelationOf(U_RelationType, U_OprOverlayId); }
            set { relationType = value; }
        }

        List<IResourceTask> IOperationTask.Childs
        {
            get { return childs; }
            set { childs = value; }
        }

        string IOperationTask.TextInfo
        {
            get { return string.Format("{0} ({1})", U_OprCode, U_OprSequence); }
        }

        bool IOperationTask.CanMove()
        {
            return true;
        }

        IBaseTask IBaseTask.Parent
        {
            get { return parentTask ?? MasterBean as IBaseTask; }
            set { parentTask = value; }
        }

        int IBaseTask.DocEntry
        {
            get { return ((IBillOfMaterial)MasterBean).DocEntry; }
            set { ((IBillOfMaterial)MasterBean).DocEntry = value; }
        }

        int IBaseTask.DocNumber
        {
            get { return ((IBillOfMaterial)MasterBean).DocEntry; }
            set { ((IBillOfMaterial)MasterBean).DocEntry = value; }
        }

        DateTime IBaseTask.Start
        {
            get { return start; }
            set { start = value; }
        }

        DateTime IBaseTask.Finish
        {
            get { return finish; }
            set { finish = value; }
        }

        TaskState IBaseTask.TaskState
        {
            get { return taskState; }
            set { taskState = value; }
        }

        bool IBaseTask.Clean(bool recurrentlyAll)
        {
            predacessors = null;
            return true;
        }
    }

    public partial class BillOfMaterialRoutingOperationRelations
    {
        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public int U_POprLine { get { return Get<int>(); } set { Set(value); } }
        public string U_PhantomOprCode { get { return Get<string>(); } set { Set(value); } }
        // The predecessor's operation code and name as the relation screen shows them (not saved).
        public string OprCode { get; set; }
        public string OprName { get; set; }
    }
}

// The bill of materials as a form's object (UIUDOBean), its attachments (table DORBEFEN_BOM7, a child of the
// object in 001) and a component line's subcontracting flag (U_SubRecepitItem), as its screen reads and sets them.
namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    /// <summary>The bill of materials reads itself from and writes itself to its screen, as the screen's handler calls it.</summary>
    public partial interface IBillOfMaterial : UIUDOBean
    {
        /// <summary>The bill's attachments (table DORBEFEN_BOM7).</summary>
        IBillOfMaterialAttachments Attachments { get; }
    }

    /// <summary>An attachment of the bill of materials; as a collection, the current line.</summary>
    public interface IBillOfMaterialAttachments : IUDOChildBean, IEnumerable<IBillOfMaterialAttachments>
    {
        string U_FullPath { get; set; }
        string U_AttPath { get; set; }
    }

    public partial interface IBillOfMaterialItems
    {
        YesNoType U_SubRecepitItem { get; set; }
    }

    public partial class BillOfMaterial
    {
        private readonly BillOfMaterialAttachments attachments;

        public IBillOfMaterialAttachments Attachments
        {
            get { return attachments; }
        }
    }

    public class BillOfMaterialAttachments : ChildBeans<IBillOfMaterialAttachments>, IBillOfMaterialAttachments
    {
        public BillOfMaterialAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM7"; }
        }

        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_AttPath { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialItems
    {
        public YesNoType U_SubRecepitItem { get { return Get<YesNoType>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    // The fields of the resource lines' properties (DORBEFEN_BOM17, as 001 declares them) that the
    // scheduling board's save copies onto a manufacturing order's resource line it adds.
    public partial interface IBillOfMaterialRoutingOperationResourceProperties
    {
        ConditionType U_PrpConType { get; set; }
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_Remarks { get; set; }
    }

    public partial class BillOfMaterialRoutingOperationResourceProperties
    {
        public ConditionType U_PrpConType { get { return Get<ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}

// A line added or deleted in one of the bill's child tables at the row the screen's right click kept (the
// matrix's add-row and delete-row entries of the global matrix context menu handler); the bill's remarks (header
// field Remarks of 001's bill of materials table), which its substitutes entry copies.
namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    public partial interface IBillOfMaterial
    {
        string U_Remarks { get; set; }
    }

    public partial interface IUIBillOfMaterial
    {
        /// <summary>Inserts an empty line into the child (by its name, e.g. "Items") before the 1-based row.</summary>
        void AddRowInChild(string childName, int row);

        /// <summary>Deletes the child's line at the 1-based row.</summary>
        void DeleteRowInChild(string childName, int row);
    }

    public partial class BillOfMaterial
    {
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        // The row is the matrix's (1-based), as the built matrix context menu manager reads it.
        public void AddRowInChild(string childName, int row)
        {
            Childs[childName].AddRowAtPos(row - 1);
        }

        public void DeleteRowInChild(string childName, int row)
        {
            Childs[childName].DelRowAtPos(row - 1);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    // The yield percentages of the header and of the component, co-product and scrap lines (float fields
    // of 001's tables), as the update yield dialog reads and writes them.
    public partial class BillOfMaterial
    {
        public double U_Yield { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialItems
    {
        public double U_Yield { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts
    {
        public double U_Yield { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialScraps
    {
        public double U_Yield { get { return Get<double>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    public partial interface IBillOfMaterial
    {
        string U_Description { get; set; }
        string U_InventoryUoM { get; set; }
        string U_OccrCode { get; set; }
        string U_Currency { get; set; }
        double U_Factor { get; set; }
    }

    public partial interface IBillOfMaterialItems
    {
        string U_InventoryUoM { get; set; }
    }

    public partial interface IBillOfMaterialCoProducts
    {
        string U_InventoryUoM { get; set; }
    }

    public partial interface IBillOfMaterialScraps
    {
        string U_InventoryUoM { get; set; }
    }

    public partial class BillOfMaterial
    {
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_InventoryUoM { get { return Get<string>(); } set { Set(value); } }
        public string U_OccrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Currency { get { return Get<string>(); } set { Set(value); } }
        public double U_Factor { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialItems
    {
        public string U_InventoryUoM { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts
    {
        public string U_InventoryUoM { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialScraps
    {
        public string U_InventoryUoM { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    public partial class BillOfMaterial
    {
        /// <summary>
        /// The results of the component, co-product, scrap and phantom lines for the bill's quantity, as the roll-ups read
        /// them: a line with a formula takes its number (a leading '=' aside; arithmetic over the bill's numeric header
        /// fields by name, as the yield formulas, where "(n)" is the result of the line of sequence n of the same lines,
        /// the lines without a formula being worked out first); another line its quantity times its factor, a component
        /// line plus its scrap percentage. The batch result is the result for the bill's batch size (result x batch size /
        /// bill quantity, a quantity of 0 counting as 1). A formula that gives no number stops with its lines and row.
        /// </summary>
        public override void RecalcFormulas()
        {
            double quantity = U_Quantity == 0 ? 1 : U_Quantity;
            foreach (string name in new[] { "Items", "CoProducts", "Scraps", "Phantoms" })
            {
                IList<ChildBeans> lines = Childs[name].Childs;
                foreach (ChildBeans line in lines.OrderBy(p => !string.IsNullOrWhiteSpace(p.FieldDictionary["U_Formula"].Value as string)).ToList())
                {
                    FieldDictionary fields = line.FieldDictionary;
                    string formula = ((fields["U_Formula"].Value as string) ?? string.Empty).Trim().TrimStart('=');
                    double result = LineNumber(fields, "U_Quantity") * LineNumber(fields, "U_Factor") * (1 + LineNumber(fields, "U_ScrapPercentage") / 100);
                    if (formula.Length > 0)
                    {
                        formula = System.Text.RegularExpressions.Regex.Replace(formula, @"\((\d+)\)", match => lines
                            .Where(p => LineNumber(p.FieldDictionary, "U_Sequence").ToString(System.Globalization.CultureInfo.InvariantCulture) == match.Groups[1].Value)
                            .Select(p => "(" + LineNumber(p.FieldDictionary, "U_Result").ToString(System.Globalization.CultureInfo.InvariantCulture) + ")")
                            .DefaultIfEmpty(match.Value).First());
                        FormulaResult value = CalculateExpression(formula, "U_Result", null, "U_Result2", null, "U_Result3", null, "U_Result4").Item1;
                        if (!value.IsNumberValue)
                        {
                            throw new UDOFormulaException(value.TextValue, name, lines.IndexOf(line));
                        }
                        result = value.NumberValue;
                    }
                    fields["U_Result"].Value = result;
                    fields["U_BatchResult"].Value = result * U_BatchSize / quantity;
                }
            }
        }

        /// <summary>A number field of a line as a number (0 when empty or when the line has no such field).</summary>
        private static double LineNumber(FieldDictionary fields, string name)
        {
            return fields.ContainsKey(name) ? Convert.ToDouble(FieldValueConverter.ToFieldType(fields[name].Value, typeof(double)) ?? 0d) : 0d;
        }
    }
}
