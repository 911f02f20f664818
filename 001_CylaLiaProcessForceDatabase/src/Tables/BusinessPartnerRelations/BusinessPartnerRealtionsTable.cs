/*
 * Provides an abstract base for user tables that hold business-partner value ranges: a partner
 * code, a from/to date pair, a three-character expression and a from/to quantity pair.
 * CreateUDOTable builds the six columns through GetChildFields, asks the virtual CreateKeys for
 * indexes, and takes the name, description, table type, object code and archive name from members
 * the concrete subclass supplies. Subclasses change the indexes by overriding CreateKeys, which by
 * default returns an empty list.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BusinessPartnerRelations
{
    public abstract class BusinessPartnerRealtionsTable : UDOManager
    {
        protected BusinessPartnerRealtionsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.GetChildFields();
            // CreateKeys is called here through virtual dispatch, so a subclass override supplies
            // its indexes to this constructor. With the base version alone, the table gets no
            // index.
            var table = new UDOTable(fields, this.TableName, this.TableDescription, this.BoUtbTableType, CreateKeys())
;
            // The UDO is registered under TableName but with ObjectCode as its code, so name and
            // code can differ here, unlike the bulk-change tables.
            table.RegisteredUDOName = this.TableName;
            table.RegisteredUDOCode = this.ObjectCode;
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = ArchiveTableName;

            return table;
        }

        /// <summary>
        /// Builds a new list on each call with six columns in a fixed order: CardCode, FromDate,
        /// ToDate, Expression, ValueFrom and ValueTo.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            var childFieldsList = new List<IUDOField>();
            var field = new UDOTableField();
            field.SetName("CardCode");
            field.SetDescription("Bussines Partner Code");
            field.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            childFieldsList.Add(field);

            var field2 = new UDOTableField();
            field2.SetName("FromDate");
            field2.SetDescription("From Date");
            field2.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            childFieldsList.Add(field2);

            var field3 = new UDOTableField();
            field3.SetName("ToDate");
            field3.SetDescription("To Date");
            field3.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            childFieldsList.Add(field3);

            var field4 = new UDOTableField();
            field4.SetName("Expression");
            field4.SetDescription("Expression");
            field4.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // Limited to three characters.
            field4.SetEditSize(3);
            childFieldsList.Add(field4);

            var field5 = new UDOTableField();
            field5.SetName("ValueFrom");
            field5.SetDescription("Value From");
            // Both range bounds are float columns with the quantity subtype.
            field5.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            field5.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            childFieldsList.Add(field5);

            var field6 = new UDOTableField();
            field6.SetName("ValueTo");
            field6.SetDescription("Value To");
            field6.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            field6.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            childFieldsList.Add(field6);

            return childFieldsList;
        }

        /// <summary>
        /// Empty, so none of these tables attach child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns a fresh empty list, so overrides can call base and add keys without affecting
        /// other calls.
        /// </summary>
        protected virtual List<IUDOTableKey> CreateKeys()
        {
            return new List<IUDOTableKey>();
        }
    }
}
