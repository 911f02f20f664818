/*
 * Reads values from the currently selected row of the "DataMtx" matrix through its bound "Data"
 * data table, and adjusts the "ClassMtx" matrix by enabling it or clicking its first cell. Each
 * method follows the same pattern. It fetches the chain of SAP Business One UI COM objects it
 * needs, does one short operation in a try block, and releases every fetched wrapper in finally.
 * The two selection readers flush the matrix before reading, so they report what the grid
 * currently shows.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
using SAPbouiCOM;

internal partial class FindingManager
{
	/// <summary>
	/// Returns true only when the "General" column of the selected row holds exactly "Y". Any other
	/// value, including "N" or empty, gives false.
	/// </summary>
	public static bool IsSelectedHeaderEntryGeneral(Form form)
	{
		DataSource dataSource;
		DataTables dataTables;
		DataTable dataTable;
		DataRows rows;
		Items items;
		Item item;
		Matrix matrix;
		int nextSelectedRow;
		dynamic value;
		bool isGeneral;
		dataSource = form.DataSources;
		dataTables = dataSource.DataTables;
		dataTable = dataTables.Item("Data");
		rows = dataTable.Rows;
		items = form.Items;
		item = items.Item("DataMtx");
		matrix = item.Specific as Matrix;
		try
		{
			// Pushes the matrix's displayed values into the bound "Data" table so the read below
			// sees the current grid content rather than stale data.
			matrix.FlushToDataSource();
			// Matrix rows count from 1 while data table rows count from 0, so a selected matrix
			// row 3 maps to data table row 2 on the next line.
			nextSelectedRow = matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
			value = dataTable.GetValue("General", nextSelectedRow - 1);
			isGeneral = value == "Y";
		}
		finally
		{
			// Wrappers are released in reverse order of acquisition, and inside finally so they
			// are freed even when a read throws.
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
		}
		return isGeneral;
	}

	/// <summary>
	/// Same lookup as IsSelectedHeaderEntryGeneral, but returns the "Guid" column of the selected
	/// row as a string.
	/// </summary>
	public static string GetSelectedHeaderGuid(Form form)
	{
		DataSource dataSource;
		DataTables dataTables;
		DataTable dataTable;
		DataRows rows;
		Items items;
		Item item;
		Matrix matrix;
		int nextSelectedRow;
		dynamic value;
		string guid;
		dataSource = form.DataSources;
		dataTables = dataSource.DataTables;
		dataTable = dataTables.Item("Data");
		rows = dataTable.Rows;
		items = form.Items;
		item = items.Item("DataMtx");
		matrix = item.Specific as Matrix;
		try
		{
			matrix.FlushToDataSource();
			nextSelectedRow = matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
			value = dataTable.GetValue("Guid", nextSelectedRow - 1);
			guid = value;
		}
		finally
		{
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
		}
		return guid;
	}

	/// <summary>
	/// Sets whether the "ClassMtx" matrix accepts user interaction.
	/// </summary>
	public static void EnableClassMatrix(Form form, bool enable)
	{
		Items items;
		Item item;
		items = form.Items;
		item = items.Item("ClassMtx");
		try
		{
			item.Enabled = enable;
		}
		finally
		{
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
		}
	}

	public static void ResetClassCellSelection(Form form)
	{
		Items items;
		Item item;
		Matrix matrix;
		Columns columns;
		Column column;
		Cells cells;
		Cell cell;
		items = form.Items;
		item = items.Item("ClassMtx");
		matrix = item.Specific as Matrix;
		columns = matrix.Columns;
		column = columns.Item("ClassCode");
		cells = column.Cells;
		try
		{
			// Skips an empty matrix, where there is no first cell to click.
			if (cells.Count > 0)
			{
				// Index 1 is the first row, since matrix cells count from 1, so the click selects
				// the top row.
				cell = cells.Item(1);
				try
				{
					cell.Click(BoCellClickType.ct_Regular, 0);
				}
				finally
				{
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cell);
				}
			}
		}
		finally
		{
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cells);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
		}
	}
}
}
