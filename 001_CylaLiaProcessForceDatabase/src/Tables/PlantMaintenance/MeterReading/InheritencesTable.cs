/*
 * Defines the schema of a meter-reading user-defined table of the document-lines type, built on
 * the UDOManager base class, which receives the connection. CreateUDOTable collects the field list
 * from CreateFieldsForTable and the empty key list from CreateKeysCollection. It combines them
 * with TableName and TableDescription into a UDOTable and then sets which object services are on.
 * SetChildTables adds nothing, so the table declares no child tables of its own.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MeterReading
{
    [TableInstall(2)]
    public partial class InheritencesTable:UDOManager
    {
        public InheritencesTable(IUIDIConnection connection)
            : base(connection)
        {
        }
        
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> lFields = CreateFieldsForTable();
            // The bott_DocumentLines type makes each row a line under a parent document rather
            // than a standalone record. The key collection passed here is empty, so the table
            // declares no user-defined keys.
            IUDOTable oUdoTable = new UDOTable(lFields, TableName, TableDescription, SAPbobsCOM.BoUTBTableType.bott_DocumentLines, CreateKeysCollection());

            // The object is registered under the table's own name, with the code supplied by
            // ObjectCode.
            oUdoTable.RegisteredUDOName = TableName;
            oUdoTable.RegisteredUDOCode = this.ObjectCode;
            // Of the service flags, only logging and deletion are enabled. Find, archive, cancel,
            // close, year transfer and default form generation are all switched off.
            oUdoTable.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            oUdoTable.CanFind = SAPbobsCOM.BoYesNoEnum.tNO;
            oUdoTable.CanArchive = SAPbobsCOM.BoYesNoEnum.tNO;
            oUdoTable.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            oUdoTable.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            oUdoTable.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
            oUdoTable.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            oUdoTable.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
            oUdoTable.ArchiveTableName = "DORBEFEN_AMRD1";
            return oUdoTable;
        }

        /// <summary>
        /// This override is left empty because this lines table has no child tables to register.
        /// </summary>
        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForTable()
        {
            // Fields are created in the order they are added to this list.
            List<IUDOField> lfields = new List<IUDOField>();

            UDOTableField oLevelCode = new UDOTableField();
            oLevelCode.SetName("Level");
            oLevelCode.SetDescription("Level");
            oLevelCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // Alpha fields get an explicit edit size, which limits how many characters they store.
            // For example, Level holds at most 11 characters.
            oLevelCode.SetEditSize(11);
            lfields.Add(oLevelCode);

            UDOTableField oMICode = new UDOTableField();
            oMICode.SetName("MICode");
            oMICode.SetDescription("MI Code");
            oMICode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            oMICode.SetEditSize(100);
            lfields.Add(oMICode);

            UDOTableField oMeterType = new UDOTableField();
            oMeterType.SetName("MeterType");
            oMeterType.SetDescription("MeterType");
            oMeterType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            oMeterType.SetEditSize(200);
            lfields.Add(oMeterType);

            UDOTableField oMeterUnit = new UDOTableField();
            oMeterUnit.SetName("MeterUnit");
            oMeterUnit.SetDescription("Meter Unit");
            oMeterUnit.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            oMeterUnit.SetEditSize(100);
            lfields.Add(oMeterUnit);

            UDOTableField oMeterInherited = new UDOTableField();
            oMeterInherited.SetName("Inherited");
            oMeterInherited.SetDescription("Inherited");
            oMeterInherited.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // Inherited only accepts the codes Y or N. Its one-character edit size fits these
            // codes, and new rows default to N.
            oMeterInherited.ValidValuesMD.Add("Y", "Yes");
            oMeterInherited.ValidValuesMD.Add("N", "No");
            oMeterInherited.SetEditSize(1);
            oMeterInherited.DefaultValue = "N";
            lfields.Add(oMeterInherited);

            UDOTableField oReading = new UDOTableField();
            oReading.SetName("Reading");
            oReading.SetDescription("Reading Value");
            // Numeric readings use the float type with the measurement subtype, and no edit size
            // is set for them.
            oReading.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            oReading.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Measurement);
            lfields.Add(oReading);

            UDOTableField oDerivedReading = new UDOTableField();
            oDerivedReading.SetName("DerivedReading");
            oDerivedReading.SetDescription("Derived Reading");
            oDerivedReading.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            oDerivedReading.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Measurement);
            lfields.Add(oDerivedReading);

            // The four usage fields form two pairs, a calculated pair and a plain pair. Each pair
            // holds a total value and a value since install.
            UDOTableField oCalculatedTotalUsage = new UDOTableField();
            oCalculatedTotalUsage.SetName("CalculatedTotalUsage");
            oCalculatedTotalUsage.SetDescription("Calculated Total Usage");
            oCalculatedTotalUsage.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            oCalculatedTotalUsage.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Measurement);
            lfields.Add(oCalculatedTotalUsage);

            UDOTableField oCalculatedTotalUsageSinceInstall = new UDOTableField();
            // The stored field name is CalculatedUsageSinceInstall, without the word Total that
            // appears in the variable name. Queries must use the stored name.
            oCalculatedTotalUsageSinceInstall.SetName("CalculatedUsageSinceInstall");
            oCalculatedTotalUsageSinceInstall.SetDescription("Calculated Usage Since Install");
            oCalculatedTotalUsageSinceInstall.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            oCalculatedTotalUsageSinceInstall.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Measurement);
            lfields.Add(oCalculatedTotalUsageSinceInstall);

            UDOTableField oTotalUsage = new UDOTableField();
            oTotalUsage.SetName("TotalUsage");
            oTotalUsage.SetDescription("Total Usage");
            oTotalUsage.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            oTotalUsage.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Measurement);
            lfields.Add(oTotalUsage);


            UDOTableField oTotalUsageSinceInstall = new UDOTableField();
            // The stored name here is UsageSinceInstall, which is shorter than the variable name.
            oTotalUsageSinceInstall.SetName("UsageSinceInstall");
            oTotalUsageSinceInstall.SetDescription("Usage Since Install");
            oTotalUsageSinceInstall.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            oTotalUsageSinceInstall.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Measurement);
            lfields.Add(oTotalUsageSinceInstall);

            return lfields;
        }

        /// <summary>
        /// This method returns an empty list, so the table is created without any user-defined keys
        /// or unique indexes.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> lKeys = new List<IUDOTableKey>();

            return lKeys;
        }
    }
}
