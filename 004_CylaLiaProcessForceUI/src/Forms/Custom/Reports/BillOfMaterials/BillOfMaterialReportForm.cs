/*
 * Fills and sizes a bill-of-materials report form. InitializeForm prepares a freshly loaded form:
 * it sets a form-level resource and four user data sources, runs the shared form resizer, and then
 * enlarges the form on a background thread so it is not smaller than its stored original size.
 * LoadDataFromTemporaryTable reads the flagged rows of a temporary table whose name was stored for
 * the form under "temporaryTableUid". It reshapes those rows into the serialized XML format of the
 * "bindedData" data table, indents item codes by depth and reloads the "dataMtx" matrix from it.
 * LoadDepthComboBox fills a combo box with the depth levels of such a table, and every query here
 * builds its quoted table name through EscapeIdentifier.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Linq;
using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using Column = SAPbouiCOM.Column;
using ComboBox = SAPbouiCOM.ComboBox;
using DataTable = SAPbouiCOM.DataTable;
using Form = SAPbouiCOM.Form;
using IApplication = SAPbouiCOM.IApplication;
using Item = SAPbouiCOM.Item;
using Matrix = SAPbouiCOM.Matrix;
using Thread = System.Threading.Thread;

#endregion

namespace CylaLia.ProcessForce.UI.Forms.Custom.Reports.BillOfMaterials
{
    /// <summary>
    /// The attribute ties the form type "DORBEFEN_BOMREP" to its XML definition file and names the
    /// licence types listed for it.
    /// </summary>
    [LoadForm("DORBEFEN_BOMREP", "UI/Forms/Custom/Reports/BillOfMaterials/DORBEFEN_BillOfMaterialReportForm.xml", new[] {"DORBEFEN_BOMREP"},
        RequiredLicenceType.Reporting, RequiredLicenceType.Standard)]
    internal class BillOfMaterialReportForm : AbstractFormInitializer
    {
        // Passes the application object to the base initializer; no state of its own is set up
        // here.
        public BillOfMaterialReportForm(
            Application application) : base(application)
        {
        }

        // Runs once per loaded form; the resize on the worker thread below may still be pending
        // when this method returns.
        public override void InitializeForm(Form form)
        {
            try
            {
                // The local copy is what the lambda below captures, so the thread works on this
                // same form object.
                var reportForm = form;

                // Stored per form through FormDataHolder, keyed by the form's UniqueID, the same
                // store LoadDataFromTemporaryTable reads the temporary table name from.
                FormDataHolder.SetResource(reportForm.UniqueID, "guardToCloseParentForm", false);

                (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(reportForm);
                
                // The four user data sources "finisUds", "itemsUds", "coproUds" and "scrapUds" all
                // start at "Y" on a new form, before the resizer runs a second time.
                reportForm.DataSources.UserDataSources.Item("finisUds").Value = "Y";
                reportForm.DataSources.UserDataSources.Item("itemsUds").Value = "Y";
                reportForm.DataSources.UserDataSources.Item("coproUds").Value = "Y";
                reportForm.DataSources.UserDataSources.Item("scrapUds").Value = "Y";
                
                // form will be resized only from thread
                (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(reportForm);

                // Thread - workaround for problem with AV / AL in Size X
                new Thread(() =>
                {
                    // Any exception on the worker thread is swallowed by the empty catch, so a
                    // failed resize leaves the form at its current size without an error.
                    try
                    {
                        // A short pause before resizing; from here on the thread runs
                        // independently of InitializeForm.
                        Thread.Sleep(10);

                        // Freezing keeps the form from redrawing during the resize; the inner
                        // finally unfreezes it even if Resize throws.
                        reportForm.Freeze(true);

                        try
                        {
                            // Each dimension only grows: with originalXmlHeight 400, a form height
                            // of 300 becomes 400, while a height of 500 stays 500.
                            var height = reportForm.Height < originalXmlHeight ? originalXmlHeight : reportForm.Height;
                            var width = reportForm.Width < originalXmlWidth ? originalXmlWidth : reportForm.Width;
                            reportForm.Resize(width, height);
                        }
                        finally
                        {
                            reportForm.Freeze(false);
                        }
                    }
                    catch
                    {
                    }
                }).Start();
            }
            catch (Exception ex)
            {
              // Rethrows with the original stack trace, so callers see the exception unchanged.
              throw;
            }
        }

        // rowToBeSelected is accepted but the body never reads it.
        internal static void LoadDataFromTemporaryTable(Form reportForm, int rowToBeSelected = 1)
        {
            try
            {
                // The form stays frozen for the whole load; the finally block unfreezes it on
                // every exit, including the early return when the user declines a large result.
                reportForm.Freeze(true);

                // The table name must have been stored for this form beforehand; it is escaped
                // before being placed in the queries.
                string temporaryTable = FormDataHolder.GetResource(reportForm.UniqueID, "temporaryTableUid");
                var totalDepth = -1;


                // Only rows with FilterFlag above zero are loaded, ordered by view_key, so the
                // matrix shows them in that key order.
                using (var recordSet = QueryManager.CreateSAPRecordset(string.Empty))
                {
                    var query = $"SELECT * FROM \"{EscapeIdentifier(temporaryTable)}\" WHERE \"FilterFlag\" > 0 ORDER BY \"view_key\"";
                    
                    recordSet.DoQuery(query);

                    var dataTable = reportForm.DataSources.DataTables.Item("bindedData");
                    var totalDepthChars = 0;

                    // With no rows the data table is cleared, totalDepthChars stays 0 and the
                    // padding list holds only the empty string, so the indentation loop below has
                    // nothing to do.
                    if (recordSet.RecordCount > 0)
                    {
                        if (recordSet.RecordCount > 10_000)
                        {
                            // Above 10,000 rows the user is asked to confirm; any answer other
                            // than the first button leaves the data table and matrix as they were.
                            if (((IApplication) ConnectionHolder.Application).MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResultsOver10000"),
                                    2,
                                    Translation.GetTranslatedMessage("Yes"),
                                    Translation.GetTranslatedMessage("No"),
                                    "") != 1)
                            {
                                return;
                            }
                        }

                        // The whole recordset is taken as XML and walked row by row, rather than
                        // reading fields through the recordset cursor.
                        var recordSetRoot = XElement.Parse(recordSet.GetAsXML());
                        var rows = recordSetRoot.Descendants("row").ToList();

                        // Builds the Rows/Row/Cells/ColumnUid/Value layout that LoadSerializedXML
                        // reads.
                        var destinationDataTableRoot = new XElement("DataTable", new XAttribute("Uid", "data"));
                        var rowEntities = new XElement("Rows");

                        destinationDataTableRoot.Add(rowEntities);

                        // get total depth
                        {
                            // MAX is taken over the whole table, not only the flagged rows, so the
                            // padding list covers every depth the table holds.
                            var totalDepthQuery = $"SELECT MAX(\"depth\") as MAX from \"{EscapeIdentifier(temporaryTable)}\"";
                            using (var recordSet2 = QueryManager.CreateSAPRecordset(string.Empty))
                            {
                                recordSet2.DoQuery(totalDepthQuery);
                                // If the value does not parse, TryParse leaves totalDepthChars at
                                // 0.
                                int.TryParse(recordSet2.Fields.Item("MAX").Value.ToString(), out totalDepthChars);
                            }

                            // A zero or unparsable maximum falls back to 30, giving padding
                            // entries of up to 30 spaces.
                            if (totalDepthChars == 0)
                            {
                                totalDepthChars = 30;
                            }
                        }

                        foreach (var fe in rows)
                        {
                            // Fields are read by position, so the indexes used below must match
                            // the column order of the SELECT * result shown in the field list;
                            // adding or reordering table columns shifts every index.
                            var elements = fe.Descendants().ToList();
                            var destinationRow = new XElement("Row");
                            var destinationCellEntities = new XElement("Cells");

                            /*
                                < fields >
                                   0<field name="ItemCode_first" type="19" />
                                   1<field name="Revision_first" type="19" />
                                   2<field name="view_key" type="19" />
                                   3<field name="depth" type="20" />
                                   4<field name="Tbl_ItemType" type="20" />
                                   5<field name="LineNum" type="20" />
                                   6<field name="ItemCode" type="19" />
                                   7<field name="Revision" type="19" />
                                   8<field name="U_Result" type="19" />
                                   9<field name="ItemCode_parent" type="19" />
                                   10<field name="Revision_parent" type="19" />
                                   11<field name="Quantity_parent" type="19" />
                                   12<field name="Quantity_unit" type="19" />
                                   13<field name="TreeType_OITT" type="19" />
                                   14<field name="TreeType" type="20" />
                                   15<field name="Quantity_calc" type="19" />
                                   16<field name="Quantity_calc_unit" type="19" />
                                   17<field name="InvntryUom" type="19" />
                                   18<field name="U_WhsCode" type="19" />
                                   19<field name="Item_Description" type="19" />
                                   20<field name="Revision_Name" type="19" />
                                   21<field name="Revision_Status" type="19" />
                                   22<field name="Revision_Is_Default" type="20" />
                                   23<field name="Revision_Is_MRP_Default" type="20" />
                                   24<field name="U_Price" type="19" />
                                   25<field name="ItmsGrpCod" type="20" />
                                   26<field name="ItmsGrpNam" type="19" />
                                   27<field name="Output_Input" type="20" />
                             */

                            int depth = -1;
                            // A depth that does not parse becomes 0 here.
                            Int32.TryParse(elements[3].Value, out depth);
                            if (totalDepth < depth)
                            {
                                totalDepth = depth;
                            }

                            var cellValue = "";
                            // The Index marker comes from Output_Input: "1" gives "+", "2" gives
                            // "-", any other value leaves it empty.
                            if (elements[27].Value == "1")
                            {
                                cellValue = "+";
                            }
                            else if (elements[27].Value == "2")
                            {
                                cellValue = "-";
                            }

                            // A TreeType_OITT of "N" blanks the marker whatever Output_Input held.
                            if (elements[13].Value == "N")
                            {
                                cellValue = "";
                            }

                            // Each ColumnUid must name a column of the "bindedData" data table
                            // defined in the form's XML.
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Index"),
                                new XElement("Value", cellValue)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "ItemCode_first"),
                                new XElement("Value", elements[0].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Revision_first"),
                                new XElement("Value", elements[1].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "view_key"),
                                new XElement("Value", elements[2].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "depth"),
                                new XElement("Value", elements[3].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Tbl_ItemType"),
                                new XElement("Value", elements[4].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "LineNum"),
                                new XElement("Value", elements[5].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "ItemCode"),
                                new XElement("Value", elements[6].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Revision"),
                                new XElement("Value", elements[7].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "U_Result"),
                                new XElement("Value", elements[8].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "ItemCode_parent"),
                                new XElement("Value", elements[9].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Revision_parent"),
                                new XElement("Value", elements[10].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Quantity_parent"),
                                new XElement("Value", elements[11].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Quantity_unit"),
                                new XElement("Value", elements[12].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "TreeType_OITT"),
                                new XElement("Value", elements[13].Value)));
                            // Field 14 (TreeType) is skipped, and field 27 (Output_Input) only
                            // feeds the Index marker, so neither gets a column of its own.
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Quantity_calc"),
                                new XElement("Value", elements[15].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Quantity_calc_unit"),
                                new XElement("Value", elements[16].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "InvntryUom"),
                                new XElement("Value", elements[17].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "U_WhsCode"),
                                new XElement("Value", elements[18].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Item_Description"),
                                new XElement("Value", elements[19].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Revision_Name"),
                                new XElement("Value", elements[20].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Revision_Status"),
                                new XElement("Value", elements[21].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Revision_Is_Default"),
                                new XElement("Value", elements[22].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "Revision_Is_MRP_Default"),
                                new XElement("Value", elements[23].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "U_Price"),
                                new XElement("Value", elements[24].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "ItmsGrpCod"),
                                new XElement("Value", elements[25].Value)));
                            destinationCellEntities.Add(new XElement("Cell", new XElement("ColumnUid", "ItmsGrpNam"),
                                new XElement("Value", elements[26].Value)));

                            destinationRow.Add(destinationCellEntities);

                            rowEntities.Add(destinationRow);
                        }

                        // The document is serialized with a UTF-16 declaration and loaded
                        // data-only, so the column definitions from the form's XML stay in place
                        // and only the rows are replaced.
                        var xmlString = new XDocument(destinationDataTableRoot) {Declaration = new XDeclaration("1.0", "UTF-16", null)}
                            .ToString();

                        dataTable.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xmlString);
                    }
                    else
                    {
                        dataTable.Rows.Clear();
                    }

                    // padding[k] holds k spaces; with totalDepthChars 3 the list is "", " ", "  ",
                    // "   ".
                    var padding = new List<string>();

                    var space = "";
                    padding.Add(space);
                    for (var y = 1; y <= (totalDepthChars); y++)
                    {
                        space = "";
                        for (var x = 1; x <= y; x++)
                        {
                            space += " ";
                        }

                        padding.Add(space);
                    }

                    // Runs over the data table after loading, so every displayed row is indented.
                    for (var cycle2 = 0; cycle2 < dataTable.Rows.Count; cycle2++)
                    {
                        int depthOfCurrentItem = dataTable.GetValue("depth", cycle2);

                        string str = dataTable.GetValue("ItemCode", cycle2);

                        dataTable.SetValue("ItemCode", cycle2, "\u001C" + padding[depthOfCurrentItem - 1] + str);

                        if (String.IsNullOrEmpty(dataTable.GetValue("Index", cycle2)))
                        {
                            dataTable.SetValue("Index", cycle2, "\u001C ");
                        }
                    }


                    // The matrix is refilled from the data table only after all item codes have
                    // been rewritten.
                    var matrix = reportForm.Items.Item("dataMtx");

                    ((Matrix) matrix.Specific).LoadFromDataSourceEx(false);
                }
            }
            catch (Exception ex)
            {
                // Errors are registered and shown to the user instead of being passed to the
                // caller; the finally block still unfreezes the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                reportForm.Freeze(false);
            }
        }

        // Fills the combo box with one entry per depth level found in the given temporary table,
        // replacing whatever it held.
        internal static void LoadDepthComboBox(ComboBox depthComboBox, string temporaryTable)
        {
            try
            {
                var query = $"SELECT MAX(\"depth\") as MAX from \"{EscapeIdentifier(temporaryTable)}\"";
                var maxValue = 0;

                using (var recordSet = QueryManager.CreateSAPRecordset(string.Empty))
                {
                    recordSet.DoQuery(query);
                    // MAX is taken over all rows regardless of FilterFlag; if it does not parse,
                    // maxValue stays 0.
                    int.TryParse(recordSet.Fields.Item("MAX").Value.ToString(), out maxValue);
                }

                // With description-only expansion, the combo box shows the description text, which
                // here equals the value.
                depthComboBox.ExpandType = BoExpandType.et_DescriptionOnly;

                // Removing from the last index down keeps the remaining indexes valid while the
                // list shrinks.
                for (var cycle1 = depthComboBox.ValidValues.Count - 1; cycle1 >= 0; cycle1--)
                {
                    depthComboBox.ValidValues.Remove(cycle1, BoSearchKey.psk_Index);
                }

                // With a maximum of 4 the entries are "1" to "4", each with matching value and
                // description; a maximum of 0 leaves the combo box empty.
                for (var cycle1 = 1; cycle1 <= maxValue; cycle1++)
                {
                    depthComboBox.ValidValues.Add(cycle1.ToString(), cycle1.ToString());
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace; unlike LoadDataFromTemporaryTable, this
                // method leaves error display to its caller.
                throw;
            }
        }

        // A null name becomes empty, and each double quote is doubled so the name can sit inside
        // the double-quoted identifier of the queries: a"b becomes a""b.
        private static string EscapeIdentifier(string identifier)
        {
            return (identifier ?? string.Empty).Replace("\"", "\"\"");
        }
    }
}
