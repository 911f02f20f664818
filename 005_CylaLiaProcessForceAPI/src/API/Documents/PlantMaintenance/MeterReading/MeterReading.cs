/*
 * Implements the meter reading bean over the header DORBEFEN_OMRD and the lines DORBEFEN_MRD1,
 * together with its calculation. LoadMeterReadingData takes the previous reading of the same item
 * and meter type and derives the current reading, the usage and the turn-over count.
 * CalculateMeterReadingData runs that step, then rebuilds one line for each descendant item that
 * inherits the meter, level by level. SaveMeterData writes the results into the effective meter
 * lines of the item and of those descendants, calculating first while the status is Started. The
 * status then moves from Calculated to Propagated, and Closed or Canceled makes UISetFormControls
 * disable the screen's editable items.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading
{
    [UDOObject(ObjectTypes.MeterReading, ObjectTypes.MeterReadings, ObjectTypes.MeterRead, ObjectTypes.MaintenanceMeterReading, ObjectTypes.OT_METER_READING, ObjectTypes.PhysicalMeterReading, ObjectTypes.UDO_D_MeterRead, ObjectTypes.DORBEFEN_OMTR, ObjectTypes.DORBEFEN_OMRI)]
    public partial class MeterReading : UDOBean, IMeterReading
    {
        /// <summary>
        /// This is the same object that Inheritences returns. After lines.Add(), its setters write
        /// the newly added current line, which is why the calculation writes through this field.
        /// </summary>
        private readonly MeterReadingInheritences inheritences;

        public MeterReading(string token) : base(token)
        {
            // Registered under the property's name with this reading as master, so the lines
            // belong to this header.
            inheritences = RegisterChild(new MeterReadingInheritences(this), "Inheritences");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_MeterRead"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMRD"; }
        }

        /// <summary>
        /// The header is keyed by DocEntry. The calculation also uses DocEntry to order readings
        /// and to stamp the item's meter line.
        /// </summary>
        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType U_EntryType { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType>(); } set { Set(value); } }
        public string U_MaintenanceOrder { get { return Get<string>(); } set { Set(value); } }
        public string U_LastReadingDocument { get { return Get<string>(); } set { Set(value); } }
        public int U_MaintenanceOrderCheckpointLineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_FollowUpMaintenanceOrder { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_Time { get { return Get<int>(); } set { Set(value); } }
        public string U_PhysicalMICode { get { return Get<string>(); } set { Set(value); } }
        public string U_Meter { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterUnit { get { return Get<string>(); } set { Set(value); } }
        public MeterReadingStatus U_Status { get { return Get<MeterReadingStatus>(); } set { Set(value); } }
        public string U_CheckCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CheckScope { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_CheckpointType { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType>(); } set { Set(value); } }
        public string U_FindCode { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_RequiredEntry { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Done { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_FollowUp { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource>(); } set { Set(value); } }
        public string U_TemplateMainOrder { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus>(); } set { Set(value); } }
        /// <summary>
        /// The interface's object-typed member. The getter returns the typed enumerator boxed. The
        /// setter stores the given object under U_MainOrderStatus by explicit field name, so it
        /// writes the same field that the typed property reads.
        /// </summary>
        object IMeterReading.U_MainOrderStatus { get { return U_MainOrderStatus; } set { Set(value, "U_MainOrderStatus"); } }
        public string U_MainOrderPriority { get { return Get<string>(); } set { Set(value); } }
        public string U_Memo { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.CreatedFromType U_CreatedFromType { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.CreatedFromType>(); } set { Set(value); } }
        public double U_MaxValue { get { return Get<double>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_IsCorrection { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public IMeterReadingInheritences Inheritences
        {
            get { return inheritences; }
        }
    }

    public partial class MeterReadingInheritences : ChildBeans<IMeterReadingInheritences>, IMeterReadingInheritences
    {
        public MeterReadingInheritences(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MRD1"; }
        }

        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterUnit { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Inherited { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }
}

// The meter reading screen's control states, which its data handler (MeterReadingDataEventHandler.25)
// sets on a loaded reading and no file of the first commit holds; written from its callers, as the
// manufacturing order's UISetFormByStatus (FormTools.DisableEditableItems): a closed or canceled reading (U_Status CL, CN) is locked,
// other statuses leave the screen's items as its handlers set them.
namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading
{
    public partial class MeterReading
    {
        /// <summary>
        /// For every status except Closed and Canceled it returns without touching the form, so it
        /// never re-enables items. For those two statuses it disables the editable items.
        /// </summary>
        public static void UISetFormControls(Form form, IMeterReading meterReading)
        {
            var status = meterReading.U_Status;
            if (status != MeterReadingStatus.Closed && status != MeterReadingStatus.Canceled)
                return;
            UI.Tools.FormTools.DisableEditableItems(form);
        }
    }
}

// The meter reading's calculation, which the meter reading screen's handler (MeterReadingEventHandler.9)
// and the maintainable item's meter entries call and no file of the first commit holds; written from
// its callers and 001's tables: the reading's values (@DORBEFEN_OMRD: reading, last reading, calculated
// and derived reading, total usage, usage since install, counter turns over, maximum value), the
// maintainable items that inherit the meter (@DORBEFEN_MRD1 lines) and the items' effective meter lines
// (@DORBEFEN_MIT1), in the order the readings history shows them (date, time, document).
namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading
{
    /// <summary>The meter a reading is taken on (U_Meter: E the effective meter, P a physical one).</summary>
    public static class Meter
    {
        /// <summary>
        /// The aliases carry the same value, so comparing U_Meter against either name of a pair, or
        /// against Of, gives the same result.
        /// </summary>
        public const string Reference = "E";
        public const string LinkedMeter = Reference;
        public const string Physical = "P";
        public const string PhysicalMeter = Physical;
        // The reading of a physical meter picked on the screen.
        public const string Of = Physical;
    }

    public partial class MeterReading
    {
        // What the reading used since the previous one, as LoadMeterReadingData found it.
        private double calculatedUsage;

        /// <summary>
        /// These are header values that the calculation writes. SaveEffectiveMeter copies
        /// U_LastReading, U_Reading and U_CalculatedCurrentReading from here onto every item it
        /// updates.
        /// </summary>
        public double U_Reading { get { return Get<double>(); } set { Set(value); } }
        public double U_LastReading { get { return Get<double>(); } set { Set(value); } }
        public double U_CalculatedCurrentReading { get { return Get<double>(); } set { Set(value); } }
        public double U_DerivedReading { get { return Get<double>(); } set { Set(value); } }
        public double U_TotalUsage { get { return Get<double>(); } set { Set(value); } }
        public double U_UsageSinceInstall { get { return Get<double>(); } set { Set(value); } }
        public double U_PhysicalMeterCurrentUsage { get { return Get<double>(); } set { Set(value); } }
        public double U_PhysicalMeterTotalUsage { get { return Get<double>(); } set { Set(value); } }
        /// <summary>
        /// Counts how often the counter passed its maximum. Each calculation carries over the
        /// previous reading's count and adds at most one.
        /// </summary>
        public int U_NumberTurnsOver { get { return Get<int>(); } set { Set(value); } }

        /// <summary>
        /// The reading's values from the meter's previous reading (the latest one of the item and meter
        /// type, canceled ones aside): an absolute reading (R) uses what it passed since the last one, a
        /// counter that went past its maximum value turning over once; a difference (D) adds to the last
        /// reading.
        /// </summary>
        public void LoadMeterReadingData()
        {
            // The maximum is read from the physical item when U_PhysicalMICode is set, otherwise
            // from U_MICode. An item without a row gives 0, which turns the turn-over check off.
            U_MaxValue = ReadNumber("SELECT T0.\"U_MaxValue\" FROM \"@DORBEFEN_OMIT\" T0 WHERE T0.\"Code\" = @mi",
                new Dictionary<string, object> { { "mi", string.IsNullOrEmpty(U_PhysicalMICode) ? U_MICode ?? "" : U_PhysicalMICode } });
            var qm = new QueryManager();
            // TOP 1 with date, time and DocEntry descending picks the latest non-canceled reading
            // of the same item and meter type. A reading with DocEntry 0 compares against all
            // readings. A saved reading compares only against lower DocEntry values, so it never
            // finds itself.
            qm.CommandText = "SELECT TOP 1 T0.\"DocEntry\", T0.\"U_CalculatedCurrentReading\", T0.\"U_DerivedReading\", T0.\"U_TotalUsage\", T0.\"U_UsageSinceInstall\", "
                + "T0.\"U_PhysicalMeterTotalUsage\", T0.\"U_NumberTurnsOver\" FROM \"@DORBEFEN_OMRD\" T0 WHERE T0.\"U_MICode\" = @mi AND T0.\"U_MeterType\" = @type "
                + "AND T0.\"U_Status\" <> @canceled AND (@entry = 0 OR T0.\"DocEntry\" < @entry) ORDER BY T0.\"U_Date\" DESC, T0.\"U_Time\" DESC, T0.\"DocEntry\" DESC";
            qm.AddParameter("mi", U_MICode ?? "");
            qm.AddParameter("type", U_MeterType ?? "");
            qm.AddParameter("canceled", "CN");
            qm.AddParameter("entry", DocEntry);
            // Indexes 1 to 5 line up with the query's columns: calculated reading, derived
            // reading, total usage, usage since install and physical total. Column 0 is the
            // previous document and column 6 is its turn count. With no previous reading, all of
            // these stay 0 or empty.
            var last = new double[6];
            int turns = 0;
            string lastDocument = "";
            using (CTRecordset rs = qm.Execute(""))
            {
                if (rs.RecordCount > 0)
                {
                    lastDocument = Convert.ToString(rs.Fields.Item(0).Value);
                    for (int i = 1; i < 6; i++)
                        last[i] = ToNumber(rs.Fields.Item(i).Value);
                    turns = (int)ToNumber(rs.Fields.Item(6).Value);
                }
            }
            // A Reading entry is the meter's value itself. Any other entry type is a difference
            // added to the last calculated reading. Usage is the step from that last reading.
            double current = U_EntryType == EntryType.Reading ? U_Reading : last[1] + U_Reading;
            double usage = current - last[1];
            // Turn-over applies only when a maximum is set. Example with maximum 1000 and last
            // reading 950: a Reading of 30 gives usage -920, which is corrected to 80 while
            // current stays 30. A difference of 80 gives current 1030, which is reduced to 30
            // while usage stays 80. Both cases add one turn.
            if (U_MaxValue > 0 && (usage < 0 || current >= U_MaxValue))
            {
                current = U_EntryType == EntryType.Reading ? current : current - U_MaxValue;
                usage = U_EntryType == EntryType.Reading ? usage + U_MaxValue : usage;
                turns++;
            }
            U_LastReadingDocument = lastDocument;
            U_LastReading = last[1];
            U_CalculatedCurrentReading = current;
            // Derived reading, total usage and usage since install each continue the previous
            // reading's value by this usage; for example, a previous total of 5000 plus usage 80
            // gives 5080.
            U_DerivedReading = last[2] + usage;
            U_TotalUsage = last[3] + usage;
            U_UsageSinceInstall = last[4] + usage;
            // Physical meter usage is kept only when a physical item is set; otherwise both fields
            // are 0.
            U_PhysicalMeterCurrentUsage = string.IsNullOrEmpty(U_PhysicalMICode) ? 0 : usage;
            U_PhysicalMeterTotalUsage = string.IsNullOrEmpty(U_PhysicalMICode) ? 0 : last[5] + usage;
            U_NumberTurnsOver = turns;
            // Kept for CalculateMeterReadingData, which adds this same usage to every inheriting
            // item.
            calculatedUsage = usage;
        }

        /// <summary>
        /// The reading's values, and one line for each maintainable item below the reading's item that
        /// inherits the meter type (its effective meter line marked inherited), level by level, with its
        /// totals after this reading's usage; the reading is then calculated.
        /// </summary>
        public void CalculateMeterReadingData()
        {
            // Runs the header calculation first, because the lines need calculatedUsage from it.
            LoadMeterReadingData();
            double usage = calculatedUsage;
            // The cast reaches Count and DelRowAtPos. Removing position 0 until none remain clears
            // the lines of an earlier calculation, so a rerun does not duplicate them.
            var lines = (ChildBeans<IMeterReadingInheritences>)Inheritences;
            while (lines.Count > 0)
                lines.DelRowAtPos(0);
            // A breadth-first walk from the reading's item. Each pass queries the children of the
            // current level, and those children become the next level's parents. The walk ends
            // when a level finds no new item.
            var parents = new List<string> { U_MICode ?? "" };
            // Holds every item already visited, the start item included. An item reached twice, or
            // through a parent loop back to the start, gets no second line and is not walked
            // again.
            var seen = new HashSet<string>(parents);
            for (int level = 1; parents.Count > 0; level++)
            {
                var children = new List<string>();
                foreach (string parent in parents)
                {
                    var qm = new QueryManager();
                    // A child counts only when its effective meter line for this meter type is
                    // marked inherited (Y). An item whose line is not inherited is not added, so
                    // the walk does not continue below it. Rows are ordered by code, which keeps
                    // line order stable within each parent.
                    qm.CommandText = "SELECT T0.\"Code\", T1.\"U_MeterUnit\", T1.\"U_DerivedReading\", T1.\"U_TotalUsage\", T1.\"U_UsageSinceInstall\" FROM \"@DORBEFEN_OMIT\" T0 "
                        + "INNER JOIN \"@DORBEFEN_MIT1\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T0.\"U_ParentMICode\" = @parent AND T1.\"U_EMType\" = @type AND T1.\"U_Inherited\" = @yes ORDER BY T0.\"Code\"";
                    qm.AddParameter("parent", parent);
                    qm.AddParameter("type", U_MeterType ?? "");
                    qm.AddParameter("yes", "Y");
                    using (CTRecordset rs = qm.Execute(""))
                    {
                        for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
                        {
                            string code = Convert.ToString(rs.Fields.Item(0).Value);
                            if (!seen.Add(code))
                                continue;
                            children.Add(code);
                            // Add makes the new line current, so the setters that follow fill it.
                            lines.Add();
                            // The level is stored as text. The reading item's direct children are
                            // level 1, their children level 2, and so on.
                            inheritences.U_Level = level.ToString();
                            inheritences.U_MICode = code;
                            inheritences.U_MeterType = U_MeterType;
                            inheritences.U_MeterUnit = Convert.ToString(rs.Fields.Item(1).Value);
                            inheritences.U_Inherited = YesNoType.Yes;
                            inheritences.U_Reading = U_Reading;
                            // Each line's values are the item's stored effective meter values plus
                            // this reading's usage, with the same usage on every level; for
                            // example, derived 500 with usage 80 gives 580.
                            inheritences.U_DerivedReading = ToNumber(rs.Fields.Item(2).Value) + usage;
                            inheritences.U_CalculatedTotalUsage = ToNumber(rs.Fields.Item(3).Value) + usage;
                            inheritences.U_CalculatedUsageSinceInstall = ToNumber(rs.Fields.Item(4).Value) + usage;
                            // The editable totals start out equal to the calculated ones.
                            inheritences.U_TotalUsage = inheritences.U_CalculatedTotalUsage;
                            inheritences.U_UsageSinceInstall = inheritences.U_CalculatedUsageSinceInstall;
                        }
                    }
                }
                parents = children;
            }
            // Set only after all lines are built. SaveMeterData relies on this status to skip
            // recalculation.
            U_Status = MeterReadingStatus.Calculated;
        }

        /// <summary>
        /// Propagates the reading (calculated first when it is not yet) into the effective meter lines of
        /// its item and of the items that inherit the meter; the reading is then propagated.
        /// </summary>
        public void SaveMeterData()
        {
            // Only a Started reading is calculated here. Any other status propagates the values
            // already on the header and lines as they stand.
            if (U_Status == MeterReadingStatus.Started)
                CalculateMeterReadingData();
            // The reading's own item is updated first with the header's totals, then each
            // inheriting item with its line's totals.
            SaveEffectiveMeter(U_MICode, U_DerivedReading, U_TotalUsage, U_UsageSinceInstall);
            var lines = (ChildBeans<IMeterReadingInheritences>)Inheritences;
            for (int i = 0; i < lines.Count; i++)
            {
                lines.SetCurrentLine(i);
                // Rows that IsRowFilled rejects are skipped and write nothing to the item table.
                if (lines.IsRowFilled())
                    SaveEffectiveMeter(inheritences.U_MICode, inheritences.U_DerivedReading, inheritences.U_TotalUsage, inheritences.U_UsageSinceInstall);
            }
            U_Status = MeterReadingStatus.Propagated;
        }

        /// <summary>Closes the reading's checkpoint: the reading is done and closed.</summary>
        public void CloseCheckPoint()
        {
            // Sets both fields together. With Closed, UISetFormControls disables the screen's
            // editable items.
            U_Done = YesNoType.Yes;
            U_Status = MeterReadingStatus.Closed;
        }

        private void SaveEffectiveMeter(string miCode, double derivedReading, double totalUsage, double usageSinceInstall)
        {
            var qm = new QueryManager();
            // Targets the item's effective meter line for this reading's meter type. Last reading,
            // reading and calculated reading come from the header for every item, while the three
            // totals come from the arguments. The code does not check how many rows changed.
            qm.CommandText = "UPDATE \"@DORBEFEN_MIT1\" SET \"U_LastReading\" = @last, \"U_Reading\" = @reading, \"U_CalculatedReading\" = @current, \"U_DerivedReading\" = @derived, "
                + "\"U_TotalUsage\" = @total, \"U_UsageSinceInstall\" = @since, \"U_ReadingDocNo\" = @doc, \"U_LastReadingDate\" = @date WHERE \"Code\" = @mi AND \"U_EMType\" = @type";
            qm.AddParameter("last", U_LastReading);
            qm.AddParameter("reading", U_Reading);
            qm.AddParameter("current", U_CalculatedCurrentReading);
            qm.AddParameter("derived", derivedReading);
            qm.AddParameter("total", totalUsage);
            qm.AddParameter("since", usageSinceInstall);
            // The reading's DocEntry, converted to text, is stored as the item's reading document.
            qm.AddParameter("doc", DocEntry.ToString());
            // An unset date (the DateTime default) is written as NULL rather than as year 1.
            qm.AddParameter("date", U_Date == default(DateTime) ? (object)DBNull.Value : U_Date);
            qm.AddParameter("mi", miCode ?? "");
            qm.AddParameter("type", U_MeterType ?? "");
            // The returned recordset is disposed right away, since the update gives no rows to
            // read.
            qm.Execute("").Dispose();
        }

        /// <summary>
        /// Returns the first column of the first row, or 0 when the query finds no row.
        /// </summary>
        private static double ReadNumber(string sql, Dictionary<string, object> parameters)
        {
            var qm = new QueryManager();
            qm.CommandText = sql;
            foreach (var parameter in parameters)
                qm.AddParameter(parameter.Key, parameter.Value);
            using (CTRecordset rs = qm.Execute(""))
            {
                return rs.RecordCount > 0 ? ToNumber(rs.Fields.Item(0).Value) : 0;
            }
        }

        private static double ToNumber(object value)
        {
            return value == null || value is DBNull || (value is string && ((string)value).Length == 0) ? 0 : Convert.ToDouble(value);
        }
    }

    public partial class MeterReadingInheritences
    {
        /// <summary>
        /// Level is text, filled from the loop counter in CalculateMeterReadingData.
        /// </summary>
        public string U_Level { get { return Get<string>(); } set { Set(value); } }
        public double U_Reading { get { return Get<double>(); } set { Set(value); } }
        public double U_DerivedReading { get { return Get<double>(); } set { Set(value); } }
        public double U_CalculatedTotalUsage { get { return Get<double>(); } set { Set(value); } }
        public double U_CalculatedUsageSinceInstall { get { return Get<double>(); } set { Set(value); } }
        /// <summary>
        /// These are the editable totals that SaveMeterData propagates. The calculated pair above
        /// keeps the values the calculation produced.
        /// </summary>
        public double U_TotalUsage { get { return Get<double>(); } set { Set(value); } }
        public double U_UsageSinceInstall { get { return Get<double>(); } set { Set(value); } }
    }
}
