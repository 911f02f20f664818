/*
 * Fills the semi-product creation report with one row per document entry in ListOfDocEntrys. The
 * constructor stores a SQL template, InitializeForm substitutes the entries and runs it in a
 * scratch table, then copies the rows into the layout's "Data" table.
 */
using System.Runtime.CompilerServices;
using PostSharp.Patterns.Diagnostics;

#pragma warning disable

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
  using CylaLia.Core.DI.Database;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  using SAPbouiCOM;

  /// <summary>
  /// Binds this form to its XML layout and the "DORBEFEN_SEMI_CREA_RPT" entry, and requires the
  /// SemiCoproductReport licence.
  /// </summary>
  [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.SemiCoproductReport, RequiredLicenceType.None)]
  internal class SemiProductCreationReportForm : AbstractFormInitializer
  {
    /// <inheritdoc />
    public SemiProductCreationReportForm(Application application) : base(application)

    {
      // Inner joins drop any document whose item or revision has no match in OITM or
      // @DORBEFEN_IDT1. @List stays a placeholder until InitializeForm fills it.
      query = @"select
t0.""DocEntry"",t0.""DocNum"",t0.""U_ItemCode"",t1.""ItemName"",t0.""U_Revision"",t2.""U_Description"" ,t0.""U_Quantity"",t0.""U_RequiredDate""

 from ""@DORBEFEN_OMOR"" t0 
 inner join oitm t1 on t0.""U_ItemCode""=t1.""ItemCode""
 inner join ""@DORBEFEN_IDT1"" t2 on t0.""U_Revision""=t2.""U_Code"" and T0.""U_ItemCode""=t2.""U_ParentItemCode""
 where t0.""DocEntry"" in (@List)
";
    }

    /// <inheritdoc />
    public override void InitializeForm(Form form)
    {
    #pragma warning restore
        try
        {
          // The "Query" table only runs the SQL, and its rows are later copied to "Data".
          DataTable Data = form.DataSources.DataTables.Add("Query");

          QueryManager queryManager = new QueryManager();
          queryManager.CommandText =  query;
          // The IN list is built from ListOfDocEntrys.
          queryManager.AddParameter("List", QueryManager.GenerateSqlInStatment<int>(this.ListOfDocEntrys));
          string sql = queryManager.GetPreparedSQL();
          Data.ExecuteQuery(sql);
          // Only data, not column definitions, is serialized, so the bound "Data" table keeps its
          // own structure.
          string valuesTable = Data.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
          form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, valuesTable);

        }
        finally
        {
          // Unfreezes and shows the form even if the query fails.
          form.Freeze(false);
          form.Visible = true;
        }
    }
  }
}
