/*
 * Shows rows from two recordsets in one grid on a SAP Business One form. InitializeForm only looks
 * up the "Data" data table and the "ResultsGrd" grid, marks the grid as the form's matrix, and
 * then shows and unfreezes the form. LoadDataToGrid builds row XML from each recordset, labelling
 * the rows of each recordset with its own translated type text. It then places those rows into the
 * serialized "Data" table, reloads the table and adds link arrows to four grid columns.
 */
using System;
using System.Text;
using CylaLia.Core.DI.Com.SBOObject;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourceBalancingBlockageForm
{
    /// <summary>
    /// Ties this class to the form type, XML layout file and form UID given here, together with the
    /// two licence types named in the attribute.
    /// </summary>
    [LoadForm(FormType: "DORBEFEN_RSCBLCBLOCK",
        xmlFileName: "UI/Forms/Custom/ResourceBalancingBlockageForm/ResourceBalancingBlockageForm.xml",
        formUIDs: new[] {"DORBEFEN_RscBlcBlock"},
        RequiredLicenceType.ResourceBalancing, RequiredLicenceType.ProcessForce)]
    public class ResourceBalancingBlockageForm : AbstractFormInitializer
    {
        public ResourceBalancingBlockageForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The result is discarded, so this lookup and the grid lookup below only matter
                // for whether they throw; any error is reported, and the finally still shows and
                // unfreezes the form.
                form.DataSources.DataTables.Item("Data");
                Grid resultGrid = form.Items.Item("ResultsGrd").Specific;
                form.Settings.MatrixUID = "ResultsGrd";
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Turns the value into a string and replaces XML special characters, so that field text
        // cannot break the row markup it is placed into.
        private static string EscapeXml(object value)
        {
            return System.Security.SecurityElement.Escape(Convert.ToString(value));
        }

        public static bool LoadDataToGrid(Form form, CTRecordset rs, CTRecordset rs2)
        {
            // Because of precedence, this returns false only when the form is null or both
            // recordsets are null or empty; for example, rs null and rs2 with 3 records still
            // loads 3 rows.
            if (form == null || (rs == null || rs.RecordCount == 0) && (rs2 == null || rs2.RecordCount == 0))
                return false;

            try
            {
                form.Freeze(true);
                // {0} is the grid column UID and {1} is the escaped cell value.
                string CellTemplate = "<Cell><ColumnUid>{0}</ColumnUid><Value>{1}</Value></Cell>";
                var dbData = form.DataSources.DataTables.Item("Data");
                var cells = new StringBuilder();

                if (rs != null && rs.RecordCount > 0)
                {
                    // Rewinds before reading because the loop counts RecordCount rows from the
                    // current cursor position.
                    rs.MoveFirst();
                    for (int i = 0; i < rs.RecordCount; ++i)
                    {
                        var leadCell = new StringBuilder("<Row>");
                        // Rows from rs get the "mwi04" message as their Type, and rows from rs2
                        // get "mwi02", so the two sources can be told apart in one grid.
                        leadCell.Append(string.Format(CellTemplate, "Type",
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("mwi04")));

                        leadCell.Append(string.Format(CellTemplate, "Key", EscapeXml(rs.Fields.Item("Key").Value)));
                        leadCell.Append(string.Format(CellTemplate, "Revision", EscapeXml(rs.Fields.Item("Revision").Value)));
                        leadCell.Append(string.Format(CellTemplate, "Routing", EscapeXml(rs.Fields.Item("Routing").Value)));
                        leadCell.Append(string.Format(CellTemplate, "Operation", EscapeXml(rs.Fields.Item("Operation").Value)));
                        leadCell.Append(string.Format(CellTemplate, "Resource", EscapeXml(rs.Fields.Item("Resource").Value)));
                        leadCell.Append("</Row>");
                        cells.Append(leadCell);

                        rs.MoveNext();
                    }
                }

                if (rs2 != null && rs2.RecordCount > 0)
                {
                    rs2.MoveFirst();
                    for (int i = 0; i < rs2.RecordCount; ++i)
                    {
                        var leadCell = new StringBuilder("<Row>");
                        leadCell.Append(string.Format(CellTemplate, "Type",
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("mwi02")));

                        leadCell.Append(string.Format(CellTemplate, "Key", EscapeXml(rs2.Fields.Item("Key").Value)));
                        leadCell.Append(string.Format(CellTemplate, "Revision", EscapeXml(rs2.Fields.Item("Revision").Value)));
                        leadCell.Append(string.Format(CellTemplate, "Routing", EscapeXml(rs2.Fields.Item("Routing").Value)));
                        leadCell.Append(string.Format(CellTemplate, "Operation", EscapeXml(rs2.Fields.Item("Operation").Value)));
                        leadCell.Append(string.Format(CellTemplate, "Resource", EscapeXml(rs2.Fields.Item("Resource").Value)));
                        leadCell.Append("</Row>");
                        cells.Append(leadCell);

                        rs2.MoveNext();
                    }
                }

                // Serializes the whole table, including its column definitions, so the rebuilt XML
                // keeps the same layout.
                string xmlString = dbData.SerializeAsXML(BoDataTableXmlSelect.dxs_All);
                // Turns an empty Rows element into a {0} placeholder that the string.Format call
                // below fills with the built rows.
                xmlString = xmlString.Replace("<Rows/>", "<Rows>\n {0} </Rows>");
                // Field values go into the XML escaped; the serialized table text
                // also passes through string.Format, so any brace in it would make this call
                // throw.
                xmlString = string.Format(xmlString, cells.ToString());
                // Reloading from the edited XML replaces the table contents with the rows built
                // above.
                dbData.LoadFromXML(xmlString);

                Grid resultGrid = form.Items.Item("ResultsGrd").Specific;

                // Link arrows are added to the Key, Routing, Operation and Resource columns, each
                // pointing at the form type given in the call.
                UITools.AddYellowArrowToGrid(resultGrid, "Key", "DORBEFEN_ManufacOrd");
                UITools.AddYellowArrowToGrid(resultGrid, "Routing", "DORBEFEN_Routing");
                UITools.AddYellowArrowToGrid(resultGrid, "Operation", "DORBEFEN_Operation");
                UITools.AddYellowArrowToGrid(resultGrid, "Resource", "DORBEFEN_Resource");

                return true;
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                return false;
            }
            finally
            {
                // Undoes the Freeze(true) at the start of the try even when loading fails; the
                // early return above exits before any freeze is applied.
                form.Freeze(false);
            }
        }
    }
}
