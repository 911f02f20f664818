/*
 * Builds the semi-product creation report. The constructor stores a SQL statement, and
 * InitializeForm runs it and copies the rows into the form's Data table. The query reads
 * @DORBEFEN_OMOR documents whose DocEntry is in ListOfDocEntrys, adding the item name from OITM
 * and the revision description.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
  using CylaLia.Core.DI.Database;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;

  using SAPbouiCOM;

  using PostSharp.Patterns.Diagnostics;

  [LoadForm("DORBEFEN_SemiRpt", @"UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.Manufacturing_Resource_Planning)]
  [Log(AttributePriority = 2)]
  internal partial class SemiProductCreationReportForm : AbstractFormInitializer
  {
    public SemiProductCreationReportForm(Application application) : base(application)
    {
      query = "select\r\n" +
              "t0.\"DocEntry\",t0.\"DocNum\",t0.\"U_ItemCode\",t1.\"ItemName\",t0.\"U_Revision\",t2.\"U_Description\" ,t0.\"U_Quantity\",t0.\"U_RequiredDate\"\r\n" +
              "\r\n" +
              " from \"@DORBEFEN_OMOR\" t0 \r\n" +
              " inner join oitm t1 on t0.\"U_ItemCode\"=t1.\"ItemCode\"\r\n" +
              " inner join \"@DORBEFEN_IDT1\" t2 on t0.\"U_Revision\"=t2.\"U_Code\" and T0.\"U_ItemCode\"=t2.\"U_ParentItemCode\"\r\n" +
              " where t0.\"DocEntry\" in (@List)\r\n";
    }

    public override void InitializeForm(Form form)
    {
      try
      {
        var dataTable = form.DataSources.DataTables.Add("Query");
        QueryManager query4Data = new QueryManager {CommandText = query};

        // GenerateSqlInStatment turns ListOfDocEntrys into the text that replaces @List before the
        // query runs.
        query4Data.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));
        var Query = query4Data.GetPreparedSQL();

        dataTable.ExecuteQuery(Query);

        // Only the row data is serialized, so the Data table defined in the XML layout must
        // already have matching columns.
        string xmlData = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
        form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xmlData);
      }
      finally
      {
        // This runs even when the query throws, so the form is still unfrozen and shown.
        form.Freeze(false);
        form.Visible = true;
      }
    }
  }
}
