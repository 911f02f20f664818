/*
 * Defines the schema of the "DORBEFEN_CMP1" user table: one row per example batch size, holding
 * that size's cost figures. CreateUDOTable builds the table definition from the column list that
 * GetChildFields assembles. SetChildTables adds nothing, so no tables sit beneath this one.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Costing.CostsComparison
{
	[TableInstall(2)]
	public class ExampleBatchSizesTable : UDOManager
	{
		public ExampleBatchSizesTable(IUIDIConnection connection) : base(connection)
		{
		}

		protected override IUDOTable CreateUDOTable()
		{
			// As master-data lines, these rows exist only under a parent master-data record.
			// Registered code and table name are both "DORBEFEN_CMP1".
			var udoTable = new UDOTable(GetChildFields(), "DORBEFEN_CMP1", "Costs Comparison: Batch Sizes", BoUTBTableType.bott_MasterDataLines)
			{
				RegisteredUDOCode = "DORBEFEN_CMP1",
				RegisteredUDOName = "DORBEFEN_CMP1",
				ArchiveTableName = ArchiveTableName,
				CanLog = BoYesNoEnum.tYES,
			};

			return udoTable;
		}

		/// <summary>
		/// Left empty because no child tables are registered below these batch size lines.
		/// </summary>
		protected override void SetChildTables()
		{
		}

		/// <summary>
		/// Builds eight columns in order: a flag, the batch size, a description, then five TC cost
		/// figures. Each block creates a fresh field object before calling its setters. The list
		/// keeps the object that was added, so reusing one instance would overwrite a column
		/// already in the list.
		/// </summary>
		private List<IUDOField> GetChildFields()
		{
			List<IUDOField> udoFields = new List<IUDOField>();
			IUDOField udoField = new UDOTableField();
			udoField.SetName("IsDefault");
			udoField.SetDescription("Is Default?");
			// Alpha with edit size 1 holds a single character, enough for a flag value.
			udoField.SetType(BoFieldTypes.db_Alpha);
			udoField.SetEditSize(1);
			udoFields.Add(udoField);

			udoField = new UDOTableField();
			udoField.SetName("BatchSize");
			udoField.SetDescription("Batch Size");
			udoField.SetType(BoFieldTypes.db_Float);
			// The batch size uses the Quantity subtype, while the five cost columns below use the
			// Price subtype.
			udoField.SetSubType(BoFldSubTypes.st_Quantity);
			udoFields.Add(udoField);

			udoField = new UDOTableField();
			udoField.SetName("Description");
			udoField.SetDescription("Description");
			udoField.SetType(BoFieldTypes.db_Alpha);
			udoField.SetEditSize(100);
			udoFields.Add(udoField);

			udoField = new UDOTableField();
			udoField.SetName("TCMaterial");
			udoField.SetDescription("TC Material");
			udoField.SetType(BoFieldTypes.db_Float);
			udoField.SetSubType(BoFldSubTypes.st_Price);
			udoFields.Add(udoField);

			udoField = new UDOTableField();
			udoField.SetName("TCResources");
			udoField.SetDescription("TC Resources");
			udoField.SetType(BoFieldTypes.db_Float);
			udoField.SetSubType(BoFldSubTypes.st_Price);
			udoFields.Add(udoField);

			udoField = new UDOTableField();
			udoField.SetName("TCFixOH");
			udoField.SetDescription("TC Fixed O/H");
			udoField.SetType(BoFieldTypes.db_Float);
			udoField.SetSubType(BoFldSubTypes.st_Price);
			udoFields.Add(udoField);

			udoField = new UDOTableField();
			udoField.SetName("TCVarOH");
			udoField.SetDescription("TC Variable O/H");
			udoField.SetType(BoFieldTypes.db_Float);
			udoField.SetSubType(BoFldSubTypes.st_Price);
			udoFields.Add(udoField);

			udoField = new UDOTableField();
			udoField.SetName("TCTotal");
			udoField.SetDescription("TC Total");
			udoField.SetType(BoFieldTypes.db_Float);
			udoField.SetSubType(BoFldSubTypes.st_Price);
			udoFields.Add(udoField);

			return udoFields;
		}
	}
}
