/*
 * Holds one operation of a manufacturing order, keyed by the order's document entry and the
 * operation code, along with an optional item code, order status, assignment status and assignment
 * date. The four constructors fill different subsets of these values, and anything not passed in
 * starts as an empty string or DateTime.MinValue. Every value stays settable through its property.
 * Identity rests on the key alone: Equals and GetHashCode read only the document entry and the
 * operation code, so two instances that differ in status or date count as the same operation.
 */
#region using
using PostSharp.Patterns.Diagnostics;
using System;
#endregion
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    #region ManufacturingOrderOperation
    internal class ManufacturingOrderOperation : IEquatable<ManufacturingOrderOperation>
    {
        public ManufacturingOrderOperation(int manufacturingOrderDocEntry, string operationCode)
        {
            this.manufacturingOrderDocEntry = manufacturingOrderDocEntry;
            this.manufacturingOrderItemCode = string.Empty;
            this.operationCode = operationCode;
            this.manufacturingOrderStatus = string.Empty;
            this.operationAssignmentStatus = string.Empty;
            this.operationAssignmentDate = DateTime.MinValue;
        }

        /// <summary>
        /// Same as the key-only constructor except that the assignment date is supplied; item code
        /// and both statuses stay empty.
        /// </summary>
        public ManufacturingOrderOperation(int manufacturingOrderDocEntry, string operationCode, DateTime operationAssignmentDate)
        {
            this.manufacturingOrderDocEntry = manufacturingOrderDocEntry;
            this.manufacturingOrderItemCode = string.Empty;
            this.operationCode = operationCode;
            this.manufacturingOrderStatus = string.Empty;
            this.operationAssignmentStatus = string.Empty;
            this.operationAssignmentDate = operationAssignmentDate;
        }

        public ManufacturingOrderOperation(int manufacturingOrderDocEntry, string operationCode, string manufacturingOrderStatus,
            string operationAssignmentStatus, DateTime operationAssignmentDate)
        {
            this.manufacturingOrderDocEntry = manufacturingOrderDocEntry;
            this.manufacturingOrderItemCode = string.Empty;
            this.operationCode = operationCode;
            this.manufacturingOrderStatus = manufacturingOrderStatus;
            this.operationAssignmentStatus = operationAssignmentStatus;
            this.operationAssignmentDate = operationAssignmentDate;
        }

        /// <summary>
        /// The only constructor that sets the item code; the assignment date stays
        /// DateTime.MinValue.
        /// </summary>
        public ManufacturingOrderOperation(int manufacturingOrderDocEntry, string manufacturingOrderItemCode, string operationCode,
            string manufacturingOrderStatus, string operationAssignmentStatus)
        {
            this.manufacturingOrderDocEntry = manufacturingOrderDocEntry;
            this.manufacturingOrderItemCode = manufacturingOrderItemCode;
            this.operationCode = operationCode;
            this.manufacturingOrderStatus = manufacturingOrderStatus;
            this.operationAssignmentStatus = operationAssignmentStatus;
            this.operationAssignmentDate = DateTime.MinValue;
        }

        #region Fields

        int manufacturingOrderDocEntry;
        string manufacturingOrderItemCode;
        string manufacturingOrderStatus;
        string operationCode;
        string operationAssignmentStatus;
        DateTime operationAssignmentDate;
        #endregion

        #region Properties

        /// <summary>
        /// ManufacturingOrderDocEntry and OperationCode feed GetHashCode, so changing either while
        /// the instance sits in a hashed set or dictionary leaves it under its old hash.
        /// </summary>
        public int ManufacturingOrderDocEntry { get => manufacturingOrderDocEntry; set => manufacturingOrderDocEntry = value; }
        public string ManufacturingOrderItemCode { get => manufacturingOrderItemCode; set => manufacturingOrderItemCode = value; }
        public string ManufacturingOrderStatus { get => manufacturingOrderStatus; set => manufacturingOrderStatus = value; }
        public string OperationCode { get => operationCode; set => operationCode = value; }
        public string OperationAssignmentStatus { get => operationAssignmentStatus; set => operationAssignmentStatus = value; }
        public DateTime OperationAssignmentDate { get => operationAssignmentDate; set => operationAssignmentDate = value; }

        #endregion

        /// <summary>
        /// The PostSharp Log aspect records calls to this method. String == compares ordinally, so
        /// "op1" and "OP1" are different operations.
        /// </summary>
        [Log(AttributePriority = 1)]
        public bool Equals(ManufacturingOrderOperation other)
        {
            if (manufacturingOrderDocEntry == other.manufacturingOrderDocEntry &&
                operationCode == other.operationCode)
                return true;
            return false;
        }

        public override int GetHashCode()
        {
            // Mixes only the two key fields, so equal instances get equal hashes. Example: entry 5
            // and a null code give 5 * 397 = 1985 XOR 0 = 1985.
            return (manufacturingOrderDocEntry * 397) ^ (operationCode?.GetHashCode() ?? 0);
        }
    }
    #endregion
}
