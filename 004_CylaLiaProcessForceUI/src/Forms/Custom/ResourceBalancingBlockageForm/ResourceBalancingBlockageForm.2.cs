/*
 * Shows a list of blockers in the ResultsGrd grid, filled from up to two recordsets.
 * InitializeForm binds the grid to the form's "Data" data table. LoadDataToGrid relies on that
 * binding: it builds one XML Row per record and splices the rows into the table's own serialized
 * XML. It then reloads the table, so the grid shows the new rows. Records from the first recordset
 * come first, and each row's Type cell tells which recordset it came from.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using RequiredLicenceType = CylaLia.Core.UI.Attributes.RequiredLicenceType;
using CylaLia.Core.UI.Tools;
using System;
using System.Text;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourceBalancingBlockageForm
{
    /// <summary>
    /// Ties the class to its XML layout and form type, and to the PF and Standard licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ResourceBalancingBlockageForm/ResourceBalancingBlockageForm.xml", new string[] { "DORBEFEN_RscBlcBlock" }, RequiredLicenceType.PF, RequiredLicenceType.Standard)]
    public class ResourceBalancingBlockageForm : AbstractFormInitializer
    {
        public ResourceBalancingBlockageForm(Application application) : base(application)
        { }

        // Binds the grid to the data table once, so that later LoadFromXML calls on "Data" show up
        // in ResultsGrd with no rebinding.
        public override void InitializeForm(Form form)
        {
            try
            {
               var dataTable = form.DataSources.DataTables.Item("Data");

                var oItem = form.Items.Item("ResultsGrd");
                ((Grid)oItem.Specific).DataTable = dataTable;
                // Points the form's Settings at the grid, so its column settings apply to
                // ResultsGrd.
                form.Settings.MatrixUID = "ResultsGrd";
            }
            catch (Exception ex)
            {
                // An error is reported here but not rethrown, so the form still opens, though the
                // grid may be left unbound.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

            }
            finally
            {
                // Showing and unfreezing sit in finally, so the form is never left hidden or
                // frozen after a failure.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public static bool LoadDataToGrid(Form form, CTRecordset rs, CTRecordset rs2)
        {
            // Returns false when neither recordset holds a record; the blockers of either are
            // listed.
            if (form == null || (rs == null || rs.RecordCount == 0) && (rs2 == null || rs2.RecordCount == 0))
                return false;

            // Set in both try and catch, so every path that reaches the return has assigned it.
            bool result;

            try
            {
                var dataTable = form.DataSources.DataTables.Item("Data");
                // Collects the Row elements of both recordsets, for example two from rs and one
                // from rs2, giving three rows in that order.
                StringBuilder rows = new StringBuilder();
                if (rs != null && rs.RecordCount > 0)
                {
                    // Rewinds the cursor, since the caller may have read the recordset already;
                    // the loop then reads exactly RecordCount records, advancing with MoveNext.
                    rs.MoveFirst();
                    for (var i = 0; i < rs.RecordCount; i++)
                    {

                        var row = new StringBuilder("<Row>");

                        // The Type cell holds a translated label instead of a field value; the rs2
                        // rows below use a different label.
                        row.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Type", Translation.GetTranslatedMessage("mwi04")));

                        // Escape turns <, >, &, quotes and apostrophes into XML entities, so a
                        // value like "A&B" becomes "A&amp;B" and cannot break the Row markup.
                        row.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Key", System.Security.SecurityElement.Escape(Convert.ToString(rs.Fields.Item("Key").Value))));

                        row.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Revision", System.Security.SecurityElement.Escape(Convert.ToString(rs.Fields.Item("Revision").Value))));

                        row.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Routing", System.Security.SecurityElement.Escape(Convert.ToString(rs.Fields.Item("Routing").Value))));

                        row.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Operation", System.Security.SecurityElement.Escape(Convert.ToString(rs.Fields.Item("Operation").Value))));

                        row.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Resource", System.Security.SecurityElement.Escape(Convert.ToString(rs.Fields.Item("Resource").Value))));

                        row.Append("</Row>");

                        rows.Append(row);

                        rs.MoveNext();
                    }
                }

                // Uses the same six columns as the loop above and differs only in the Type label,
                // so both sets line up in one grid.
                if (rs2 != null && rs2.RecordCount > 0)
                {
                    rs2.MoveFirst();
                    for (var i = 0; i < rs2.RecordCount; i++)
                    {

                        var row = new StringBuilder("<Row>");

                        row.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Type", Translation.GetTranslatedMessage("mwi02")));

                        row.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Key", System.Security.SecurityElement.Escape(Convert.ToString(rs2.Fields.Item("Key").Value))));

                        row.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Revision", System.Security.SecurityElement.Escape(Convert.ToString(rs2.Fields.Item("Revision").Value))));

                        row.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Routing", System.Security.SecurityElement.Escape(Convert.ToString(rs2.Fields.Item("Routing").Value))));

                        row.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Operation", System.Security.SecurityElement.Escape(Convert.ToString(rs2.Fields.Item("Operation").Value))));

                        row.Append(string.Format(@"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>", "Resource", System.Security.SecurityElement.Escape(Convert.ToString(rs2.Fields.Item("Resource").Value))));

                        row.Append("</Row>");

                        rows.Append(row);

                        rs2.MoveNext();
                    }
                }

                // Serializing with dxs_All keeps the column definitions, so the rebuilt XML still
                // describes the columns when it is reloaded.
                var xml = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_All);

                // Rows can only be spliced in where the serialized table has an empty self-closing
                // Rows element; that element becomes the {0} placeholder.
                xml = xml.Replace("<Rows/>", "<Rows>\n {0} </Rows>");

                // The whole serialized XML goes through string.Format, so any literal brace in it
                // would throw FormatException here. Field values are escaped before they go
                // into the rows.
                xml = string.Format(xml, rows.ToString());

                // Loading the rebuilt XML replaces the table's contents, and the bound grid shows
                // the result.
                dataTable.LoadFromXML(xml);
                Grid grid = form.Items.Item("ResultsGrd").Specific;
				// Each call sets a link arrow on one column, each tied to its own target
				// identifier: Key, Routing, Operation and Resource.
				grid.AddYellowArrowToGrid("Key", "DORBEFEN_ManufacOrd");
				grid.AddYellowArrowToGrid("Routing", "DORBEFEN_Routing");
				grid.AddYellowArrowToGrid("Operation", "DORBEFEN_Operation");
				grid.AddYellowArrowToGrid("Resource", "DORBEFEN_Resource");
				result = true;
            }
            catch (Exception ex)
            {
                // Any failure here, such as a missing field name or XML that will not load, is
                // reported and gives false. If it happens before LoadFromXML, the table keeps its
                // earlier rows.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                result = false;

            }

            return result;
        }



    }
}
