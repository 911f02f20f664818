/*
 * Fills a maintainable-item structure report matrix on an SAP Business One form. When the form
 * opens, SetExternalData takes the item code and name handed over through the static
 * ExternalMiCode and ExternalMiName values and clears them. It writes them into the MiCode and
 * MiName user data sources and triggers the load. LoadMaintainableItemsStructureReport reads
 * MiCode back from the form, queries the structure rows, fills the MIsRepDt data table, reloads
 * the matrix and colours each row through a CommonSetting XML document. COM objects obtained along
 * the way are released in finally blocks.
 */
using System;
using System.Xml.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Queries;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItemsStructureReport
{
    [LoadForm("UI/Forms/Custom/PlantMaintenance/MaintainableItemsStructureReport/MaintainableItemsStructureReportForm.xml",
        new[] { "DORBEFEN_MIStructReport" }, RequiredLicenceType.PFPM, RequiredLicenceType.PF)]
    internal partial class MaintainableItemsStructureReportForm : AbstractFormInitializer
    {
        // Both hand-over values start empty, so a form opened before any caller sets them loads no
        // rows.
        static MaintainableItemsStructureReportForm()
        {
            ExternalMiCode = "";
            ExternalMiName = "";
        }

        public MaintainableItemsStructureReportForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The form stays frozen while data is written; the finally block shows and
                // unfreezes it even when loading fails.
                form.Freeze(true);

                SetExternalData(form);
            }
            catch (Exception ex)
            {
                // Errors are reported here instead of propagating, so the form still opens with
                // whatever was loaded.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetExternalData(Form form)
        {
            var miCode = ExternalMiCode;
            var miName = ExternalMiName;
            // The values are copied to locals and then cleared before the blank check, so a code
            // applies to one form opening only and never carries over to the next.
            ExternalMiCode = ExternalMiName = "";
            // With a blank code the data sources are left untouched and the matrix is not loaded.
            if (string.IsNullOrWhiteSpace(miCode))
                return;

            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var miCodeDataSource = userDataSources.Item("MiCode");
            var miNameDataSource = userDataSources.Item("MiName");

            try
            {
                miCodeDataSource.ValueEx = miCode;
                miNameDataSource.ValueEx = miName;

                LoadMaintainableItemsStructureReport(form);
            }
            catch (Exception)
            {
                // The rethrow lets the finally block release the data source objects before
                // InitializeForm's catch reports the error.
                throw;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miNameDataSource, miCodeDataSource, userDataSources, dataSource);
            }
        }
        // Takes the item code from the form's MiCode data source rather than a parameter, so it
        // can be called again after that value changes.
        public static void LoadMaintainableItemsStructureReport(Form form)
        {
            form.Freeze(true);

            var items = form.Items;
            var matrixItem = items.Item("MIsRepMtx");
            var matrix = matrixItem.Specific as Matrix;
            var commonSetting = matrix.CommonSetting;

            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var dataTables = dataSource.DataTables;

            var dataTable = dataTables.Item("MIsRepDt");
            var dataRows = dataTable.Rows;

            var miCodeDataSource = userDataSources.Item("MiCode");
            var miNameDataSource = userDataSources.Item("MiName");

            var csXml = new XElement("CommonSetting");
            var rowsXml = new XElement("Rows");
            csXml.Add(rowsXml);

            try
            {
                string miCode = miCodeDataSource.ValueEx;
                // Rows are cleared first, so a reload replaces the old rows instead of appending,
                // and a blank code leaves the matrix empty.
                dataRows.Clear();

                if (!string.IsNullOrWhiteSpace(miCode))
                {
                    using (var rs = Query.PlantMaintenanceQueries.GetMIsForStructureReport("", miCode))
                    {
                        int recCount = rs.RecordCount;
                        // Data table row i matches record i because the table was just emptied;
                        // rowNum in the XML is one-based, so record 0 becomes row 1.
                        for (int i = 0; i < recCount; i++)
                        {
                            var code = Convert.ToString(rs.Fields.Item("Code").Value);
                            var level = Convert.ToInt32(rs.Fields.Item("Level").Value);
                            // A level 0 record is the top of the structure and has no parent, so
                            // the parent code and name columns are left blank for it.
                            var firstLine = level == 0;
                            // Only the record whose code equals the requested item gets the first
                            // background colour; every other row gets the second.
                            var mainRow = code == miCode;

                            rowsXml.Add(new XElement("Row",
                                new XAttribute("rowNum", i + 1),
                                new XAttribute("backColor", mainRow ? 0xA3FAC6 : 0xEFEFEF)
                            ));

                            dataTable.Rows.Add();

                            dataTable.SetValue("RowNo", i, i + 1);
                            dataTable.SetValue("MICode", i, code);
                            dataTable.SetValue("MIName", i, Convert.ToString(rs.Fields.Item("Name").Value));
                            dataTable.SetValue("ParMICode", i, firstLine ? "" : Convert.ToString(rs.Fields.Item("Code-1").Value));
                            dataTable.SetValue("ParMIName", i, firstLine ? "" : Convert.ToString(rs.Fields.Item("Name-1").Value));
                            dataTable.SetValue("Level", i, level);

                            rs.MoveNext();
                        }
                    }
                }

                // The matrix must hold its rows before the CommonSetting XML is applied, since the
                // colours are addressed by row number.
                matrix.LoadFromDataSourceEx();

                commonSetting.UpdateFromXML(csXml.ToString());
            }
            finally
            {
                form.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(miNameDataSource, miCodeDataSource, dataRows, dataTable, dataTables, userDataSources, dataSource, commonSetting, matrix, matrixItem, items);
            }
        }

        internal class Controls
        {
            internal class Header
            {

            }

            internal class MaintainableItemsStructureReportMatrix
            {
                internal class Columns
                {

                }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {

                }
            }

            internal class DataTables
            {
                internal class MaintainableItemsStructureReport
                {
                    internal class Columns
                    {

                    }
                }
            }
        }

        internal class ChooseFromLists
        {
            internal class Header
            {

            }
        }
    }
}
