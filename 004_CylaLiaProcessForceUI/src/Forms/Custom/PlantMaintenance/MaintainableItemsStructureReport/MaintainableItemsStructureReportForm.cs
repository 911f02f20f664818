/*
 * Opens a report form that lists a maintainable item's structure in a matrix and highlights the
 * selected item. Other code can preselect an item by setting ExternalMiCode and ExternalMiName
 * before the form is initialized. InitializeForm takes those values once, writes them to the
 * "MiCode" and "MiName" user data sources and loads the report.
 * LoadMaintainableItemsStructureReport reads the code from "MiCode", queries the structure, fills
 * the "MIsRepDt" data table row by row, loads the matrix and then colours the rows through
 * CommonSetting XML.
 */
using System;
using System.Xml.Linq;
using CylaLia.Core.DI.Database.BasicElements;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItemsStructureReport
{
    [LoadForm("DORBEFEN_MIStructReport", "UI/Forms/Custom/PlantMaintenance/MaintainableItemsStructureReport/MaintainableItemsStructureReportForm.xml", new[] { "DORBEFEN_MIStructReport" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.ProcessForce)]
    class MaintainableItemsStructureReportForm : Core.UI.Forms.AbstractFormInitializer
    {
        // Pending item code for the next form to be initialized. SetExternalData resets it to
        // empty, so a value applies to one form only, and an empty or blank value means nothing is
        // preselected.
        public static string ExternalMiCode { get; set; } = "";

        public static string ExternalMiName { get; set; } = "";

        /// <summary>
        /// Creates new form initializer
        /// </summary>
        /// <param name="application">SAP UI application object</param>
        public MaintainableItemsStructureReportForm(Application application) : base(application) { }

        // The form is made visible and unfrozen in the finally block, so it still opens when
        // reading the preselected item throws.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                SetExternalData(form);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetExternalData(Form form)
        {
            // Both values are copied and both properties cleared before the blank check, so a
            // leftover name cannot reach a later form even when no code was given.
            var miCode = ExternalMiCode;
            var miName = ExternalMiName;
            ExternalMiCode = ExternalMiName = "";
            if (string.IsNullOrWhiteSpace(miCode))
                return;
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            var miCodeUDS = uds.Item("MiCode");
            var miNameUDS = uds.Item("MiName");
            // Any failure while preselecting the item is reported here, so the form still opens,
            // just without the preselected structure.
            try
            {
                miCodeUDS.ValueEx = miCode;
                miNameUDS.ValueEx = miName;
                LoadMaintainableItemsStructureReport(form);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The data source COM objects are released whether or not the load succeeded.
                Core.DI.Tools.Memory.ReleaseComObject(miNameUDS, miCodeUDS, uds, ds);
            }
        }

        public static void LoadMaintainableItemsStructureReport(Form form)
        {
            // Matched by Freeze(false) in the finally block, so an exception during loading never
            // leaves the form frozen.
            form.Freeze(true);

            #region assign objects
            var formItems = form.Items;

            var matrixItem = formItems.Item("MIsRepMtx");
            var matrix = matrixItem.Specific as Matrix;
            var commonSetting = matrix.CommonSetting;
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            var dts = ds.DataTables;
            var matrixDt = dts.Item("MIsRepDt");
            var matrixRows = matrixDt.Rows;
            var miCodeUDS = uds.Item("MiCode");
            var miNameUDS = uds.Item("MiName");
            #endregion

            // Collects one Row element per record into a CommonSetting document, which is applied
            // to the matrix after loading to set each row's back colour.
            var commonSettingXml = new XElement("CommonSetting");
            var rows = new XElement("Rows");
            commonSettingXml.Add(rows);

            #region get from db
            try
            {
                var miCode = miCodeUDS.ValueEx;

                // Rows are cleared first, so a blank item code leaves an empty matrix and an empty
                // Rows list rather than the previous result.
                matrixRows.Clear();

                if (!string.IsNullOrWhiteSpace(miCode))
                {
                    using (var rs = API.Queries.Query.PlantMaintenanceQueries.GetMIsForStructureReport("", miCode))
                    {
                        var recordCount = rs.RecordCount;
                        for (int i = 0; i < recordCount; i++)
                        {
                            string recordMiCode = rs.Fields.Item("Code").Value;

                            int lvl = rs.Fields.Item("Level").Value;
                            // Level 0 rows are written with empty parent code and name instead of
                            // reading the "Code-1" and "Name-1" fields.
                            var isMainparent = lvl == 0;
                            // Only rows whose code equals the selected code get backColor
                            // 10746566, all others 15724527. For example, if the second of three
                            // records matches, the Row with rowNum 2 gets 10746566.
                            bool isMinParentHighlited = recordMiCode == miCode;
                            rows.Add(new XElement("Row", new XAttribute("rowNum", i + 1), new XAttribute("backColor", isMinParentHighlited ? 10746566 : 15724527)));

                            #region EntirePH Matrix DT Values
                            // Rows are appended one at a time. Index i is zero based while RowNo
                            // and rowNum use i + 1.
                            matrixRows.Add();

                            matrixDt.SetValue("RowNo", i, i + 1);
                            matrixDt.SetValue("MICode", i, recordMiCode);
                            matrixDt.SetValue("MIName", i, rs.Fields.Item("Name").Value);
                            matrixDt.SetValue("ParMICode", i, isMainparent ? "" : rs.Fields.Item("Code-1").Value);
                            matrixDt.SetValue("ParMIName", i, isMainparent ? "" : rs.Fields.Item("Name-1").Value);
                            matrixDt.SetValue("Level", i, lvl);

                            #endregion

                            // Advancing at the end of each iteration lets the loop read exactly
                            // RecordCount records in order.
                            rs.MoveNext();
                        }
                    }
                }

                #region EntirePH Matrix Load from dt
                matrix.LoadFromDataSourceEx();
                // Row colours are applied only after the matrix has been loaded from the data
                // table.
                commonSetting.UpdateFromXML(commonSettingXml.ToString());
                #endregion
            }
            finally
            {
                form.Freeze(false);
                // Released in the finally block together with the unfreeze, whether or not the
                // query or loading failed.
                Core.DI.Tools.Memory.ReleaseComObject(miNameUDS, miCodeUDS, matrixRows, matrixDt, dts, uds, ds, commonSetting, matrix, matrixItem, formItems);
            }
            #endregion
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

        // Resets both handoff properties to empty, which means no preselection, the same values
        // their initializers set.
        static MaintainableItemsStructureReportForm()
        {
            ExternalMiCode = "";
            ExternalMiName = "";
        }
    }
}
