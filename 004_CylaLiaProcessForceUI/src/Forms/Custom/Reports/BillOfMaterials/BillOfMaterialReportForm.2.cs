/*
 * Builds and fills the bill of materials report form. InitializeForm stores an initial flag for
 * the form, sets four user data sources to "Y", runs the form resizer, and then starts a thread
 * that grows the form to at least originalXmlWidth by originalXmlHeight.
 * LoadDataFromTemporaryTable reads the filtered rows of a temporary table and converts them into
 * DataTable XML for "bindedData". It then indents each item code by its depth and pushes the rows
 * into the "dataMtx" matrix. The table name comes from FormDataHolder under "temporaryTableUid",
 * keyed by the form's UniqueID, so that resource must be set before loading. LoadDepthComboBox
 * refills a combo box with the levels 1 up to the table's maximum depth.
 */
using SAPbouiCOM;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Tools.FormResizer;
using CylaLia.ProcessForce.UI.Menu;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Forms;
using CylaLia.Core.UI.Attributes;
using System.Threading;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.DI.Database;
using System.Xml.Linq;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Linq;
using CylaLia.Core.Exceptions;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Reports.BillOfMaterials
{
    /// <summary>
    /// The attribute binds this initializer to the form XML and to the form type "DORBEFEN_BOMREP",
    /// with the Free and ProductionOrder licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Reports/BillOfMaterials/DORBEFEN_BillOfMaterialReportForm.xml", new string[] { "DORBEFEN_BOMREP" }, RequiredLicenceType.Free, RequiredLicenceType.ProductionOrder)]
    class BillOfMaterialReportForm : AbstractFormInitializer
    {
        public BillOfMaterialReportForm(Application application)
            : base(application)
        {
        }
        public override void InitializeForm(Form form)
        {
            // Resources are keyed by the form's UniqueID, so each open report form gets its own
            // "guardToCloseParentForm" value, starting at false.
            FormDataHolder.SetResource(form.UniqueID, "guardToCloseParentForm", false);
            (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);


            // All four user data sources start checked with "Y" before the resizer is updated
            // again below.
            form.DataSources.UserDataSources.Item("finisUds").Value = "Y";
            form.DataSources.UserDataSources.Item("itemsUds").Value = "Y";
            form.DataSources.UserDataSources.Item("coproUds").Value = "Y";
            form.DataSources.UserDataSources.Item("scrapUds").Value = "Y";
            (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);


            // The resize runs on a new thread after a 10 ms pause, outside the InitializeForm
            // call. The empty catch swallows any exception there, so a failed resize never
            // surfaces.
            Thread th = new Thread(new ThreadStart(() =>
            {
                try
                {
                    Thread.Sleep(10);
                    form.Freeze(true);

                    // Each dimension is raised only from below. For example, a form 500 wide with
                    // an original width of 700 becomes 700 wide, while a form 900 wide stays 900.
                    int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                    int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                    form.Resize(width, height);
                    form.Freeze(false);
                }
                catch
                {
                }
            }));
            th.Start();
        }

        // Doubles every double quote so the name can sit inside a quoted SQL identifier: a"b
        // becomes a""b. A null name returns null.
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("\"", "\"\"");
        }

        internal static void LoadDataFromTemporaryTable(SAPbouiCOM.Form reportForm, int rowToBeSelected = 1)
        {

            // Freeze is set inside the try and cleared in the finally, so the form is unfrozen
            // even when a query or the XML load fails. Any exception is reported through
            // ExceptionHandler rather than thrown to the caller.
            try
            {
                reportForm.Freeze(true);
                string temporaryTable = FormDataHolder.GetResource(reportForm.UniqueID, "temporaryTableUid");

                int maxLevel = -1;
                using (SAPRecordset sAPRecordset = QueryManager.CreateSAPRecordset() as SAPRecordset)
                {

                    // Only rows with FilterFlag above 0 are shown. Ordering by view_key fixes the
                    // order the rows appear in the matrix.
                    string query = string.Format("SELECT * FROM \"{0}\" WHERE \"FilterFlag\" > 0 ORDER BY \"view_key\"", EscapeIdentifier(temporaryTable));
                    sAPRecordset.DoQuery(query);
                    SAPbouiCOM.DataTable mainDataTable = reportForm.DataSources.DataTables.Item("bindedData");
                    int maxDepth = 0;
                    if (sAPRecordset.RecordCount > 0)
                    {
                        // The rows are read from the recordset's XML, and their fields are taken
                        // by position below. The mapping therefore depends on the temporary
                        // table's column order.
                        var recordsets = XElement.Parse(sAPRecordset.GetAsXML()).Descendants("row").ToList();
                        XElement mainNode = new XElement("DataTable", new XAttribute("Uid", "data"));
                        XElement rows = new XElement("Rows");
                        mainNode.Add(rows);

                        // MAX(depth) covers the whole table, not just the filtered rows, and sets
                        // how many indent strings are built later.
                        string getMax = string.Format("SELECT MAX(\"depth\") as MAX from \"{0}\"", EscapeIdentifier(temporaryTable));
                        using (CTRecordset recordset = QueryManager.CreateSAPRecordset() as SAPRecordset)
                        {
                            recordset.DoQuery(getMax);

                            int.TryParse(recordset.Fields.Item("MAX").Value.ToString(), out maxDepth);
                        }
                        // An empty or unparsable MAX leaves maxDepth at 0 after TryParse, so 30 is
                        // used instead.
                        if (maxDepth == 0)
                        {
                            maxDepth = 30;
                        }
                        foreach (var rec in recordsets)
                        {
                            List<XElement> fields = rec.Descendants().ToList();
                            XElement row = new XElement("Row");

                            XElement cells = new XElement("Cells");
                            {
                                int depth = -1;
                                // When the parse fails, TryParse sets depth to 0, replacing the -1
                                // start value.
                                int.TryParse(fields[3].Value, out depth);
                                if (maxLevel < depth) maxLevel = depth;
                                string discType = "";
                                // A field 27 value of "1" gives "+" and "2" gives "-"; anything
                                // else gives an empty marker. When field 13 is "N", the marker is
                                // blanked whatever field 27 holds.
                                if (fields[27].Value == "1") discType = "+";
                                else if (fields[27].Value == "2") discType = "-";
                                if (fields[13].Value == "N") discType = "";


                                // Each Cell names its target column by ColumnUid, so every one of
                                // these columns must exist in "bindedData" for the load to accept
                                // it.
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Index"), new XElement("Value", discType)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "ItemCode_first"), new XElement("Value", fields[0].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Revision_first"), new XElement("Value", fields[1].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "view_key"), new XElement("Value", fields[2].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "depth"), new XElement("Value", fields[3].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Tbl_ItemType"), new XElement("Value", fields[4].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "LineNum"), new XElement("Value", fields[5].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "ItemCode"), new XElement("Value", fields[6].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Revision"), new XElement("Value", fields[7].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "U_Result"), new XElement("Value", fields[8].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "ItemCode_parent"), new XElement("Value", fields[9].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Revision_parent"), new XElement("Value", fields[10].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Quantity_parent"), new XElement("Value", fields[11].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Quantity_unit"), new XElement("Value", fields[12].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "TreeType_OITT"), new XElement("Value", fields[13].Value)));
                                // Field 14 is not copied; the calculated quantity comes from field
                                // 15.
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Quantity_calc"), new XElement("Value", fields[15].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Quantity_calc_unit"), new XElement("Value", fields[16].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "InvntryUom"), new XElement("Value", fields[17].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "U_WhsCode"), new XElement("Value", fields[18].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Item_Description"), new XElement("Value", fields[19].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Revision_Name"), new XElement("Value", fields[20].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Revision_Status"), new XElement("Value", fields[21].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Revision_Is_Default"), new XElement("Value", fields[22].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "Revision_Is_MRP_Default"), new XElement("Value", fields[23].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "U_Price"), new XElement("Value", fields[24].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "ItmsGrpCod"), new XElement("Value", fields[25].Value)));
                                cells.Add(new XElement("Cell", new XElement("ColumnUid", "ItmsGrpNam"), new XElement("Value", fields[26].Value)));

                                row.Add(cells);

                            }
                            rows.Add(row);
                        }

                        var temp = new XDocument(mainNode);
                        // The UTF-16 declaration goes with the serialized string passed to
                        // LoadSerializedXML. dxs_DataOnly loads row values only, so the columns
                        // come from the existing table definition.
                        temp.Declaration = new XDeclaration("1.0", "UTF-16", null);
                        string xmlString = temp.ToString();

                        mainDataTable.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xmlString);
                    }
                    else
                        mainDataTable.Rows.Clear();

                    // After the loop, tmpStrings[k] holds k spaces for each k from 0 to maxDepth.
                    // For example, maxDepth 3 gives "", " ", "  " and "   ".
                    List<string> tmpStrings = new List<string>();

                    string tmpString = "";
                    tmpStrings.Add(tmpString);
                    for (int i = 1; i <= maxDepth; i++)
                    {
                        tmpString = "";
                        for (int j = 1; j <= i; j++)
                        {
                            tmpString += " ";
                        }
                        tmpStrings.Add(tmpString);
                    }
                    // Each item code gets a \x1c prefix plus depth minus one spaces: depth 1 has
                    // no indent and depth 3 has two spaces. A depth of 0, or one above maxDepth
                    // plus 1, makes the list lookup throw, and the outer catch reports it.
                    for (int i = 0; i < mainDataTable.Rows.Count; i++)
                    {
                        int tmpDepth = mainDataTable.GetValue("depth", i);
                        string tmpDisp = mainDataTable.GetValue("ItemCode", i);
                        mainDataTable.SetValue("ItemCode", i, "\x1c" + tmpStrings[tmpDepth - 1] + tmpDisp);

                        // An empty Index cell gets "\x1c " in place of the empty value.
                        if (string.IsNullOrEmpty(mainDataTable.GetValue("Index", i)))
                        {
                            mainDataTable.SetValue("Index", i, "\x1c ");
                        }
                    }
                    // The matrix is refreshed only after all rows are adjusted, so it shows the
                    // indented codes and the filled Index values.
                    Matrix temMatrix = reportForm.Items.Item("dataMtx").Specific;
                    (temMatrix as SAPbouiCOM.Matrix).LoadFromDataSourceEx(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Always unfreezes, including after an error caught above.
                reportForm.Freeze(false);
            }
        }

        // Clears the combo box and adds one entry per level from 1 to MAX(depth) of the table,
        // using the same text for value and description. An empty table or unparsable MAX leaves
        // maxLevel at 0, so the combo ends up empty.
        internal static void LoadDepthComboBox(SAPbouiCOM.ComboBox depthComboBox, string temporaryTable)
        {
            int maxLevel = 0;

            using (SAPRecordset sAPRecordset = QueryManager.CreateSAPRecordset() as SAPRecordset)
            {
                string getMax = string.Format("SELECT MAX(\"depth\") as MAX from \"{0}\"", EscapeIdentifier(temporaryTable));
                sAPRecordset.DoQuery(getMax);

                int.TryParse(sAPRecordset.Fields.Item("MAX").Value.ToString(), out maxLevel);
            }
            depthComboBox.ExpandType = BoExpandType.et_DescriptionOnly;
            // Values are removed from the last index down to 0, so each removal leaves the lower
            // indices still valid.
            for (int i = depthComboBox.ValidValues.Count - 1; i >= 0; i--)
            {
                depthComboBox.ValidValues.Remove(i, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            // Levels are added as strings, so "1", "2" and so on serve as both value and
            // description.
            for (int i = 1; i <= maxLevel; i++)
            {
                depthComboBox.ValidValues.Add(i.ToString(), i.ToString());

            }
        }
    }
}
