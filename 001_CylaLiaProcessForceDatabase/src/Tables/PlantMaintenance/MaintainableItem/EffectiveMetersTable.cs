/*
 * Describes the user-defined lines table that holds effective meter rows and hands that
 * description to the setup framework. CreateUDOTable calls CreateFieldsForTable and
 * CreateKeysCollection, wraps both lists in a UDOTable of master-data-lines type named by
 * TableName and TableDescription, and then sets the registration flags and the log archive name.
 * The field list has seventeen entries in a fixed order: eight text fields, two single-character
 * choice fields with defaults, six float measurement values and one date. No keys and no child
 * tables are declared.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintainableItem
{
    [TableInstall(2)]
    public partial class EffectiveMetersTable : UDOManager
    {
        /// <summary>
        /// The constructor does no work of its own beyond passing the connection to UDOManager.
        /// </summary>
        public EffectiveMetersTable(CylaLia.Core.Connection.IUIDIConnection connection)
            : base(connection) { }

        /// <summary>
        /// The field and key lists must be built first because both are arguments of the UDOTable
        /// constructor. The registration flags are set afterwards on the finished object.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var _TableFields = CreateFieldsForTable();

            // bott_MasterDataLines makes this a lines table of a master data object, so its rows
            // belong to a parent record rather than standing alone.
            IUDOTable udoTable = new UDOTable(_TableFields, TableName, TableDescription,
                    BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            // The UDO is registered under the same name as the table, with ObjectCode as its code.
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            // Of the flags below, only CanLog and CanDelete are enabled; find, archive, cancel,
            // close, default form and year transfer stay off.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Log history goes to DORBEFEN_AMIT1, a name that must stay distinct from the archive
            // table of every other object.
            udoTable.ArchiveTableName = "DORBEFEN_AMIT1";

            return udoTable;
        }

        /// <summary>
        /// The body is empty, so this table declares no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {

        }

        /// <summary>
        /// Every field goes through the same steps: create, name, describe, set the type, set an
        /// edit size or subtype, then append. The order of the Add calls becomes the order of the
        /// returned list.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var _TableFields = new List<IUDOField>();

            //EMType
            UDOTableField EMType = new UDOTableField();
            EMType.SetName("EMType");
            EMType.SetDescription("EM Type");
            EMType.SetType(BoFieldTypes.db_Alpha);
            EMType.SetEditSize(100);
            _TableFields.Add(EMType);

            //TypeName
            UDOTableField TypeName = new UDOTableField();
            TypeName.SetName("TypeName");
            TypeName.SetDescription("Type Name");
            TypeName.SetType(BoFieldTypes.db_Alpha);
            TypeName.SetEditSize(200);
            _TableFields.Add(TypeName);

            //MeterUnit
            UDOTableField MeterUnit = new UDOTableField();
            MeterUnit.SetName("MeterUnit");
            MeterUnit.SetDescription("Meter Unit");
            MeterUnit.SetType(BoFieldTypes.db_Alpha);
            MeterUnit.SetEditSize(100);
            _TableFields.Add(MeterUnit);

            //Inherited
            UDOTableField Inherited = new UDOTableField();
            Inherited.SetName("Inherited");
            Inherited.SetDescription("Inherited");
            Inherited.SetType(BoFieldTypes.db_Alpha);
            // Y and N are the only valid values. The edit size of 1 holds exactly one such code,
            // and a row saved without a value gets N.
            Inherited.ValidValuesMD.Add("Y", "Yes");
            Inherited.ValidValuesMD.Add("N", "No");
            Inherited.SetEditSize(1);
            Inherited.DefaultValue = "N";
            _TableFields.Add(Inherited);

            //Physical Meter MI Code           
            UDOTableField PhysicalMICode = new UDOTableField();
            PhysicalMICode.SetName("PhysicalMICode");
            PhysicalMICode.SetDescription("Physical Meter MI Code");
            PhysicalMICode.SetType(BoFieldTypes.db_Alpha);
            PhysicalMICode.SetEditSize(100);
            _TableFields.Add(PhysicalMICode);

            //EntryType
            UDOTableField EntryType = new UDOTableField();
            EntryType.SetName("EntryType");
            EntryType.SetDescription("Entry Type");
            EntryType.SetType(BoFieldTypes.db_Alpha);
            // Entry type is limited to R or D and is one character wide. With the default of D, a
            // new row saved with no entry type is treated as a Difference entry.
            EntryType.ValidValuesMD.Add("R", "Reading");
            EntryType.ValidValuesMD.Add("D", "Difference");
            EntryType.SetEditSize(1);
            EntryType.DefaultValue = "D";
            _TableFields.Add(EntryType);

            //LastReading
            UDOTableField LastReading = new UDOTableField();
            LastReading.SetName("LastReading");
            LastReading.SetDescription("Last Reading Value");
            // Float fields get the measurement subtype and no edit size, unlike the text fields.
            // The same pattern repeats for the five float fields that follow.
            LastReading.SetType(BoFieldTypes.db_Float);
            LastReading.SetSubType(BoFldSubTypes.st_Measurement);
            _TableFields.Add(LastReading);

            //Reading
            UDOTableField Reading = new UDOTableField();
            Reading.SetName("Reading");
            Reading.SetDescription("Reading Value");
            Reading.SetType(BoFieldTypes.db_Float);
            Reading.SetSubType(BoFldSubTypes.st_Measurement);
            _TableFields.Add(Reading);

            //CalculatedReading
            UDOTableField CalculatedReading = new UDOTableField();
            CalculatedReading.SetName("CalculatedReading");
            CalculatedReading.SetDescription("Calculated Reading Value");
            CalculatedReading.SetType(BoFieldTypes.db_Float);
            CalculatedReading.SetSubType(BoFldSubTypes.st_Measurement);
            _TableFields.Add(CalculatedReading);

            //DerivedReading
            UDOTableField DerivedReading = new UDOTableField();
            DerivedReading.SetName("DerivedReading");
            DerivedReading.SetDescription("Derived Reading");
            DerivedReading.SetType(BoFieldTypes.db_Float);
            DerivedReading.SetSubType(BoFldSubTypes.st_Measurement);
            _TableFields.Add(DerivedReading);

            //TotalUsage
            UDOTableField TotalUsage = new UDOTableField();
            TotalUsage.SetName("TotalUsage");
            TotalUsage.SetDescription("Total Usage");
            TotalUsage.SetType(BoFieldTypes.db_Float);
            TotalUsage.SetSubType(BoFldSubTypes.st_Measurement);
            _TableFields.Add(TotalUsage);

            //UsageSinceInstall
            UDOTableField UsageSinceInstall = new UDOTableField();
            UsageSinceInstall.SetName("UsageSinceInstall");
            UsageSinceInstall.SetDescription("Usage Since Install");
            UsageSinceInstall.SetType(BoFieldTypes.db_Float);
            UsageSinceInstall.SetSubType(BoFldSubTypes.st_Measurement);
            _TableFields.Add(UsageSinceInstall);

            //AspectPointId
            UDOTableField AspectPointId = new UDOTableField();
            AspectPointId.SetName("AspectPointId");
            AspectPointId.SetDescription("Aspect Point Id");
            AspectPointId.SetType(BoFieldTypes.db_Alpha);
            AspectPointId.SetEditSize(100);
            _TableFields.Add(AspectPointId);

            //AspectPointDescription
            UDOTableField AspectPointDescription = new UDOTableField();
            AspectPointDescription.SetName("AspectPointDescription");
            AspectPointDescription.SetDescription("AspectPointDescription");
            AspectPointDescription.SetType(BoFieldTypes.db_Alpha);
            AspectPointDescription.SetEditSize(250);
            _TableFields.Add(AspectPointDescription);

            //ReadingDocNo
            UDOTableField ReadingDocNo = new UDOTableField();
            ReadingDocNo.SetName("ReadingDocNo");
            ReadingDocNo.SetDescription("Reading Document No.");
            ReadingDocNo.SetType(BoFieldTypes.db_Alpha);
            ReadingDocNo.SetEditSize(50);
            _TableFields.Add(ReadingDocNo);

            //MaintenanceOrder
            UDOTableField MaintenanceOrder = new UDOTableField();
            MaintenanceOrder.SetName("MaintenanceOrder");
            MaintenanceOrder.SetDescription("Maintenance Order");
            MaintenanceOrder.SetType(BoFieldTypes.db_Alpha);
            MaintenanceOrder.SetEditSize(50);
            _TableFields.Add(MaintenanceOrder);

            //LastReadingDate
            UDOTableField LastReadingDate = new UDOTableField();
            LastReadingDate.SetName("LastReadingDate");
            LastReadingDate.SetDescription("Last Reading Date");
            // A date field needs neither an edit size nor a subtype.
            LastReadingDate.SetType(BoFieldTypes.db_Date);
            _TableFields.Add(LastReadingDate);

            return _TableFields;
        }

        /// <summary>
        /// Returns an empty list, so the table is created without any user-defined keys.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keysCollection = new List<IUDOTableKey>();

            return keysCollection;
        }
    }
}
