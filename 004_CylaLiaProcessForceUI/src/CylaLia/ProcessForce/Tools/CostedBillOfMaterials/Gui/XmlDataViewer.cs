/*
 * Turns an XML file of matrix cells into an HTML table saved beside it. Generate runs Extract,
 * which groups Cell elements into numbered rows in ProcessedData. It then runs GenerateHtml, which
 * renders each row as a line of column ids over a line of values into Html. Finally it writes Html
 * to the same path with an .html extension.
 */
namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Xml.Linq;

	using CylaLia.Core.Exceptions;

#pragma warning disable SA1401
#pragma warning disable CS1591

	/// <summary>
	/// Provides methods for manipulating the XML data.
	/// </summary>
	internal class XmlDataViewer
	{
		private string ExpandedRowPrefix = "- ";
		private string CollapsedRowPrefix = "+\u2009";
		private string NotExpandableRowPrefix = "\u200D\u2009\u2009";

		public XmlDataViewer(string filePath)
		{
			this.FilePath = filePath;
			this.Xml = string.Empty;
			this.ProcessedData = new Dictionary<int, Dictionary<string, string>>(1);
		}

		public string FilePath { get; set; }

		private string Xml { get; set; }

		private Dictionary<int, Dictionary<string, string>> ProcessedData { get; set; }

		private string Html { get; set; }

		/// <summary>
		/// Generates the HTML file with the data extracted from the XML file.
		/// </summary>
		public void Generate()
		{
			try
			{
				this.Extract();
				this.GenerateHtml();
				// The false argument overwrites any existing file; for example, a FilePath of
				// C:\x\data.xml writes C:\x\data.html.
				using (StreamWriter writer = new StreamWriter(Path.ChangeExtension(this.FilePath, ".html"), false))
				{
					writer.WriteLine(this.Html);
				}
			}
			catch (Exception e)
			{
				// Errors from loading, extracting, building or writing are registered here and not
				// rethrown, so callers never see them.
				ExceptionHandler.RegisterError("The HTML structure and/or file for Costed BOM related XML data could not be created.", true, e);
				return;
			}
		}

		private void Extract()
		{
			IEnumerable<XElement> cells =
				from el in XDocument.Load(this.FilePath).Descendants("Cell") select el;

			// Rows are numbered from 1, and a new row starts at each cell whose ColumnUid is
			// RowNo. So a cell before the first RowNo cell finds no row 0 and throws
			// KeyNotFoundException. A ColumnUid repeated within a row makes Add throw. Because
			// ProcessedData is never cleared, a second Generate on the same instance throws when
			// row 1 is added again. Each of these is caught by Generate.
			int currentRow = 0;

			foreach (XElement cell in cells)
			{
				if (cell.Element("ColumnUid").Value == "RowNo")
				{
					currentRow++;
					this.ProcessedData.Add(currentRow, new Dictionary<string, string>(1));
				}

				this.ProcessedData[currentRow].Add(cell.Element("ColumnUid").Value, cell.Element("Value").Value);
			}
		}

		private void GenerateHtml()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(@"<HTML>");
			sb.AppendLine(@"<HEAD>");
			sb.AppendLine(@"<TITLE>Costed Bill of Materials XML data structure</TITLE>");
			sb.AppendLine(@"<STYLE TYPE=""text/css""> BODY { color:black; background-color:silver; font-family:calibri;arial;tahoma; } </STYLE>");
			sb.AppendLine(@"</HEAD>");
			sb.AppendLine(@"<BODY>");
			sb.AppendLine(@"<TABLE border=""1"" rules=""all"">");
			foreach (int key in this.ProcessedData.Keys)
			{
				// Each row gets its own header line because each row's dictionary holds only the
				// column ids its own cells had.
				var columnNames = this.ProcessedData[key].Keys;
				sb.AppendLine(@"<tr align=""center"" valign=""middle"">");
				foreach (string columnName in columnNames)
				{
					sb.AppendLine(string.Format(@"<td BGCOLOR=""#DFDFDF"">{0}</td>", columnName));
				}

				sb.AppendLine(@"</tr>");

				sb.AppendLine(@"<tr align=""center"" valign=""middle"">");
				foreach (string columnName in columnNames)
				{
					sb.AppendLine(string.Format(@"<td>{0}</td>", this.ProcessedData[key][columnName]));
				}

				sb.AppendLine(@"</tr>");
			}

			sb.AppendLine(@"</TABLE>");
			sb.AppendLine(@"</BODY>");
			sb.AppendLine(@"</HTML>");

			this.Html = sb.ToString();

			this.Html = this.Html.Replace(this.ExpandedRowPrefix, @"- ");
			// The collapsed-row marker, a plus followed by a thin space (U+2009), becomes a plus
			// and an ordinary space.
			this.Html = this.Html.Replace(this.CollapsedRowPrefix, @"+ ");
			// The marker for rows that cannot expand, made only of invisible characters, becomes
			// two ordinary spaces.
			this.Html = this.Html.Replace(this.NotExpandableRowPrefix, @"  ");
		}
	}
}
