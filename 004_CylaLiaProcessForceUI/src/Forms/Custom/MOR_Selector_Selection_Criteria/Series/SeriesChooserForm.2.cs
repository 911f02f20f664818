/*
 * Fills the series chooser grid with manufacturing-order series and pre-checks the series already
 * chosen on the parent selector form. The series recordset is serialized to XML and written to a
 * file under local application data. An XSLT turns that file into a second file, which is read
 * back and loaded into the grid's data table. Each grid row whose series matches a row of the
 * parent form's "series" table gets "Y" in its choose column.
 */
using CylaLia.ProcessForce.API.Queries.TechnologyQueries;
using SAPbouiCOM;
using System;
using System.IO;
using System.Text;
using System.Xml.Xsl;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Translations;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MOR_Selector_Selection_Criteria.Series
{
	[LoadForm("UI/Forms/Custom/MOR Selector Selection Criteria/Series/SeriesChooser.xml",
			  new[] { "DORBEFEN_MORSchedSeries" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Standard)]
	class SeriesChooserForm : AbstractFormInitializer
	{
		// Both paths are fixed per user. Each run overwrites the files, because the input is
		// opened with FileMode.Create.
		public SeriesChooserForm(SAPbouiCOM.Application application) : base(application)
		{
			string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			inputFilePath = Path.Combine(localAppDataPath, "inputXml.xml");
			outputFilePath = Path.Combine(localAppDataPath, "outputXml.xml");
		}

		public override void InitializeForm(Form form)
		{
			form.Freeze(true);
			try
			{
				using (var seriesRecordset = new BaseTechnologyQueries().GetManufacturingOrderSeries(""))
				{

					string tableAsXml = seriesRecordset.GetAsXML();
					Grid dataGrid = form.Items.Item("dataView").Specific as Grid;


					using (FileStream fs = new FileStream(inputFilePath, FileMode.Create))
					{
						// Encoding.Unicode writes UTF-16 little-endian bytes. The string is
						// encoded twice, once for the data and once for the length.
						fs.Write(Encoding.Unicode.GetBytes(tableAsXml), 0, Encoding.Unicode.GetBytes(tableAsXml).Length);
					}

					var xslt = new XslCompiledTransform();
					xslt.Load(xslFilePath);
					xslt.Transform(inputFilePath, outputFilePath);

					using (StreamReader sr = File.OpenText(outputFilePath))
					{
						string sfx = sr.ReadToEnd();
						// Replace changes every occurrence of "utf-8" in the transformed text, not
						// only the XML declaration, so matching data values change as well.
						sfx = sfx.Replace("utf-8", "utf-16");
						dataGrid.DataTable.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, sfx);
						// The parent form's UID is read from FormDataHolder under
						// "MORSelectorSC"/"parentID". Its "series" data table holds the series
						// already selected.
						string parentId = (string)FormDataHolder.GetResource("MORSelectorSC", "parentID");
						DataTable dataTable = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentId).DataSources.DataTables.Item("series");

						// Every parent series is compared against every grid row. For example,
						// with parent rows "A" and grid rows "A" and "B", only grid row 0 gets
						// choose = "Y". Duplicate matches are all checked, and a series without a
						// match changes nothing.
						if(dataTable.Rows.Count > 0)
						{
							for (int i = 0; i < dataTable.Rows.Count; i++)
							{
								string seriesValue = (string)dataTable.GetValue("series", i);
								for (int j = 0; j < dataGrid.DataTable.Rows.Count; j++)
								{

									if (((string)dataGrid.DataTable.GetValue("series", j)).Equals(seriesValue))
									{
										dataGrid.DataTable.SetValue("choose", j, "Y");
									}
								}
							}
						}
					}
					SetGridColumnTranslation(dataGrid);

					// Forces OK mode after the grid rows have been pre-checked.
					if (form.Mode != BoFormMode.fm_OK_MODE)
					{
						form.Mode = BoFormMode.fm_OK_MODE;
					}

					// Returning inside the using block still disposes the recordset and runs the
					// finally block.
					return;
				}
			}
			finally
			{
				form.Freeze(false);
				form.Visible = true;
			}

		}
		private static readonly Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>()
		{
			{"number","SeriesChooserNumberColumn"},
			{"choose","SeriesChooserChooseColumn"},
			{"code","SeriesChooserCodeColumn" },
			{"series","SeriesChooserSeriesColumn" }
		};
		// Unlike the criteria form, a translation that starts with "Translation" is not applied,
		// and the column keeps its default caption.
		private void SetGridColumnTranslation(Grid whsGrid)
		{
			foreach (GridColumn gridColumn in whsGrid.Columns)
			{
				string columnName = gridColumn.UniqueID;
				if (TryGetValue(columnName))
				{
					string translatedColumnName = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[columnName]);
					if (!translatedColumnName.StartsWith("Translation"))
						gridColumn.TitleObject.Caption = translatedColumnName;
				}
			}
		}
		private bool TryGetValue(string id) => columnNameToTranslationMessageMapping.ContainsKey(id);
	}
}
