/*
 * Shows a report of manufacturing orders whose DocEntry values are in ListOfDocEntrys. The
 * constructor stores a SQL query that joins each order header with its item name and revision
 * description. On initialization, the query's @List placeholder is filled through QueryManager and
 * the query runs into a new "Query" data table. Its rows are then copied as data-only XML into the
 * form's "Data" table. The finally block unfreezes and shows the form even on failure.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Queries.TechnologyQueries;
using SAPbouiCOM;
using System;

using System.Linq;
using System.Xml.Xsl;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
	[LoadForm("UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml",
				   new[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Standard)]
	class SemiProductCreationReportForm : AbstractFormInitializer
	{
		public SemiProductCreationReportForm(SAPbouiCOM.Application application) : base(application)
		{
		
			
			// Inner joins leave out any order whose item or revision row has no match. The
			// revision is matched on both U_Code and parent item code.
			query = @"select
t0.""DocEntry"",t0.""DocNum"",t0.""U_ItemCode"",t1.""ItemName"",t0.""U_Revision"",t2.""U_Description"" ,t0.""U_Quantity"",t0.""U_RequiredDate""

 from ""@DORBEFEN_OMOR"" t0 
 inner join oitm t1 on t0.""U_ItemCode""=t1.""ItemCode""
 inner join ""@DORBEFEN_IDT1"" t2 on t0.""U_Revision""=t2.""U_Code"" and T0.""U_ItemCode""=t2.""U_ParentItemCode""
 where t0.""DocEntry"" in (@List)
";

		}


		public override void InitializeForm(Form form)
		{
			try
			{
				DataTable items = form.DataSources.DataTables.Add("Query");
				QueryManager qm = new QueryManager();
				qm.CommandText = query;
				// GenerateSqlInStatment turns ListOfDocEntrys into the text that replaces @List
				// inside the IN clause.
				qm.AddParameter("List", QueryManager.GenerateSqlInStatment<int>(ListOfDocEntrys));
				string queryCommand = qm.GetPreparedSQL();
				items.ExecuteQuery(queryCommand);
				// Only data is serialized, not column definitions, so the "Data" table's columns
				// have to match the query's column names for the load to fill them.
				String s = items.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
				form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, s);
			}
			finally
			{
				form.Freeze(false);
				form.Visible = true;
			}
		}
	}
}
