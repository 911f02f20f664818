/*
 * Builds a report of the selected production orders. The constructor stores a query with an @List
 * placeholder. Initialization fills that placeholder with an IN list built from ListOfDocEntrys,
 * runs the query into a temporary data table, and copies the rows into the form's "Data" table.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.DI.Database.Helpers;
namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm(formType: "DORBEFEN_SemiRpt", xmlFileName: "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", LicenceIdsRequired: new string[] { "DORBEFEN_SEMI_CREA_RPT", "3" })]

	class SemiProductCreationReportForm : AbstractFormInitializer
    {

		public SemiProductCreationReportForm(SAPbouiCOM.Application application) : base(application)
		{
			// Inner joins drop any order whose item has no oitm row, or whose revision has no
			// @DORBEFEN_IDT1 row for the same parent item.
			query = @"select
t0.""DocEntry"",t0.""DocNum"",t0.""U_ItemCode"",t1.""ItemName"",t0.""U_Revision"",t2.""U_Description"" ,t0.""U_Quantity"",t0.""U_RequiredDate""

 from ""@DORBEFEN_OMOR"" t0 
 inner join oitm t1 on t0.""U_ItemCode""=t1.""ItemCode""
 inner join ""@DORBEFEN_IDT1"" t2 on t0.""U_Revision""=t2.""U_Code"" and T0.""U_ItemCode""=t2.""U_ParentItemCode""
 where t0.""DocEntry"" in (@List)
";
		}
		[Log(AttributeExclude = true)]
		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			string sqlQueryString;
			try
			{
				var dataTable = form.DataSources.DataTables.Add("Query");
				var queryManager = new QueryManager { CommandText = query };
				// The generated IN list replaces @List, so only orders whose DocEntry is in
				// ListOfDocEntrys are returned.
				queryManager.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));
				sqlQueryString = queryManager.GetPreparedSQL();
				dataTable.ExecuteQuery(sqlQueryString);

				// Only data is serialized, so the columns of "Data" in the form XML must match the
				// query's column list.
				var tableSerialized = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
				form.DataSources.DataTables.Item("Data").LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, tableSerialized);
			}
			finally
			{
				// Done in finally, so the form is unfrozen and shown even if the query or load
				// fails.
				form.Freeze(false);
				form.Visible = true;
			}
		}

	}
}
