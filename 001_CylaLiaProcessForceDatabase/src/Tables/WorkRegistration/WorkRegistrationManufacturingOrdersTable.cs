/*
 * Describes the manufacturing-order lines of work registration as a master-data lines table. It
 * links a document entry, a routing code, a routing-operation code and a work registration code,
 * with a unique key over all four. CreateUDOTable takes its fields and key from the two private
 * builders, sets the registration names and enables change logging only.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.WorkRegistration
{
    [TableInstall]
    public partial class WorkRegistrationManufacturingOrdersTable : UDOManager
    {
        public WorkRegistrationManufacturingOrdersTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Unlike the employees table, this passes a key list from GetKeys.
            IUDOTable retval = new UDOTable(GetChildFields(), TableName, "Work Registration: Man. Orders",
                BoUTBTableType.bott_MasterDataLines, GetKeys())
            {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = TableArchiveName,
                CanLog = BoYesNoEnum.tYES, 
            };

            return retval;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var retval = new List<IUDOField>();

            // DocEntry is an integer field of width 11.
            var field = new UDOTableField
            {
                Name = "DocEntry",
                Description = "Document Entry",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            retval.Add(field);

            var field2 = new UDOTableField
            {
                Name = "RtgCode",
                Description = "Routing Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            retval.Add(field2);


            // The routing-operation code is numeric, while the routing code above is text of up to
            // 20 characters.
            var field3 = new UDOTableField
            {
                Name = "RtgOprCode",
                Description = "Routing-Operation Code",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            retval.Add(field3);

            // The work registration code is limited to 8 characters.
            var field4 = new UDOTableField
            {
                Name = "WorkRegCode",
                Description = "Work Registration Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 8
            };
            retval.Add(field4);


            return retval;
        }
        private List<IUDOTableKey> GetKeys()
        {
            // The composite unique key allows each combination only once. For example, DocEntry 5,
            // RtgCode "R1", RtgOprCode 3 and WorkRegCode "W1" can appear in one line only, but a
            // row that differs in any one value is allowed. The column names must match the field
            // names built above.
            var retval = new List<IUDOTableKey>
            {
                new UDOTableKey("Index", TableName, "DocEntry", "RtgCode","RtgOprCode", "WorkRegCode")
                    {Unique = BoYesNoEnum.tYES}
            };

            return retval;
        }
    }
}
