/*
 * Fills a chooser grid with manufacturing-order series and pre-ticks the ones a parent form
 * already holds. InitializeForm writes the series query's XML to a file, runs an XSLT over it into
 * a second file, and loads the result into the grid's DataTable. It then sets "choose" to "Y" on
 * grid rows whose series appears in the parent's "series" DataTable, and translates column
 * captions.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Queries.TechnologyQueries;
using CylaLia.ProcessForce.UI.Forms.Custom;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Xsl;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MOR_Selector_Selection_Criteria.Series
{
	[LoadForm("DORBEFEN_MORSSCSC", "UI/Forms/Custom/MOR Selector Selection Criteria/Series/SeriesChooser.xml", new string[]
	{
		"DORBEFEN_MORSchedSeries"
	}, RequiredLicenceType.Scheduling, RequiredLicenceType.ProcessForce)]
	internal partial class SeriesChooserForm : AbstractFormInitializer
	{
		// The paths are static, so every instance reads and writes the same two files under the
		// user's local application data folder.
		public SeriesChooserForm(Application application) : base(application)
		{
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			SeriesChooserForm.inputFilePath = Path.Combine(folderPath, "inputXml.xml");
			SeriesChooserForm.outputFilePath = Path.Combine(folderPath, "outputXml.xml");
		}

		public override void InitializeForm(Form form)
		{
			try
			{
				form.Freeze(true);
				// The empty argument is passed as is to the series query.
				using (CTRecordset cTRecordset = new BaseTechnologyQueries().GetManufacturingOrderSeries(""))
				{
					string asXML = cTRecordset.GetAsXML();
					Grid grid = form.Items.Item("dataView").Specific as Grid;
					using (FileStream fileStream = new FileStream(SeriesChooserForm.inputFilePath, FileMode.Create))
					{
						// Encoding.Unicode writes UTF-16 bytes without a byte order mark.
						fileStream.Write(Encoding.Unicode.GetBytes(asXML), 0, Encoding.Unicode.GetBytes(asXML).Length);
					}
					XslCompiledTransform xslCompiledTransform = new XslCompiledTransform();
					xslCompiledTransform.Load(SeriesChooserForm.xslFilePath);
					xslCompiledTransform.Transform(SeriesChooserForm.inputFilePath, SeriesChooserForm.outputFilePath);
					using (StreamReader streamReader = File.OpenText(SeriesChooserForm.outputFilePath))
					{
						string text = streamReader.ReadToEnd();
						// The text is now a UTF-16 .NET string, so the XML declaration is changed
						// to match before it is parsed.
						text = text.Replace("utf-8", "utf-16");
						grid.DataTable.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, text);
						// The parent form's UID must already be stored under
						// "MORSelectorSC"/"parentID", and that form needs a "series" DataTable.
						string parentUID = (string)FormDataHolder.GetResource("MORSelectorSC", "parentID");
						DataTable dataTable = ConnectionHolder.Application.Forms.Item(parentUID).DataSources.DataTables.Item("series");
						if (dataTable.Rows.Count > 0)
						{
							// Matching uses exact string equality. For example, parent rows "A"
							// and "C" against grid rows "A", "B", "C" tick grid rows 0 and 2.
							for (int i = 0; i < dataTable.Rows.Count; i++)
							{
								string b = (string)dataTable.GetValue("series", i);
								for (int j = 0; j < grid.DataTable.Rows.Count; j++)
								{
									if (((string)grid.DataTable.GetValue("series", j)).Equals(b))
									{
										grid.DataTable.SetValue("choose", j, "Y");
									}
								}
							}
						}
					}
					this.SetGridColumnTranslation(grid);
					// Loading and ticking rows can change the mode, so the form ends in OK mode.
					if (form.Mode != BoFormMode.fm_OK_MODE)
					{
						form.Mode = BoFormMode.fm_OK_MODE;
					}
				}
			}
			finally
			{
				// The form is unfrozen and shown even if the query or transform throws, and the
				// exception still propagates.
				form.Freeze(false);
				form.Visible = true;
			}
		}
		private void SetGridColumnTranslation(Grid whsGrid)
		{
			foreach (GridColumn gridColumn in whsGrid.Columns)
			{
				string uniqueID = gridColumn.UniqueID;
				if (this.TryGetValue(uniqueID))
				{
					string translatedColumnName = Translation.GetTranslatedColumnName(SeriesChooserForm.columnNameToTranslationMessageMapping[uniqueID]);
					// A result starting with "Translation" is treated as missing, so the caption
					// from the form XML stays.
					if (!translatedColumnName.StartsWith("Translation"))
					{
						gridColumn.TitleObject.Caption = translatedColumnName;
					}
				}
			}
		}
		private bool TryGetValue(string id)
		{
			return SeriesChooserForm.columnNameToTranslationMessageMapping.ContainsKey(id);
		}
		static SeriesChooserForm()
		{
			SeriesChooserForm.columnNameToTranslationMessageMapping = new Dictionary<string, string>
			{
				{ "number", "SeriesChooserNumberColumn" },
				{ "choose", "SeriesChooserChooseColumn" },
				{ "code", "SeriesChooserCodeColumn" },
				{ "series", "SeriesChooserSeriesColumn" }
			};
		}

		private static readonly Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>()
		{
			{"number","SeriesChooserNumberColumn"},
			{"choose","SeriesChooserChooseColumn"},
			{"code","SeriesChooserCodeColumn" },
			{"series","SeriesChooserSeriesColumn" }
		};
	}
}
