/*
 * Defines the resource costing overhead lines table, the second child that ResourceCostingTable
 * lists. CreateUDOTable builds a master-data-lines table from GetChildFields under the literal
 * code "DORBEFEN_RCT2" and turns on change logging. Each row holds a resource time type, an
 * overhead type code, name, type and subtype, and one price-subtype value.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Costing.ResourceCosting
{
    //resource costing
    [TableInstall(2)]
    public class OverheadCostsTable: UDOManager
    {
        public OverheadCostsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // "DORBEFEN_RCT2" serves as table name, UDO code and UDO name, so a change must be
            // made in all three places.
            var t = new UDOTable(GetChildFields(), "DORBEFEN_RCT2", "Resource Costing: Overhead Cst", BoUTBTableType.bott_MasterDataLines);
            t.RegisteredUDOCode = "DORBEFEN_RCT2";
            t.RegisteredUDOName = "DORBEFEN_RCT2";
            t.ArchiveTableName = this.ArchiveTableName;
            t.CanLog = BoYesNoEnum.tYES;
            return t;
        }
        /// <summary>
        /// Adds no child tables.
        /// </summary>
        protected override void SetChildTables()
        {

        }
        #region Child

        /// <summary>
        /// Some fields are declared as UDOTableField rather than IUDOField; they still go into the
        /// same IUDOField list.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> Fields = new List<IUDOField>();
            // Resource time type is text of up to five characters.
            IUDOField ResourceTimeType = new UDOTableField();
            ResourceTimeType.SetName("ResourceTimeType");
            ResourceTimeType.SetDescription("Resource Time Type");
            ResourceTimeType.SetType(BoFieldTypes.db_Alpha);
            ResourceTimeType.SetEditSize(5);
            Fields.Add(ResourceTimeType);
            // The overhead type code and name, 30 and 100 characters, are both stored on each row.
            UDOTableField OverheadTypeCode = new UDOTableField();
            OverheadTypeCode.SetName("OverheadTypeCode");
            OverheadTypeCode.SetDescription("Overhead Type Code");
            OverheadTypeCode.SetType(BoFieldTypes.db_Alpha);
            OverheadTypeCode.SetEditSize(30);
            Fields.Add(OverheadTypeCode);
            UDOTableField OverheadTypeName = new UDOTableField();
            OverheadTypeName.SetName("OverheadTypeName");
            OverheadTypeName.SetDescription("Overhead Type Name");
            OverheadTypeName.SetType(BoFieldTypes.db_Alpha);
            OverheadTypeName.SetEditSize(100);
            Fields.Add(OverheadTypeName);
            // OverheadType holds one character and OverheadSubtype two.
            UDOTableField OverheadType = new UDOTableField();
            OverheadType.SetName("OverheadType");
            OverheadType.SetDescription("Overhead Type");
            OverheadType.SetType(BoFieldTypes.db_Alpha);
            OverheadType.SetEditSize(1);
            Fields.Add(OverheadType);
            UDOTableField OverheadSubtype = new UDOTableField();
            OverheadSubtype.SetName("OverheadSubtype");
            OverheadSubtype.SetDescription("Overhead Subtype");
            OverheadSubtype.SetType(BoFieldTypes.db_Alpha);
            OverheadSubtype.SetEditSize(2);
            Fields.Add(OverheadSubtype);
            // Value is the only numeric column, a float of price subtype.
            UDOTableField Value = new UDOTableField();
            Value.SetName("Value");
            Value.SetDescription("Value");
            Value.SetType(BoFieldTypes.db_Float);
            Value.SetSubType(BoFldSubTypes.st_Price);
            Fields.Add(Value);

            return Fields;
        }
        #endregion
        
    }
}
