using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.ProcessForce.Scheduling.Task.Realtions;

namespace CylaLia.ProcessForce.API.Documents.Routing
{
    [UDOObject(ObjectTypes.Routing, ObjectTypes.DORBEFEN_Routing, ObjectTypes.OperationRouting, ObjectTypes.RoutingHeader, ObjectTypes.DORBEFEN_ORTG, ObjectTypes.diRouting, ObjectTypes.etRouting)]
    public partial class Routing : UDOBean, IRouting
    {
        private readonly RoutingOperations operations;
        private readonly RoutingOperationProperties operationProperties;
        private readonly RoutingOperationResources operationResources;
        private readonly RoutingOperationResourceProperties operationResourceProperties;
        private readonly RoutingRelations relations;

        public Routing(string token) : base(token)
        {
            operations = RegisterChild(new RoutingOperations(this), "Operations");
            operationProperties = RegisterChild(new RoutingOperationProperties(this), "OperationProperties");
            operationResources = RegisterChild(new RoutingOperationResources(this), "OperationResources");
            operationResourceProperties = RegisterChild(new RoutingOperationResourceProperties(this), "OperationResourceProperties");
            relations = RegisterChild(new RoutingRelations(this), "Relations");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Routing"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORTG"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Active { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public IRoutingOperations Operations
        {
            get { return operations; }
        }

        public IRoutingOperationProperties OperationProperties
        {
            get { return operationProperties; }
        }

        public IRoutingOperationResources OperationResources
        {
            get { return operationResources; }
        }

        public IRoutingOperationResourceProperties OperationResourceProperties
        {
            get { return operationResourceProperties; }
        }

        public IRoutingRelations Relations
        {
            get { return relations; }
        }
    }

    public partial class RoutingOperations : ChildBeans<IRoutingOperations>, IRoutingOperations
    {
        public RoutingOperations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RTG1"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); TakeOperation(value); } }
        public int U_OprSequence { get { return Get<int>(); } set { Set(value); } }
        public int U_OprOverlayId { get { return Get<int>(); } set { Set(value); } }
        public string U_OprOverlayCode { get { return Get<string>(); } set { Set(value); } }
        public double U_OprOverlayQty { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_IgnoreYield { get { return Get<string>(); } set { Set(value); } }
        public string U_HasRelations { get { return Get<string>(); } set { Set(value); } }
        public string U_RelationType { get { return Get<string>(); } set { Set(value); } }
        public string U_TestProtocolNo { get { return Get<string>(); } set { Set(value); } }
        int IRoutingOperations.U_LineNum { get { return Get<int>("LineId"); } set { Set(value, "LineId"); } }
        string IRoutingOperations.DS_OprName { get { return Tools.ItemUtils.Technology.GetOperationName(MasterBean.Token, U_OprCode); } }

        /// <summary>The routing screen's operations matrix: its name column, which no column of the table binds, shows each line's operation name.</summary>
        protected internal override void ShowNames(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Matrix matrix;
            try { matrix = (SAPbouiCOM.Matrix)form.Items.Item("rtgOprMtx").Specific; }
            catch (Exception) { return; }
            for (int row = 1; row <= matrix.RowCount && row <= Count; row++)
                ((SAPbouiCOM.EditText)matrix.Columns.Item("oprNamCol").Cells.Item(row).Specific).Value = ((IRoutingOperations)Childs[row - 1]).DS_OprName ?? string.Empty;
        }

        /// <summary>
        /// A line given an operation (the screen's pick) is the routing's: it takes the routing's code and, when it has
        /// none yet, the routing's next operation number (the key its properties and resources name) and the sequence
        /// ten after the last one; then the operation's lines under that number.
        /// </summary>
        private void TakeOperation(string operationCode)
        {
            var line = (RoutingOperations)CurrentChild;
            if (string.IsNullOrEmpty(operationCode) || line == null) return;
            var others = Childs.Cast<RoutingOperations>().Where(p => p != line).ToList();
            line.U_RtgCode = ((Routing)MasterBean).U_RtgCode;
            if (line.U_RtgOprCode == 0) line.U_RtgOprCode = others.Select(p => p.U_RtgOprCode).DefaultIfEmpty(0).Max() + 1;
            if (line.U_OprSequence == 0) line.U_OprSequence = others.Select(p => p.U_OprSequence).DefaultIfEmpty(0).Max() + 10;
            ((Routing)MasterBean).TakeOperationLines(line.U_RtgOprCode, operationCode);
        }
    }

    public class RoutingOperationProperties : ChildBeans<IRoutingOperationProperties>, IRoutingOperationProperties
    {
        public RoutingOperationProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RTG2"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public Enumerators.ConditionType U_PrpConType { get { return Get<Enumerators.ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        int IRoutingOperationProperties.U_LineID { get { return Get<int>("LineId"); } set { Set(value, "LineId"); } }
    }

    public class RoutingOperationResources : ChildBeans<IRoutingOperationResources>, IRoutingOperationResources
    {
        public RoutingOperationResources(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RTG3"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_RtgOprRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); TakeResource(value); } }
        public string U_IsDefault { get { return Get<string>(); } set { Set(value); } }
        public double U_QueueTime { get { return Get<double>(); } set { Set(value); } }
        public double U_SetupTime { get { return Get<double>(); } set { Set(value); } }
        public double U_RunTime { get { return Get<double>(); } set { Set(value); } }
        public double U_StockTime { get { return Get<double>(); } set { Set(value); } }
        public string U_QueueRate { get { return Get<string>(); } set { Set(value); } }
        public string U_SetupRate { get { return Get<string>(); } set { Set(value); } }
        public string U_RunRate { get { return Get<string>(); } set { Set(value); } }
        public string U_StockRate { get { return Get<string>(); } set { Set(value); } }
        public string U_HasCycles { get { return Get<string>(); } set { Set(value); } }
        public double U_CycleCap { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_MachineCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RscType { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
        int IRoutingOperationResources.U_LineNum { get { return Get<int>("LineId"); } set { Set(value, "LineId"); } }
    }

    public class RoutingOperationResourceProperties : ChildBeans<IRoutingOperationResourceProperties>, IRoutingOperationResourceProperties
    {
        public RoutingOperationResourceProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RTG4"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_RtgOprRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public Enumerators.ConditionType U_PrpConType { get { return Get<Enumerators.ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        int IRoutingOperationResourceProperties.U_LineID { get { return Get<int>("LineId"); } set { Set(value, "LineId"); } }
    }

    public partial class RoutingRelations : ChildBeans<IRoutingRelations>, IRoutingRelations
    {
        public RoutingRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RTG5"; }
        }

        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public string U_POprLine { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Routing
{
    public partial class Routing
    {
        /// <summary>
        /// Writes the routing to the form, leaving the form's combo boxes (their valid values) as they are; a resource
        /// just picked gets its empty property line, as on a load.
        /// </summary>
        public void LoadToFormVithoutComboboxes(Form form)
        {
            AddEntryLines();
            LoadToForm(form);
        }

        /// <summary>The routing is shown with its combo box refreshed (LoadToFormVithoutComboboxes leaves it).</summary>
        void UIUDOBean.LoadToForm(Form form)
        {
            FillOperationComboBox(form);
            LoadToForm(form);
        }

        public override void LoadToFormAfterLoad(Form form)
        {
            FillOperationComboBox(form);
            base.LoadToFormAfterLoad(form);
        }

        /// <summary>
        /// The routing operation (its number given) takes the operation's lines in place of its own: the operation's
        /// properties (OPR1) as its property lines, its resources (OPR2) as its resource lines and those resources'
        /// properties (OPR3) as its resource property lines, each field taking the operation line's field of the same
        /// name, a resource keeping its number in the operation (U_OprRscCode).
        /// </summary>
        internal void TakeOperationLines(int rtgOprCode, string operationCode)
        {
            var operation = (Operation.IOperation)UdoFactoryClass.CreateDocument(Token, ObjectTypes.Operation);
            if (operation.GetByKey(Tools.ItemUtils.Technology.GetOperationCode(Token, operationCode)) != 0) return;
            TakeLines(operationProperties, (ChildBeans)operation.OperationProperties, rtgOprCode);
            TakeLines(operationResources, (ChildBeans)operation.OperationResources, rtgOprCode);
            TakeLines(operationResourceProperties, (ChildBeans)operation.OperationResourceProperties, rtgOprCode);
        }

        private void TakeLines(ChildBeans target, ChildBeans source, int rtgOprCode)
        {
            for (int i = target.Count - 1; i >= 0; i--)
                if (Convert.ToInt32(target.Childs[i].FieldDictionary["U_RtgOprCode"].Value ?? 0) == rtgOprCode)
                    target.DelRowAtPos(i);
            foreach (ChildBeans line in source.Childs.Where(p => p.IsRowFilled()))
            {
                target.AddCopyOf(line);
                target.FieldDictionary["U_RtgCode"].Value = U_RtgCode;
                target.FieldDictionary["U_RtgOprCode"].Value = rtgOprCode;
                if (target.FieldDictionary.ContainsKey("U_RtgOprRscCode"))
                    target.FieldDictionary["U_RtgOprRscCode"].Value = line.FieldDictionary["U_OprRscCode"].Value;
            }
        }

        /// <summary>A resource line without a resource, or a property line without a property (the line to enter one in), is not saved.</summary>
        protected override bool Validate()
        {
            for (int i = operationResources.Count - 1; i >= 0; i--)
                if (string.IsNullOrEmpty(((IRoutingOperationResources)operationResources.Childs[i]).U_RscCode))
                    operationResources.DelRowAtPos(i);
            foreach (ChildBeans lines in new ChildBeans[] { operationProperties, operationResourceProperties })
                for (int i = lines.Count - 1; i >= 0; i--)
                    if (string.IsNullOrEmpty((string)lines.Childs[i].FieldDictionary["U_PrpCode"].Value))
                        lines.DelRowAtPos(i);
            return true;
        }

        /// <summary>
        /// Each operation gets an empty resource line with its keys (the next resource number of the operation), unless
        /// it has one, so the resources tab's grid of the operation chosen shows a line to pick a resource in, as the
        /// grid's pick and its add row entry take the keys of a line shown; each operation, and each of its resources,
        /// gets an empty property line with its keys for the same reason, unless it has one.
        /// </summary>
        private void AddEntryLines()
        {
            foreach (RoutingOperations operation in operations.Childs.Cast<RoutingOperations>().Where(p => p.U_RtgOprCode != 0))
            {
                if (!operationProperties.Any(p => p.U_RtgOprCode == operation.U_RtgOprCode && string.IsNullOrEmpty(p.U_PrpCode)))
                {
                    operationProperties.Add();
                    operationProperties.U_RtgCode = U_RtgCode;
                    operationProperties.U_RtgOprCode = operation.U_RtgOprCode;
                }
                foreach (RoutingOperationResources resource in operationResources.Childs.Cast<RoutingOperationResources>().Where(p => p.U_RtgOprCode == operation.U_RtgOprCode && !string.IsNullOrEmpty(p.U_RscCode)))
                {
                    if (operationResourceProperties.Any(p => p.U_RtgOprCode == operation.U_RtgOprCode && p.U_RtgOprRscCode == resource.U_RtgOprRscCode && string.IsNullOrEmpty(p.U_PrpCode)))
                        continue;
                    operationResourceProperties.Add();
                    operationResourceProperties.U_RtgCode = U_RtgCode;
                    operationResourceProperties.U_RtgOprCode = operation.U_RtgOprCode;
                    operationResourceProperties.U_RtgOprRscCode = resource.U_RtgOprRscCode;
                }
                var lines = operationResources.Where(p => p.U_RtgOprCode == operation.U_RtgOprCode).ToList();
                if (lines.Any(p => string.IsNullOrEmpty(p.U_RscCode)))
                    continue;
                operationResources.Add();
                operationResources.U_RtgCode = U_RtgCode;
                operationResources.U_RtgOprCode = operation.U_RtgOprCode;
                operationResources.U_RtgOprRscCode = lines.Select(p => p.U_RtgOprRscCode).DefaultIfEmpty(0).Max() + 1;
            }
        }

        /// <summary>
        /// The entry lines are added (AddEntryLines); on a form with the resources tab's operation combo box
        /// (rtgOprCbx), its values are the routing's operations (U_RtgOprCode, described by the operation's code).
        /// </summary>
        private void FillOperationComboBox(Form form)
        {
            AddEntryLines();
            ComboBox combo = null;
            for (int i = 0; i < form.Items.Count; i++)
                if (form.Items.Item(i).UniqueID == "rtgOprCbx")
                    combo = (ComboBox)form.Items.Item(i).Specific;
            if (combo == null)
                return;
            while (combo.ValidValues.Count > 0)
                combo.ValidValues.Remove(0, BoSearchKey.psk_Index);
            foreach (RoutingOperations operation in operations.Childs.Cast<RoutingOperations>().Where(p => p.U_RtgOprCode != 0))
                combo.ValidValues.Add(operation.U_RtgOprCode.ToString(), operation.U_OprCode);
        }

        /// <summary>
        /// As LoadToFormVithoutComboboxes, then empties the resource grid's data table (OprRscDT), so
        /// that the grid, refilled from the data source after it (the screen's resource combo change),
        /// writes no rows of before the reload back into the data source.
        /// </summary>
        public void LoadToFormVithoutComboBoxesClearingDT(Form form)
        {
            LoadToFormVithoutComboboxes(form);
            form.DataSources.DataTables.Item("OprRscDT").Rows.Clear();
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Routing
{
    // The routing as the operation relations screen edits it (004's RoutingOperationRelationManager, opened
    // from the routing screen's operations): its filled operations are the tasks whose possible predecessors
    // the screen offers, an operation line (numbered by its LineId) carries the relation settings, and the
    // relation lines (DORBEFEN_RTG5) name the operation (U_BaseLine) and the one it waits for (U_POprLine).
    public partial class Routing : IManufacturingOrderTask
    {
        private List<IOperationTask> operationTasks;
        private IBaseTask parentTask;
        private int docEntry;
        private DateTime start, finish;
        private TaskState taskState;

        List<IOperationTask> IManufacturingOrderTask.Operations
        {
            get { return operationTasks ?? Operations.Cast<ChildBeans>().Where(p => p.IsRowFilled()).Cast<IOperationTask>().ToList(); }
            set { operationTasks = value; }
        }

        List<IManufacturingOrderTask> IManufacturingOrderTask.Predacessor { get; set; }
        List<IManufacturingOrderTask> IManufacturingOrderTask.Sucessors { get; set; }
        bool IManufacturingOrderTask.Freeze { get; set; }
        int IManufacturingOrderTask.Priority { get; set; }
        IBaseTask IBaseTask.Parent { get { return parentTask; } set { parentTask = value; } }
        int IBaseTask.DocEntry { get { return docEntry; } set { docEntry = value; } }
        int IBaseTask.DocNumber { get; set; }
        DateTime IBaseTask.Start { get { return start; } set { start = value; } }
        DateTime IBaseTask.Finish { get { return finish; } set { finish = value; } }
        TaskState IBaseTask.TaskState { get { return taskState; } set { taskState = value; } }

        bool IBaseTask.Clean(bool recurrentlyAll)
        {
            operationTasks = null;
            return true;
        }
    }

    public partial class RoutingOperations : IBaseOperationRelation, IOperationTask
    {
        private List<IOperationTask> predacessors;
        private IBaseTask parentTask;
        private List<IResourceTask> childs = new List<IResourceTask>();
        private RelationType? relationType;
        private DateTime start, finish;
        private TaskState taskState;

        int IBaseOperationRelation.U_LineNum { get { return ((IRoutingOperations)this).U_LineNum; } set { ((IRoutingOperations)this).U_LineNum = value; } }

        YesNoType IBaseOperationRelation.U_HasRelations
        {
            get { return (YesNoType)(FieldValueConverter.ToFieldType(U_HasRelations, typeof(YesNoType)) ?? YesNoType.No); }
            set { U_HasRelations = (string)FieldValueConverter.ToDatabase(value); }
        }

        OperationRelationType IBaseOperationRelation.U_RelationType
        {
            get { return (OperationRelationType)(FieldValueConverter.ToFieldType(U_RelationType, typeof(OperationRelationType)) ?? OperationRelationType.None); }
            set { U_RelationType = (string)FieldValueConverter.ToDatabase(value); }
        }

        /// <summary>The operations of the routing this one waits for: those its relation lines name, as the scheduling board ties them.</summary>
        List<IOperationTask> IOperationTask.Predacessors
        {
            get
            {
                var routing = (IRouting)MasterBean;
                int line = ((IRoutingOperations)this).U_LineNum;
                return predacessors ?? RoutingOperationPredacessors.Find(this, routing.Operations.Cast<RoutingOperations>().Where(p => p.IsRowFilled()),
                    p => ((IRoutingOperations)p).U_LineNum, p => p.U_OprSequence, U_HasRelations == "Y", U_OprOverlayId,
                    routing.Relations.Cast<IRoutingOperationRelationsHelper>().Where(p => p.U_BaseLine == line).Select(p => p.U_POprLine));
            }
            set { predacessors = value; }
        }

        RelationType IOperationTask.RelationType
        {
            get { return relationType ?? RoutingOperationPredacessors.RelationOf(((IBaseOperationRelation)this).U_RelationType, U_OprOverlayId); }
            set { relationType = value; }
        }

        List<IResourceTask> IOperationTask.Childs { get { return childs; } set { childs = value; } }
        string IOperationTask.TextInfo { get { return string.Format("{0} ({1})", U_OprCode, U_OprSequence); } }
        bool IOperationTask.CanMove() { return true; }
        IBaseTask IBaseTask.Parent { get { return parentTask ?? MasterBean as IBaseTask; } set { parentTask = value; } }
        int IBaseTask.DocEntry { get; set; }
        int IBaseTask.DocNumber { get; set; }
        DateTime IBaseTask.Start { get { return start; } set { start = value; } }
        DateTime IBaseTask.Finish { get { return finish; } set { finish = value; } }
        TaskState IBaseTask.TaskState { get { return taskState; } set { taskState = value; } }

        bool IBaseTask.Clean(bool recurrentlyAll)
        {
            predacessors = null;
            return true;
        }
    }

    public partial class RoutingRelations : IRoutingOperationRelationsHelper
    {
        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "OprCode" }; }
        }

        public string OprCode { get { return Get<string>(); } }

        int IRoutingOperationRelationsHelper.U_LineNum { get { return ((IUDOChildBean)this).U_LineNum; } set { ((IUDOChildBean)this).U_LineNum = value; } }

        int IRoutingOperationRelationsHelper.U_POprLine
        {
            get { int line; return int.TryParse(U_POprLine, out line) ? line : 0; }
            set { U_POprLine = value == 0 ? null : value.ToString(); }
        }

        /// <summary>
        /// Readies the operation's lines for its relation grid: each line named by a number of its own (as
        /// the grid's pick finds it back), its predecessor's operation code shown, and one empty line of
        /// the operation to pick the next predecessor into.
        /// </summary>
        public void FillLinesForOperation(int operationLineNum)
        {
            var lines = Childs.Cast<IRoutingOperationRelationsHelper>().ToList();
            if (!lines.Any(p => p.U_BaseLine == operationLineNum && p.U_POprLine == 0))
            {
                if (Count == 0 || Childs[Count - 1].IsRowFilled()) Add(); else SetCurrentLine(Count - 1);
                U_BaseLine = operationLineNum;
            }
            NumberLines();
            var operations = ((IRouting)MasterBean).Operations;
            foreach (RoutingRelations line in Childs)
            {
                int predecessor = ((IRoutingOperationRelationsHelper)line).U_POprLine;
                line.FieldDictionary["OprCode"].Value = operations.Where(p => p.U_LineNum == predecessor).Select(p => p.U_OprCode).FirstOrDefault();
            }
        }

        IEnumerator<IRoutingOperationRelationsHelper> IEnumerable<IRoutingOperationRelationsHelper>.GetEnumerator()
        {
            return Childs.Cast<IRoutingOperationRelationsHelper>().ToList().GetEnumerator();
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Routing
{
    // Called by the distribution rule selection screen's handler once it has written the chosen
    // rules into the routing's resource lines.
    public partial class Routing
    {
        /// <summary>Writes the resource lines (where the distribution rules are) to the routing form.</summary>
        public void LoadToFormDistibutionRules(Form form)
        {
            LoadToForm(form, "OperationResources");
        }
    }
}
