/*
 * Implements the operation as a UDO bean with three registered child collections and ties its
 * resource lines to the resource property tab of its screen. Before the explicit
 * UIUDOBean.LoadToForm and in LoadToFormAfterLoad, FillResourceComboBox gives each numbered
 * resource an empty property line and rebuilds the resCbx values from the resources. Validate
 * later removes property lines still without a property, and OperationResources numbers
 * U_OprRscCode. Property lines attach to a resource only through an equal U_OprRscCode, so a
 * resource still at 0 gets neither a property line nor a combo entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.Operation
{
    /// <summary>
    /// The attribute lists five object types for this one class.
    /// </summary>
    [UDOObject(ObjectTypes.Operation, ObjectTypes.otOperation, ObjectTypes.oOperation, ObjectTypes.DORBEFEN_OOPR, ObjectTypes.DORBEFEN_Operation)]
    public class Operation : UDOBean, IOperation, IUIOperation
    {
        /// <summary>
        /// Kept as the concrete child classes because Validate and FillResourceComboBox use their
        /// Childs, Count and DelRowAtPos directly.
        /// </summary>
        private readonly OperationProperties operationProperties;
        private readonly OperationResources operationResources;
        private readonly OperationResourceProperties operationResourceProperties;

        public Operation(string token) : base(token)
        {
            // Each child is registered under its property's name, and the returned instance is the
            // one the interface properties hand out.
            operationProperties = RegisterChild(new OperationProperties(this), "OperationProperties");
            operationResources = RegisterChild(new OperationResources(this), "OperationResources");
            operationResourceProperties = RegisterChild(new OperationResourceProperties(this), "OperationResourceProperties");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Operation"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OOPR"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprName { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_IgnoreYield { get { return Get<string>(); } set { Set(value); } }
        public string U_TestProtocolNo { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Returns the registered instance, so lines changed through it are the bean's own lines.
        /// </summary>
        public IOperationProperties OperationProperties
        {
            get { return operationProperties; }
        }

        public IOperationResources OperationResources
        {
            get { return operationResources; }
        }

        public IOperationResourceProperties OperationResourceProperties
        {
            get { return operationResourceProperties; }
        }

        /// <summary>Writes the operation to the form, leaving the form's combo boxes (their valid values) as they are.</summary>
        public void LoadToFormWithoutComboBoxes(SAPbouiCOM.Form form)
        {
            // Calls the bean's own LoadToForm directly, so FillResourceComboBox, which the
            // explicit UIUDOBean.LoadToForm runs first, is skipped.
            LoadToForm(form);
        }

        /// <summary>The operation is shown with its resource combo box refreshed (LoadToFormWithoutComboBoxes leaves it).</summary>
        void UIUDOBean.LoadToForm(Form form)
        {
            // Runs before the load, so the property lines it adds are already in the bean when
            // LoadToForm writes it.
            FillResourceComboBox(form);
            LoadToForm(form);
        }

        public override void LoadToFormAfterLoad(Form form)
        {
            // The combo and the empty property lines are set up before the base after-load
            // handling runs.
            FillResourceComboBox(form);
            base.LoadToFormAfterLoad(form);
        }

        /// <summary>A resource property line without a property (the line to pick one in) is not saved.</summary>
        protected override bool Validate()
        {
            for (int i = operationResourceProperties.Count - 1; i >= 0; i--)
                if (string.IsNullOrEmpty(((IOperationResourceProperties)operationResourceProperties.Childs[i]).U_PrpCode))
                    operationResourceProperties.DelRowAtPos(i);
            // Never fails: empty lines are removed rather than reported.
            return true;
        }

        /// <summary>
        /// On a form with the resource properties tab's resource combo box (resCbx): its values are the operation's
        /// resources (U_OprRscCode, described by the resource's code), and each resource gets an empty property line with
        /// its keys (its resource number, the line number that follows its lines), unless it has one, so the tab's
        /// property grid of the resource chosen shows a line to pick a property in, as the grid's pick takes the keys of
        /// a line shown.
        /// </summary>
        private void FillResourceComboBox(Form form)
        {
            // Resources whose U_OprRscCode is still 0 are skipped, since a property line keyed 0
            // could not tell them apart.
            foreach (OperationResources resource in operationResources.Childs.Cast<OperationResources>().Where(p => p.U_OprRscCode != 0))
            {
                // The resource's existing property lines, matched by equal U_OprRscCode.
                var lines = operationResourceProperties.Where(p => p.U_OprRscCode == resource.U_OprRscCode).ToList();
                // One empty line is enough, so repeated loads do not add another line each time.
                if (lines.Any(p => string.IsNullOrEmpty(p.U_PrpCode)))
                    continue;
                operationResourceProperties.Add();
                operationResourceProperties.U_OprRscCode = resource.U_OprRscCode;
                ((IUDOChildBean)operationResourceProperties).U_LineNum = lines.Count + 1;
            }
            // Finds the combo by UniqueID among all form items; a later match would replace an
            // earlier one.
            ComboBox combo = null;
            for (int i = 0; i < form.Items.Count; i++)
                if (form.Items.Item(i).UniqueID == "resCbx")
                    combo = (ComboBox)form.Items.Item(i).Specific;
            // Without resCbx the method ends here, but the property lines added above stay in the
            // bean.
            if (combo == null)
                return;
            // Removes index 0 until the list is empty, clearing the values of an earlier load.
            while (combo.ValidValues.Count > 0)
                combo.ValidValues.Remove(0, BoSearchKey.psk_Index);
            // Uses the same filter as the loop above, so every listed resource has at least one
            // property line to show.
            foreach (OperationResources resource in operationResources.Childs.Cast<OperationResources>().Where(p => p.U_OprRscCode != 0))
                combo.ValidValues.Add(resource.U_OprRscCode.ToString(), resource.U_RscCode);
        }
    }

    /// <summary>
    /// Property lines of the operation; each accessor reads or writes the collection's current
    /// line.
    /// </summary>
    public class OperationProperties : ChildBeans<IOperationProperties>, IOperationProperties
    {
        public OperationProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPR1"; }
        }

        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public API.Enumerators.ConditionType U_PrpConType { get { return Get<API.Enumerators.ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Resource lines; they carry the U_OprRscCode that resource property lines refer to.
    /// </summary>
    public class OperationResources : ChildBeans<IOperationResources>, IOperationResources
    {
        public OperationResources(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPR2"; }
        }

        /// <summary>A resource line saved takes the next resource number of its operation (U_OprRscCode, unique with the operation's code).</summary>
        protected internal override void NumberLines()
        {
            // Base line numbering runs first, then U_OprRscCode is given as a second numbering on
            // the same lines.
            base.NumberLines();
            NumberLines("U_OprRscCode");
        }

        public int U_OprRscCode { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Besides storing the code, the setter passes it to TakeResource, so assigning a resource
        /// also runs that step.
        /// </summary>
        public string U_RscCode { get { return Get<string>(); } set { Set(value); TakeResource(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IsDefault { get { return Get<string>(); } set { Set(value); } }
        public double U_QueueTime { get { return Get<double>(); } set { Set(value); } }
        public double U_SetupTime { get { return Get<double>(); } set { Set(value); } }
        public double U_RunTime { get { return Get<double>(); } set { Set(value); } }
        public double U_StockTime { get { return Get<double>(); } set { Set(value); } }
        public string U_QueueRate { get { return Get<string>(); } set { Set(value); } }
        public string U_SetupRate { get { return Get<string>(); } set { Set(value); } }
        public string U_RunRate { get { return Get<string>(); } set { Set(value); } }
        public string U_StockRate { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public API.Enumerators.YesNoType U_HasCycles { get { return Get<API.Enumerators.YesNoType>(); } set { Set(value); } }
        public double U_CycleCap { get { return Get<double>(); } set { Set(value); } }
        public string U_RscType { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_MachineCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Resource property lines; U_OprRscCode picks the resource line each one belongs to.
    /// </summary>
    public class OperationResourceProperties : ChildBeans<IOperationResourceProperties>, IOperationResourceProperties
    {
        public OperationResourceProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPR3"; }
        }

        public int U_OprRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpConType { get { return Get<string>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
