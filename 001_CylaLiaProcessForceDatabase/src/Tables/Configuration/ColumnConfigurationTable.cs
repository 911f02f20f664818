/*
 * Defines a plain user table with no registered object. It stores per-column grid settings: a
 * parent identifier, a column identifier, a width, and single-character visible and editable
 * flags. CreateUDOTable passes the field list to a UDOTable of type bott_NoObject, with no keys,
 * find columns, flags or authorizations.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Configuration
{
    [CylaLia.Core.DI.Setup.Attributes.TableInstall]
    public partial class ColumnConfigurationTable : UDOManager
    {
        public ColumnConfigurationTable(IUIDIConnection connection) : base(connection) { }


        protected override IUDOTable CreateUDOTable()
        {

            var headerColumns = GetHeaderTableFields();


            // With bott_NoObject, no registered UDO name, code or capability flags are set, unlike
            // in the other tables.
            return new UDOTable(headerColumns, TableName, TableDescription, BoUTBTableType.bott_NoObject);

        }

        protected override void SetChildTables()
        {
            
        }

        /// <summary>
        /// ParentId and ColumnId are sized 50 and 30. No key joins them, so nothing here stops two
        /// rows for the same pair.
        /// </summary>
        private List<IUDOField> GetHeaderTableFields()
        {
            List<IUDOField> result = new List<IUDOField>();

            UDOTableField myColumn = new UDOTableField();
            myColumn.SetName("ParentId");
            myColumn.SetDescription("Parent ID");
            myColumn.SetType(BoFieldTypes.db_Alpha);
            myColumn.SetEditSize(50);
            result.Add(myColumn);


            UDOTableField myColumn_3 = new UDOTableField();
            myColumn_3.SetName("ColumnId");
            myColumn_3.SetDescription("Column ID");
            myColumn_3.SetType(BoFieldTypes.db_Alpha);
            myColumn_3.SetEditSize(30);
            result.Add(myColumn_3);

            UDOTableField myColumn_4 = new UDOTableField();
            myColumn_4.SetName("ColumnWidth");
            myColumn_4.SetDescription("Column Width");
            // ColumnWidth is numeric with no edit size set.
            myColumn_4.SetType(BoFieldTypes.db_Numeric);
            result.Add(myColumn_4);

            UDOTableField myColumn_5 = new UDOTableField();
            myColumn_5.SetName("IsColumnVisible");
            myColumn_5.SetDescription("Is Column Visible?");
            myColumn_5.SetType(BoFieldTypes.db_Alpha);
            // The visible and editable flags have no valid values or default, unlike OutOfService
            // elsewhere, so any single character is accepted.
            myColumn_5.SetEditSize(1);
            result.Add(myColumn_5);

            UDOTableField myColumn_6 = new UDOTableField();
            myColumn_6.SetName("IsColumnEditable");
            myColumn_6.SetDescription("Is Column Editable?");
            myColumn_6.SetType(BoFieldTypes.db_Alpha);
            myColumn_6.SetEditSize(1);
            result.Add(myColumn_6);
            return result;
        }
    }
}
