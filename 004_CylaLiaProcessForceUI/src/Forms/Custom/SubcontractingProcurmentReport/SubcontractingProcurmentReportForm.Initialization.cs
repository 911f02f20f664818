/*
 * Builds a report of the documents linked to one DocEntry and shows it in the form's grid. The
 * constructor stores a six-branch UNION ALL query in query. InitializeForm binds the DocEntry
 * value into that query through QueryManager and runs it into a temporary "Query" data table. It
 * then copies the rows as data-only XML into the form's "Data" table and sets the grid's ObjType
 * column to show descriptions. On every exit the form is unfrozen and made visible, and the
 * temporary table is released.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using System;
using System.Data;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingProcurmentReport
{
    [CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/SubcontractingProcurmentReport/SubcontractingProcurmentReportForm.xml", new string[] { "DORBEFEN_SUBCRpt", "3" }, CylaLia.Core.UI.Attributes.RequiredLicenceType.SubContracting, CylaLia.Core.UI.Attributes.RequiredLicenceType.Base)]

    internal partial class SubcontractingProcurmentReportForm : AbstractFormInitializer {
        // UNION ALL needs every branch to return the same thirteen columns in the same order, so
        // branches without resource or operation data fill those slots with empty strings and a 0
        // sequence.
        public SubcontractingProcurmentReportForm(Application application) : base(application) {
            // The first two branches take POR1 and PRQ1 lines with U_ItemType 'RS', join them to
            // @DORBEFEN_MOR16 by U_DocEntry and U_LineNum, and then join @DORBEFEN_MOR12 by
            // routing and operation codes; the PRQ1 branch takes its partner from the line's
            // VendorNum rather than a header CardCode. The next two branches take 'IT' lines of
            // the same tables, and the last two take PDN1 and RPD1 lines matched only on
            // U_DocEntry; because these are inner joins, a line with no match in any joined table
            // is dropped.
            query = "select t0.\"DocEntry\",t3.\"ObjType\",t3.\"CardCode\",t10.\"CardName\", t3.\"DocNum\",t0.\"ItemCode\" ,t6.\"ItemName\",t0.\"ShipDate\",t1.\"U_RscCode\" ,t4.\"U_RscName\",t2.\"U_OprCode\" ,t5.\"U_OprName\" ,t2.\"U_OprSequence\"" +
                "\r\n from POR1 t0\r\ninner Join \"@DORBEFEN_MOR16\" t1 on T0.\"U_DocEntry\"=T1.\"DocEntry\" and t1.\"U_LineNum\"=T0.\"U_LineNum\" and T0.\"U_ItemType\"=\'RS\'\r\ninner join \"@DORBEFEN_MOR12\" t2 on t1.\"DocEntry\"=t2.\"DocEntry\" and t1.\"U_RtgCode\"=t2.\"U_RtgCode\" and t1.\"U_OprCode\"=t2.\"U_OprCode\" and t1.\"U_RtgOprCode\"=t2.\"U_RtgOprCode\"" +
                "\r\ninner join OPOR t3 on t0.\"DocEntry\"=t3.\"DocEntry\"\r\ninner join \"@DORBEFEN_ORSC\" t4 on t1.\"U_RscCode\"=t4.\"U_RscCode\"\r\ninner join \"@DORBEFEN_OOPR\" t5 on t2.\"U_OprCode\"=t5.\"U_OprCode\"\r\ninner join oitm t6 on t0.\"ItemCode\"=t6.\"ItemCode\"" +
                "\r\ninner join ocrd t10 on t3.\"CardCode\"=t10.\"CardCode\"\r\nwhere t1.\"DocEntry\"=@DocEntry\r\n\r\nunion all\r\nselect t0.\"DocEntry\",t3.\"ObjType\",t10.\"CardCode\",t10.\"CardName\", t3.\"DocNum\",t0.\"ItemCode\" ,t6.\"ItemName\",t0.\"ShipDate\",t1.\"U_RscCode\" ,t4.\"U_RscName\",t2.\"U_OprCode\" ,t5.\"U_OprName\" ,t2.\"U_OprSequence\"" +
                "\r\n from PRQ1 t0\r\ninner Join \"@DORBEFEN_MOR16\" t1 on T0.\"U_DocEntry\"=T1.\"DocEntry\" and t1.\"U_LineNum\"=T0.\"U_LineNum\" and T0.\"U_ItemType\"=\'RS\'\r\ninner join \"@DORBEFEN_MOR12\" t2 on t1.\"DocEntry\"=t2.\"DocEntry\" and t1.\"U_RtgCode\"=t2.\"U_RtgCode\" and t1.\"U_OprCode\"=t2.\"U_OprCode\" and t1.\"U_RtgOprCode\"=t2.\"U_RtgOprCode\"" +
                "\r\ninner join OPRQ t3 on t0.\"DocEntry\"=t3.\"DocEntry\"\r\ninner join \"@DORBEFEN_ORSC\" t4 on t1.\"U_RscCode\"=t4.\"U_RscCode\"\r\ninner join \"@DORBEFEN_OOPR\" t5 on t2.\"U_OprCode\"=t5.\"U_OprCode\"\r\ninner join ocrd t10 on t0.\"VendorNum\"=t10.\"CardCode\"" +
                "\r\ninner join oitm t6 on t0.\"ItemCode\"=t6.\"ItemCode\"\r\nwhere t1.\"DocEntry\"=@DocEntry\r\nunion all\r\nselect t0.\"DocEntry\",t3.\"ObjType\",t3.\"CardCode\",t10.\"CardName\", t3.\"DocNum\",t0.\"ItemCode\" ,t6.\"ItemName\",t0.\"ShipDate\",\'\' ,\'\',\'\',\'\' ,0" +
                "\r\n from POR1 t0\r\n inner join opor t3 on t0.\"DocEntry\"=t3.\"DocEntry\" " +
                "\r\ninner join oitm t6 on t0.\"ItemCode\"=t6.\"ItemCode\"\r\ninner join ocrd t10 on t3.\"CardCode\"=t10.\"CardCode\"\r\nwhere t0.\"U_DocEntry\"=@DocEntry and   T0.\"U_ItemType\"=\'IT\'\r\nunion all\r\nselect t0.\"DocEntry\",t3.\"ObjType\",t10.\"CardCode\",t10.\"CardName\", t3.\"DocNum\",t0.\"ItemCode\" ,t6.\"ItemName\",t0.\"ShipDate\",\'\' ,\'\',\'\',\'\' ,0" +
                "\r\n from PRQ1 t0\r\n inner join OPRQ t3 on t0.\"DocEntry\"=t3.\"DocEntry\" " +
                "\r\ninner join oitm t6 on t0.\"ItemCode\"=t6.\"ItemCode\"\r\ninner join ocrd t10 on t0.\"VendorNum\"=t10.\"CardCode\"\r\nwhere t0.\"U_DocEntry\"=@DocEntry and   T0.\"U_ItemType\"=\'IT\'\r\nunion all\r\nselect t0.\"DocEntry\",t0.\"ObjType\",t1.\"CardCode\",t1.\"CardName\", t1.\"DocNum\",t0.\"ItemCode\" ," +
                "\r\nt0.\"Dscription\",t0.\"ShipDate\",\'\' ,\'\',\'\' ,\'\' , 0" +
                "\r\nfrom \"PDN1\" t0" +
                "\r\ninner join \"OPDN\" t1 on t1.\"DocEntry\" = t0.\"DocEntry\"\r\nwhere t0.\"U_DocEntry\"=@DocEntry\r\nunion all" +
                "\r\nselect t0.\"DocEntry\",t0.\"ObjType\",t1.\"CardCode\",t1.\"CardName\", t1.\"DocNum\",t0.\"ItemCode\" ," +
                "\r\nt0.\"Dscription\",t0.\"ShipDate\",\'\' ,\'\',\'\' ,\'\' , 0" +
                "\r\nfrom \"RPD1\" t0" +
                "\r\ninner join \"ORPD\" t1 on t1.\"DocEntry\" = t0.\"DocEntry\"\r\nwhere t0.\"U_DocEntry\"=@DocEntry\r\n";
        }

        public override void InitializeForm(Form form) {
            // Declared outside the try so that finally can release it even when a later step
            // throws.
            SAPbouiCOM.DataTable dataTable = null;
            try {
                API.Tools.ItemUtils.SubContracting.GetProcurmentDocumentType(string.Empty);
                dataTable = form.DataSources.DataTables.Add("Query");
                var qm = new QueryManager { CommandText = query };
                // The @DocEntry placeholder appears in all six branches and is bound here from the
                // form's DocEntry; the data table executes the prepared SQL string.
                qm.AddParameter("DocEntry", DocEntry);
                var sql = qm.GetPreparedSQL();
                dataTable.ExecuteQuery(sql);
                // An empty result returns early, and finally still unfreezes and shows the form
                // with its grid left empty.
                if (dataTable.Rows.Count == 0) {
                    return;
                }

                // Only the first row is checked, and a blank or "0" DocEntry there is treated as
                // no data, so nothing is loaded into the grid.
                var docEntry = dataTable.GetValue("DocEntry",0).ToString();
                if (string.IsNullOrEmpty(docEntry)|| docEntry=="0") {
                    return;
                }
                // Serializing data only keeps the column definitions of the form's own "Data"
                // table; only the rows are copied into it.
                string xmlDataFile = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xmlDataFile);
                var item = form.Items.Item("Rpt");
                var specificItem = item.Specific as SAPbouiCOM.Grid;
                var columns = specificItem.Columns;
                var column = columns.Item("ObjType");
                // The cast through object gives the grid column its combo-box interface, and
                // description display makes ObjType show its description instead of the raw value.
                var colSpe = (object)column as ComboBoxColumn;
                colSpe.DisplayType = BoComboDisplayType.cdt_Description;
                // The grid COM wrappers are released only when the method gets this far; the
                // data table is released in finally.
                Memory.ReleaseComObject(new object[] { colSpe, column, columns, specificItem, item });
            } finally {
                // Runs on every exit, including the early returns, so the form is left unfrozen
                // and visible.
                form.Freeze(false);
                form.Visible = true;
                if (dataTable != null) {
                    Memory.ReleaseComObject(new object[] { dataTable });
                }
            }
        }
    }
}
