/*
 * Sets up and fills a SAP Business One form that lists rows returned by one of two stored report
 * queries for an item, warehouse and batch, optionally narrowed to a bin. InitializeForm runs
 * first: it makes the "SalApUnLoaded" grid column editable and always leaves the form visible and
 * unfrozen. PopulateResults runs the chosen query into the "Temp" data table and serializes it to
 * XML. It then rewrites the status codes in the POStatus and MOStatus columns as translated text
 * and loads the rows into the "Data" table. The form XML must define the "Temp" and "Data" tables
 * and the "results" grid.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches
{
    /// <summary>
    /// Binds this class to form type "DORBEFEN_OnPorReport", whose layout comes from the given XML
    /// file, and lists the pick-and-pack and manufacturing licence types.
    /// </summary>
    [LoadForm(
       "DORBEFEN_OnPorReport",
       @"UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml",
       new string[] { "DORBEFEN_OnPorReport" },
       RequiredLicenceType.mdPickPack, RequiredLicenceType.mdManufacturing)]
    public class PickOrderBatchSelectorOnPorReportForm : AbstractFormInitializer
    {
        public PickOrderBatchSelectorOnPorReportForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.DataSources.DataTables.Item("Data");
                var gridRes = form.Items.Item("results");
                ((Grid)gridRes.Specific).Columns.Item("SalApUnLoaded").Editable = true;
                // Points the form settings at the "results" grid.
                form.Settings.MatrixUID = "results";
            }
            catch (Exception e)
            {
                // Errors during setup are reported to the user instead of propagating, so the form
                // still opens.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs on both the success and error paths, so the form is never left hidden or
                // frozen by a failed setup.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // A binCode of -1 (the default) selects the warehouse-level query without a bin parameter.
        // Any other value, for example 12, selects "GetOnPorBinReport" and adds binCode = 12
        // alongside batch, itemCode and warehouse.
        internal void PopulateResults(Form form, string itemCode, string warehouse, string batch, int binCode = -1)
        {
            var tempDt = form.DataSources.DataTables.Item("Temp");

            var sqlQuery = new QueryManager();
            if (binCode == -1)
            {
                sqlQuery.CommandText = PickAndPackResourceManager.GetResurce("GetOnPorReport");
            }
            else
            {
                sqlQuery.CommandText = PickAndPackResourceManager.GetResurce("GetOnPorBinReport");
                sqlQuery.AddParameter("binCode", binCode);
            }

            sqlQuery.AddParameter("batch", batch);
            sqlQuery.AddParameter("itemCode", itemCode);
            sqlQuery.AddParameter("warehouse", warehouse);

            // The query fills "Temp" rather than "Data", so the status codes can be rewritten
            // before anything reaches the displayed table.
            tempDt.ExecuteQuery(sqlQuery.GetPreparedSQL());

            var dt = form.DataSources.DataTables.Item("Data");
            // dxs_DataOnly exports only the rows, not the column definitions, so "Data" must
            // already have columns matching the query output.
            string serializedDataTable = tempDt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);

            var resultXML = System.Xml.Linq.XElement.Parse(serializedDataTable);

            // Each pass picks the Cell elements for one column and one raw code, then replaces
            // their Value with a translation. For example, a POStatus cell holding "O" gets the
            // text of DORBEFEN_PickStatusO. ToList materializes the matches before they are
            // changed, and codes with no pass keep their raw value.
            resultXML
                .Descendants("Cell")
                .Where(x => x.Element("ColumnUid").Value == "POStatus" && x.Element("Value").Value == "O")
                .Select(q => q.Element("Value"))
                .ToList()
                .ForEach(x => x.Value = Translation.GetTranslatedMessage("DORBEFEN_PickStatusO"));

            resultXML
                .Descendants("Cell")
                .Where(x => x.Element("ColumnUid").Value == "POStatus" && x.Element("Value").Value == "S")
                .Select(q => q.Element("Value"))
                .ToList()
                .ForEach(x => x.Value = Translation.GetTranslatedMessage("DORBEFEN_PickStatusS"));

            resultXML
                .Descendants("Cell")
                .Where(x => x.Element("ColumnUid").Value == "POStatus" && x.Element("Value").Value == "C")
                .Select(q => q.Element("Value"))
                .ToList()
                .ForEach(x => x.Value = Translation.GetTranslatedMessage("DORBEFEN_PickStatusC"));

            // The same rewrite for manufacturing status codes NS, SC, RL, ST, FI and CL, each
            // mapped to its CT_ManufacturingOrderStatus translation key.
            resultXML
                .Descendants("Cell")
                .Where(x => x.Element("ColumnUid").Value == "MOStatus" && x.Element("Value").Value == "NS")
                .Select(q => q.Element("Value"))
                .ToList()
                .ForEach(x => x.Value = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));

            resultXML
                .Descendants("Cell")
                .Where(x => x.Element("ColumnUid").Value == "MOStatus" && x.Element("Value").Value == "SC")
                .Select(q => q.Element("Value"))
                .ToList()
                .ForEach(x => x.Value = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));

            resultXML
                .Descendants("Cell")
                .Where(x => x.Element("ColumnUid").Value == "MOStatus" && x.Element("Value").Value == "RL")
                .Select(q => q.Element("Value"))
                .ToList()
                .ForEach(x => x.Value = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));

            resultXML
                .Descendants("Cell")
                .Where(x => x.Element("ColumnUid").Value == "MOStatus" && x.Element("Value").Value == "ST")
                .Select(q => q.Element("Value"))
                .ToList()
                .ForEach(x => x.Value = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));

            resultXML
                .Descendants("Cell")
                .Where(x => x.Element("ColumnUid").Value == "MOStatus" && x.Element("Value").Value == "FI")
                .Select(q => q.Element("Value"))
                .ToList()
                .ForEach(x => x.Value = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));

            resultXML
                .Descendants("Cell")
                .Where(x => x.Element("ColumnUid").Value == "MOStatus" && x.Element("Value").Value == "CL")
                .Select(q => q.Element("Value"))
                .ToList()
                .ForEach(x => x.Value = Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));

            serializedDataTable = resultXML.ToString();

            // Replaces the rows of "Data" with the rewritten XML.
            dt.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, serializedDataTable);
        }

    }
}
