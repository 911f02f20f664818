/*
 * Fills a results grid on a form from two recordsets. InitializeForm prepares the form: it points
 * the form's settings at the grid, then makes the form visible and unfrozen even on error.
 * LoadDataToGrid is called separately. It turns every record of both recordsets into an XML row
 * tagged with a translated type label. It then splices all rows into the serialized "Data" data
 * table, reloads it and adds link arrows to four grid columns. Errors in either method go to
 * ExceptionHandler.RegisterErrorAndDisplay, and LoadDataToGrid then returns false.
 */
using System;
using System.Text;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourceBalancingBlockageForm
{
    /// <summary>
    /// The attribute ties this initializer to its layout XML and the listed identifier, with the
    /// given licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ResourceBalancingBlockageForm/ResourceBalancingBlockageForm.xml",
    new[]
    {
        "DORBEFEN_RscBlcBlock"
    },
    RequiredLicenceType.Any,
    RequiredLicenceType.Basic)]
    public class ResourceBalancingBlockageForm : AbstractFormInitializer
    {
        public ResourceBalancingBlockageForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                var binding = form.DataSources.DataTables.Item("Data");

                Grid resultsGrid = form.Items.Item("ResultsGrd").Specific;

                // Ties the form's settings to the grid with the same ID that LoadDataToGrid later
                // looks up.
                form.Settings.MatrixUID = "ResultsGrd";
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not the lookups above throw, so the form is never left hidden or
                // frozen by this method.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public static bool LoadDataToGrid(SAPbouiCOM.Form form, CTRecordset rs, CTRecordset rs2)
        {
            // At least one recordset must hold a record; if both are null or empty nothing is
            // loaded and false is returned.
            if (form == null || ((rs == null || rs.RecordCount == 0) && (rs2 == null || rs2.RecordCount == 0)))
                return false;

            try
            {
                // The form must hold a data table named "Data"; if the lookup fails, the catch
                // below reports it and false is returned.
                var binding = form.DataSources.DataTables.Item("Data");

                var rows = new StringBuilder();

                // These checks skip a recordset that is null or empty.
                if (rs != null && rs.RecordCount > 0)
                {
                    // Rewinds the cursor so the loop starts at the first record even if the caller
                    // has already moved it; the loop then calls MoveNext exactly RecordCount
                    // times.
                    rs.MoveFirst();
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        var rowSb = new StringBuilder("<Row>");

                        // Every row from rs gets the same translated Type label; this label is the
                        // only cell that tells its rows apart from rs2's rows.
                        rowSb.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Type", Translation.GetTranslatedMessage("mwi04")));

                        // The recordset must expose fields named Key, Revision, Routing, Operation
                        // and Resource, matching the grid's column IDs; a missing field throws
                        // into the catch.
                        rowSb.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Key", rs.Fields.Item("Key").Value));

                        rowSb.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Revision", rs.Fields.Item("Revision").Value));

                        rowSb.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Routing", rs.Fields.Item("Routing").Value));

                        rowSb.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Operation", rs.Fields.Item("Operation").Value));

                        rowSb.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Resource", rs.Fields.Item("Resource").Value));

                        rowSb.Append("</Row>");
                        // Rows accumulate in order, with all rs rows first and then all rs2 rows.
                        rows.Append(rowSb);
                        rs.MoveNext();
                    }
                }

                // Same row layout as the first loop, but with a different translated Type label.
                if (rs2 != null && rs2.RecordCount > 0)
                {
                    rs2.MoveFirst();
                    for (int i = 0; i < rs2.RecordCount; i++)
                    {
                        var rowSb = new StringBuilder("<Row>");

                        rowSb.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Type", Translation.GetTranslatedMessage("mwi02")));

                        rowSb.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Key", rs2.Fields.Item("Key").Value));

                        rowSb.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Revision", rs2.Fields.Item("Revision").Value));

                        rowSb.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Routing", rs2.Fields.Item("Routing").Value));

                        rowSb.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Operation", rs2.Fields.Item("Operation").Value));

                        rowSb.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Resource", rs2.Fields.Item("Resource").Value));

                        rowSb.Append("</Row>");
                        rows.Append(rowSb);
                        rs2.MoveNext();
                    }
                }

                // The whole table, columns and rows, is serialized so new rows can be spliced in
                // as text. For example, two records in rs and one in rs2 give three Row elements,
                // which are loaded in a single reload.
                string bindingString = binding.SerializeAsXML(BoDataTableXmlSelect.dxs_All);
                // The splice only works when the table serializes with an empty "<Rows/>" element.
                // If it already holds rows, no placeholder is created and string.Format leaves the
                // text unchanged, so the new rows are not added.
                bindingString = bindingString.Replace("<Rows/>", "<Rows>\n {0} </Rows>");
                bindingString = string.Format(bindingString, rows.ToString());
                // Loading replaces the table's contents with the rebuilt XML, which the grid bound
                // to it then shows.
                binding.LoadFromXML(bindingString);

                Grid resultsGrid = form.Items.Item("ResultsGrd").Specific;

                // Arrows are added after the reload, one per linked column, each with its own
                // object identifier; Type and Revision get none.
                UITools.AddYellowArrowToGrid(resultsGrid, "Key", "DORBEFEN_ManufacOrd");
                UITools.AddYellowArrowToGrid(resultsGrid, "Routing", "DORBEFEN_Routing");
                UITools.AddYellowArrowToGrid(resultsGrid, "Operation", "DORBEFEN_Operation");
                UITools.AddYellowArrowToGrid(resultsGrid, "Resource", "DORBEFEN_Resource");
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                // Any rows built before the failure are dropped, because LoadFromXML is never
                // reached or did not finish.
                return false;
            }
            
            // True is returned only after the reload and all four arrow calls succeed.
            return true;
        }
    }
}
