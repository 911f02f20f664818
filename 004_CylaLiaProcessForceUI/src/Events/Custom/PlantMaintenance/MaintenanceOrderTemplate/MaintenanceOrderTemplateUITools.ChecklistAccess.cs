/*
 * Sets which cells users can edit in the checkpoint matrices of the maintenance order template
 * form. For each data table row, the checkpoint type read from its "Type" column decides which
 * access-controlled columns are locked. The cell lists for all rows are gathered into one
 * CommonSetting XML document. That document is applied in a single UpdateFromXML call while the
 * form is frozen. Route checklist column indexes are cached in FormDataHolder under the form's
 * UniqueID and built by SetMatrixColumnIndexes on first use.
 */
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
	internal partial class MaintenanceOrderTemplateUITools
	{
		internal static void SetColumnsAccessOnCheckpointListMatrix(SAPbouiCOM.Form form, SAPbouiCOM.DataTable dataTable)
		{
			try
			{
				// Only this form type is handled; a null data table leaves the matrix unchanged.
				if (form.TypeEx == "DORBEFEN_MainOrdTmp" && dataTable != null)
				{
					SAPbouiCOM.Items items = form.Items;
					SAPbouiCOM.Item item = items.Item("CheckMtx");
					SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
					SAPbouiCOM.CommonSetting commonSetting = matrix.CommonSetting;
					XElement root = new XElement("CommonSetting");
					XElement xRows = new XElement("Rows");
					root.Add(xRows);
					try
					{
						form.Freeze(true);
						for (int i = 0; (i < dataTable.Rows.Count); i = (i + 1))
						{
							CheckpointType cpType = CheckpointTypeConverter.Convert(dataTable.GetValue("Type", i));
							// Matrix rows are 1-based, so data table row 0 becomes rowNum 1.
							XElement RowXML = new XElement("Row", new XAttribute("rowNum", (i + 1)));
							XElement cellXm = GetChecklistPropertiesCells(form, cpType);
							RowXML.Add(cellXm);
							xRows.Add(RowXML);
						}
						// All rows go in one update, so if any row's conversion throws, no row is
						// changed.
						commonSetting.UpdateFromXML(root.ToString());
					}
					finally
					{
						// Unfreezing in finally keeps the form from staying frozen after an
						// exception, and the COM wrappers are released whether or not the update
						// succeeded.
						form.Freeze(false);
						global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] {
									commonSetting,
									matrix,
									item,
									items});
					}
				}
			}
			catch (global::System.Exception e)
			{
				// Failures are registered, not rethrown, so the calling event continues.
				global::CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
			}
		}
		static XElement GetRouteChecklistPropertiesCells(SAPbouiCOM.Form form, CheckpointType checkpointType)
		{
			XElement cellsXml = new XElement("Cells");
			// On a miss, the index map is built once and then read again from the same cache.
			dynamic checklistColumnIndexes = FormDataHolder.GetResource(form.UniqueID, "routeChecklistColumnIndexes");
			if (checklistColumnIndexes == null)
			{
				SetMatrixColumnIndexes(form);
				checklistColumnIndexes = FormDataHolder.GetResource(form.UniqueID, "routeChecklistColumnIndexes");
			}
			var accessControledCells = CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrderTemplate.MaintenanceOrderTemplateForm.Controls.Route.TasksChecklist.CurrentChecklist.Columns.AccessControledCells;
			var notEditableColumns = new List<string>();
			// Done is locked for every type; types not named in the switch lock only Done.
			notEditableColumns.Add("Done");
			switch (checkpointType)
			{
				case CheckpointType.Meter:
				case CheckpointType.Counter:
				case CheckpointType.Percent:
				case CheckpointType.Number:
					notEditableColumns.Add("MeterType");
					notEditableColumns.Add("EntryType");
					notEditableColumns.Add("Aspect");
					notEditableColumns.Add("PointType");
					break;
				case CheckpointType.Condition:
					notEditableColumns.Add("EntryType");
					notEditableColumns.Add("Aspect");
					notEditableColumns.Add("PointType");
					break;
				case CheckpointType.Choice:
					notEditableColumns.Add("MeterType");
					notEditableColumns.Add("EntryType");
					break;
			}
			// Each access-controlled column gets one Cell. For example, a Condition row marks
			// Done, EntryType, Aspect and PointType as not editable and the rest as editable.
			foreach (var c in accessControledCells)
			{
				var editable = !notEditableColumns.Contains(c);
				// The column's position comes from the cached map, looked up by column name.
				cellsXml.Add(new XElement("Cell", new XAttribute("colNum", checklistColumnIndexes.Columns[c]), new XAttribute("editable", editable)));
			}
			return cellsXml;
		}
		internal static void SetColumnsAccessOnRouteCheckpointListMatrix(SAPbouiCOM.Form form, SAPbouiCOM.DataTable dataTable)
		{
			try
			{
				if (form.TypeEx == "DORBEFEN_MainOrdTmp" && dataTable != null)
				{
					SAPbouiCOM.Items items = form.Items;
					SAPbouiCOM.Item item = items.Item("RouteCheck");
					SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
					SAPbouiCOM.CommonSetting commonSetting = matrix.CommonSetting;
					XElement root = new XElement("CommonSetting");
					XElement xRows = new XElement("Rows");
					root.Add(xRows);
					try
					{
						form.Freeze(true);
						for (int i = 0; (i < dataTable.Rows.Count); i = (i + 1))
						{
							CheckpointType cpType = CheckpointTypeConverter.Convert(dataTable.GetValue("Type", i));
							XElement RowXML = new XElement("Row", new XAttribute("rowNum", (i + 1)));
							// The route matrix uses the route variant to decide which columns are
							// locked.
							XElement cellXm = GetRouteChecklistPropertiesCells(form, cpType);
							RowXML.Add(cellXm);
							xRows.Add(RowXML);
						}
						commonSetting.UpdateFromXML(root.ToString());
					}
					finally
					{
						form.Freeze(false);
						global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] {
									commonSetting,
									matrix,
									item,
									items});
					}
				}
			}
			catch (global::System.Exception e)
			{
				global::CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
			}
		}
	}
}
