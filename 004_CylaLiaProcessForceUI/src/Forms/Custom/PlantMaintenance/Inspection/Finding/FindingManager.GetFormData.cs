/*
 * Reads a form's "Data" table into FindingEntry objects, then attaches each "AllClasses" row to
 * the finding whose Guid matches. The matrix is flushed first so on-screen edits reach the table,
 * and every COM wrapper obtained is released afterwards, even when reading throws.
 */
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
	internal partial class FindingManager
	{
		public static List<FindingEntry> GetFormData(Form form)
		{
			Items items = form.Items;
			Item matrixItem = items.Item("DataMtx");
			Matrix matrix = matrixItem.Specific as Matrix;
			DataSource dataSources = form.DataSources;
			DataTables dataTables = dataSources.DataTables;
			DataTable dataTable = dataTables.Item("Data");
			DataRows dataRows = dataTable.Rows;
			DataTable classesTable = dataTables.Item("AllClasses");
			DataRows classRows = classesTable.Rows;
			List<FindingEntry> findings = new List<FindingEntry>(1);
			try
			{
				// Without this flush, edits still pending in the matrix would be missing from the
				// rows read below.
				matrix.FlushToDataSource();
				int count = dataRows.Count;
				for (int row = 0; row < count; row++)
				{
					FindingEntry finding = new FindingEntry();
					finding.Code = dataTable.GetValue("Code", row);
					finding.Description = dataTable.GetValue("Desc", row);
					// Any value other than "Y", including empty, yields false.
					finding.General = dataTable.GetValue("General", row) == "Y";
					finding.OriginalCode = dataTable.GetValue("OrgCode", row);
					finding.Guid = dataTable.GetValue("Guid", row);
					findings.Add(finding);
				}

				count = classRows.Count;
				for (int row = 0; row < count; row++)
				{
					dynamic guid = classesTable.GetValue("Guid", row).ToString();
					// Class rows with no matching finding are dropped; if two findings share a
					// Guid, only the first receives the class.
					FindingEntry finding = findings.Where(x => x.Guid == guid).FirstOrDefault();
					if (finding != null)
					{
						ClassEntry classEntry = new ClassEntry();
						classEntry.ClassCode = classesTable.GetValue("ClassCode", row);
						classEntry.CategoryCode = classesTable.GetValue("CtgCode", row);
						classEntry.Guid = guid;
						finding.Classes.Add(classEntry);
					}
				}

				return findings;
			}
			finally
			{
				// Released in reverse order of acquisition; the form itself is left alone.
				Memory.ReleaseComObject(classRows);
				Memory.ReleaseComObject(classesTable);
				Memory.ReleaseComObject(dataRows);
				Memory.ReleaseComObject(dataTable);
				Memory.ReleaseComObject(dataTables);
				Memory.ReleaseComObject(dataSources);
				Memory.ReleaseComObject(matrix);
				Memory.ReleaseComObject(matrixItem);
				Memory.ReleaseComObject(items);
			}
		}
	}
}
