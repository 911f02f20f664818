/*
 * Shows the pick order batch report form and fills it with report rows for one item, warehouse and
 * batch, with an optional bin. InitializeForm sets "results" as the form's matrix and, on both
 * success and failure, shows the form and unfreezes it. PopulateResults runs one of two stored
 * queries into the "Temp" data table. It serializes that data to XML, rewrites the POStatus and
 * MOStatus codes as translated text, and loads the result into the "Data" table. "Temp" is only a
 * staging table, so "Data" never receives the raw codes.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CylaLia.Core.UI.Attributes;
using SAPb = SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Helpers;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.ProcessForce.Models.PickAndPack;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches
{
    /// <summary>
    /// The attribute ties the class to its XML form definition, one string identifier and two
    /// licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml", new string[] { "DORBEFEN_OnPorReport" },
                RequiredLicenceType.SAPForBusinessOneHANA, RequiredLicenceType.SAPForBusinessOne)]
    public class PickOrderBatchSelectorOnPorReportForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public PickOrderBatchSelectorOnPorReportForm(SAPb.Application application)
            : base(application)
        {
        }

        // Looks up the "Data" table and the "results" grid, then sets "results" as the form's
        // matrix UID.
        public override void InitializeForm(SAPb.Form form)
        {
            try
            {
                var dataTable = form.DataSources.DataTables.Item("Data");
                var item = form.Items.Item("results");
                SAPb.Grid grid = item.Specific;
                form.Settings.MatrixUID = "results";
            }
            catch (Exception e)
            {
                // The error is registered and displayed, and the finally block still shows the
                // form.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs on both paths, so a failed setup never leaves the form hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // A binCode of -1, the default, selects the "GetOnPorReport" query with no binCode
        // parameter. Any other value selects "GetOnPorBinReport" and adds binCode. For example,
        // PopulateResults(form, "A1", "01", "B7") runs the first query with only batch, itemCode
        // and warehouse.
        internal void PopulateResults(SAPb.Form form, string itemCode, string warehouse, string batch, int binCode = -1)
        {
            var tempResultsTable = form.DataSources.DataTables.Item("Temp");
            var qm = new QueryManager();
            if (binCode == -1)
            {
                qm.CommandText = PickAndPackResourceManager.GetResurce("GetOnPorReport");
            }
            else
            {
                qm.CommandText = PickAndPackResourceManager.GetResurce("GetOnPorBinReport");
                qm.AddParameter("binCode", binCode);
            }
            // These three parameters are added on both branches.
            qm.AddParameter("batch", batch);
            qm.AddParameter("itemCode", itemCode);
            qm.AddParameter("warehouse", warehouse);
            // The query fills "Temp" rather than "Data", so the codes can be rewritten before
            // anything reaches "Data".
            tempResultsTable.ExecuteQuery(qm.GetPreparedSQL());
            var resultsDataTable = form.DataSources.DataTables.Item("Data");

            // dxs_DataOnly serializes rows and cells without column definitions. Each Cell element
            // carries a ColumnUid and a Value.
            string xml = tempResultsTable.SerializeAsXML(global::SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly);
            XElement doc = XElement.Parse(xml);
            // Each pass picks the Value elements of cells whose column is POStatus and whose value
            // equals one code, collects them with ToList, then sets their text from a translation
            // key. Cells holding any other code keep their text.
            doc.Descendants("Cell").Where(x => x.Element("ColumnUid").Value == "POStatus" && x.Element("Value").Value == "O").Select(q => q.Element("Value")).ToList().ForEach(x =>
            {
                x.Value = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickStatusO");
            });
            doc.Descendants("Cell").Where(x => x.Element("ColumnUid").Value == "POStatus" && x.Element("Value").Value == "S").Select(q => q.Element("Value")).ToList().ForEach(x =>
            {
                x.Value = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickStatusS");
            });
            doc.Descendants("Cell").Where(x => x.Element("ColumnUid").Value == "POStatus" && x.Element("Value").Value == "C").Select(q => q.Element("Value")).ToList().ForEach(x =>
            {
                x.Value = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickStatusC");
            });
            // The MOStatus column gets the same treatment for six codes, each mapped to its own
            // CT_ManufacturingOrderStatus key.
            doc.Descendants("Cell").Where(x => x.Element("ColumnUid").Value == "MOStatus" && x.Element("Value").Value == "NS").Select(q => q.Element("Value")).ToList().ForEach(x =>
            {
                x.Value = Core.Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS");
            }); doc.Descendants("Cell").Where(x => x.Element("ColumnUid").Value == "MOStatus" && x.Element("Value").Value == "SC").Select(q => q.Element("Value")).ToList().ForEach(x =>
            {
                x.Value = Core.Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC");
            }); doc.Descendants("Cell").Where(x => x.Element("ColumnUid").Value == "MOStatus" && x.Element("Value").Value == "RL").Select(q => q.Element("Value")).ToList().ForEach(x =>
            {
                x.Value = Core.Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL");
            }); doc.Descendants("Cell").Where(x => x.Element("ColumnUid").Value == "MOStatus" && x.Element("Value").Value == "ST").Select(q => q.Element("Value")).ToList().ForEach(x =>
            {
                x.Value = Core.Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST");
            }); doc.Descendants("Cell").Where(x => x.Element("ColumnUid").Value == "MOStatus" && x.Element("Value").Value == "FI").Select(q => q.Element("Value")).ToList().ForEach(x =>
            {
                x.Value = Core.Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI");
            }); doc.Descendants("Cell").Where(x => x.Element("ColumnUid").Value == "MOStatus" && x.Element("Value").Value == "CL").Select(q =>q.Element("Value")).ToList().ForEach(x =>
            {
                x.Value = Core.Translations.Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL");
            });
            // The edited XML replaces the original string and carries the translated values.
            xml = doc.ToString();
            // Only data is loaded, so the rows fill whatever columns "Data" already defines.
            resultsDataTable.LoadSerializedXML(global::SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, xml);
        }
    }
}
