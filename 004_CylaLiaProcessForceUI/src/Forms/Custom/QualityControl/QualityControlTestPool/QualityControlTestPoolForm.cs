/*
 * Prepares an SAP Business One form for a quality-control test pool and supplies static helpers
 * for its samples grid. InitializeForm freezes the form and registers it with the resizer. It then
 * adds user fields from a newly created document, loads the series combo boxes and sets combo
 * display modes, permissions and the manufacturing-order fields. Last, it starts a background
 * thread that grows the form back to at least its XML size. The static helpers make grid columns
 * read-only and sortable, add link arrows, hide one column and replace captions with translated
 * text from a fixed column-to-message mapping. Initialization errors go to the status bar and the
 * error handler, and the finally block shows and unfreezes the form whether or not setup
 * succeeded.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestPool
{
    using API.Core.Factory;
    using API.Database;
    using API.Documents.QualityControl.QualityControlTestPool;
    using API.UI.Tools;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Resizing;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.UI.WinForms;
    using RightsChecking;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading;

#pragma warning disable CS1591
    /// <summary>
    /// Ties this initializer to the form type and XML layout named here, and passes the two licence
    /// levels the form is declared with.
    /// </summary>
    [LoadForm("DORBEFEN_QCPool", @"UI/Forms/Custom/QualityControl/QualityControlTestPool/DORBEFEN_QualityControlTestPoolForm.xml", new string[] { "DORBEFEN_QCPool" }, requiredLicence: RequiredLicenceType.ProcessForceLite, requiredCylaliaLicence: RequiredLicenceType.ProcessForce)]
    internal class QualityControlTestPoolForm : AbstractFormInitializer
    {
        // Keys are grid column UniqueIDs and values are translation message keys; DocNum and
        // U_QcTestNo share the same message key.
        private static readonly Dictionary<string, string> ColumnNameToTranslationMessageMapping;

        public QualityControlTestPoolForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops the form from redrawing during the many changes below; the
                // finally block unfreezes it.
                form.Freeze(true);
                (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                // An empty document of the test-pool object type is created only so its
                // user-defined fields can be added to the form.
                IQualityControlTestPool qualityControlTestPool = UdoFactoryClass
                    .CreateDocument(string.Empty, API.Core.ObjectTypes.QualityControlTestPool);
                UDFInitializator.InitializeUserFields(qualityControlTestPool, ref form);
                form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");

                var seriesComboBox = form.Items.Item("SeriesCmb").Specific as ComboBox;
                seriesComboBox.ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_View);

                var seriesComboBox2 = form.Items.Item("MnfSerCmb").Specific as ComboBox;
                // Loads series for the object type code given here and selects the first entry, so
                // the combo starts with a value.
                seriesComboBox2.ValidValues.LoadSeries("20", BoSeriesMode.sf_View);
                seriesComboBox2.Select(0, BoSearchKey.psk_Index);

                SetNcmrInspectorEditText(form);
                InitializeComboBoxControls(form);
                SetManufacturingOrderControls(form);

                // The first series is selected only after the combo display modes and the
                // manufacturing controls have been set.
                seriesComboBox.Select(0, BoSearchKey.psk_Index);
                // The thread sleeps briefly so it runs after this method has returned. It then
                // resizes the form to at least its XML size: a 600x400 form with an 800x500
                // original becomes 800x500, and a 900x450 form becomes 900x500. Any exception in
                // the thread is swallowed.
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(100);
                        form.Freeze(true);
                        int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch { }
                });
                thread.Start();
            }
            catch (Exception ex)
            {
                // Shows the localized init-error message with the exception text, then passes the
                // exception to the shared error handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs even after a failure, so a partly set-up form is still shown and not left
                // frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Returns an empty list, so this form adds no controls to the scaling data.
        public override List<Control> GetScalingData()
        {
            List<Control> controls = new List<Control>(1);
            return controls;
        }

        // The exception list is empty, so every column becomes read-only and sortable before four
        // columns get link arrows and U_QcTestNo is hidden. Each named column is looked up with
        // Columns.Item, so the grid must contain them; any exception is rethrown to the caller.
        internal static void SetGridStateSamples(SAPbouiCOM.Grid grid)
        {
            try
            {
                var exceptColumns = new List<string>();
                SetAllColumnsEditable(grid, false, exceptColumns);
                SetAllColumnsSortable(grid, true, exceptColumns);

                SetColumnLinkedObject(grid.Columns.Item("U_SampleId"), BoLinkedObject.lf_Items);
                SetColumnLinkedObject(grid.Columns.Item("DocNum"), BoLinkedObject.lf_Items);
                SetColumnLinkedObject(grid.Columns.Item("U_TestProtocolNo"), BoLinkedObject.lf_Items);
                SetColumnLinkedObject(grid.Columns.Item("U_TestStatus"), BoLinkedObject.lf_Items);
                grid.Columns.Item("U_QcTestNo").Visible = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        // LinkedObjectType takes a string, so the enum's integer value is converted to text; the
        // column must be an EditTextColumn for the cast to give a usable object.
        private static void SetColumnLinkedObject(SAPbouiCOM.GridColumn gridColumn, BoLinkedObject boLinkedObject)
        {
            (gridColumn as EditTextColumn).LinkedObjectType = ((int)boLinkedObject).ToString();
        }

        // Columns whose UniqueID is in exceptColumns keep their current editable state.
        private static void SetAllColumnsEditable(SAPbouiCOM.Grid dataGrid, bool isEditable, List<string> exceptColumns)
        {
            foreach (SAPbouiCOM.GridColumn gridColumn in dataGrid.Columns)
            {
                string columnId = gridColumn.UniqueID;
                if (exceptColumns.Contains(columnId) == false)
                {
                    SetColumnEditable(gridColumn, isEditable);
                }
            }
        }

        // Same filtering as SetAllColumnsEditable, applied to the header's Sortable flag.
        private static void SetAllColumnsSortable(SAPbouiCOM.Grid dataGrid, bool isSortable, List<string> exceptColumns)
        {
            foreach (SAPbouiCOM.GridColumn gridColumn in dataGrid.Columns)
            {
                string columnId = gridColumn.UniqueID;
                if (exceptColumns.Contains(columnId) == false)
                {
                    SetColumnSortable(gridColumn, isSortable);
                }
            }
        }

        // Runs once, before the type is first used, so the mapping is filled before any static
        // helper reads it.
        static QualityControlTestPoolForm()
        {
            ColumnNameToTranslationMessageMapping = new Dictionary<string, string>()
            {
                { "DocNum"         ,    "QualityControlTestPoolU_QcTestNoColumn"},
                { "U_QcTestNo"     ,    "QualityControlTestPoolU_QcTestNoColumn"},
                { "U_TestProtocolNo"  , "QualityControlTestPoolU_TestProtocolNoColumn"},
                { "U_SampleId"       ,  "QualityControlTestPoolU_SampleIdColumn"},
                { "U_Description"    ,  "QualityControlTestPoolU_DescriptionColumn"},
                { "Series"           ,  "QualityControlTestPoolU_SeriesColumn"},
                { "U_TestStatus"     ,  "QualityControlTestPoolU_TestStatusColumn"},
                { "U_InsCode"        ,  "QualityControlTestPoolU_InsCodeColumn"},
                { "U_Created"        ,  "QualityControlTestPoolU_CreatedColumn"},
                { "U_Start"        ,  "QualityControlTestPoolU_StartColumn"},
                { "U_Closed"       ,  "QualityControlTestPoolU_ClosedColumn"},
                { "U_PassFailDate"   ,  "QualityControlTestPoolU_PassFailDateColumn"}
            };
        }

        // Only columns found in the mapping are changed. If the translated text starts with
        // "Translation", the existing caption is kept. Any exception is rethrown.
        public static void SetGridColumnTranslation(Grid grid)
        {
            try
            {
                foreach (GridColumn gridColumn in grid.Columns)
                {
                    string columnId = gridColumn.UniqueID;

                    if (TryGetValue(columnId))
                    {
                        string caption = Translation.GetTranslatedColumnName(ColumnNameToTranslationMessageMapping[columnId]);
                        if (!caption.StartsWith("Translation"))
                            gridColumn.TitleObject.Caption = caption;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        // Only a ContainsKey check; the caller reads the value with a separate indexer lookup.
        private static bool TryGetValue(string id)
        {
            return ColumnNameToTranslationMessageMapping.ContainsKey(id);
        }

        // Sets whether clicking the column title sorts the grid; exceptions are rethrown.
        public static void SetColumnSortable(GridColumn whsCodeColumn, bool sortable)
        {
            try
            {
                whsCodeColumn.TitleObject.Sortable = sortable;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        // Sets the column's editable flag; exceptions are rethrown.
        public static void SetColumnEditable(GridColumn column, bool isEditable)
        {
            try
            {
                column.Editable = isEditable;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal class Controls
        {
            public class SamplesGrid
            {
                /// <summary>
                /// Lists the twelve samples-grid column IDs, the same set as the keys of the
                /// translation mapping.
                /// </summary>
                static public ReadOnlyCollection<string> ColumnList { get; } =
                    new ReadOnlyCollection<string>(new List<string>() {
                        "U_SampleId",
                        "DocNum",
                        "U_QcTestNo",
                        "U_TestProtocolNo",
                        "U_Description",
                        "Series",
                        "U_TestStatus",
                        "U_InsCode",
                        "U_Created",
                        "U_Start",
                        "U_Closed",
                        "U_PassFailDate"
                    });
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                public class Samples
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            public class Transaction
            {
            }
        }

        // Acts only when the form's type matches this initializer's type. It enables the
        // manufacturing series combo and document number field and disables the third field.
        private void SetManufacturingOrderControls(SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                form.Items.Item("MnfSerCmb").Enabled = true;
                form.Items.Item("MnfDcNTbx").Enabled = true;
                form.Items.Item("MnfOCdTbx").Enabled = false;
            }
        }

        private void SetNcmrInspectorEditText(SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
            }
        }

        // Acts only for this initializer's form type. One list is reused: the first six combos
        // show descriptions only, then after Clear the two batch and lot combos show values only.
        // Last, the test-status combo and PsFDatTbx are bound to the named permission.
        private void InitializeComboBoxControls(SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                List<string> descriptionOnlyList = new List<string>(1);
                descriptionOnlyList.Add("SeriesCmb");
                descriptionOnlyList.Add("StatusCmb");
                descriptionOnlyList.Add("TstStsCmb");
                descriptionOnlyList.Add("TrsTypCmb");
                descriptionOnlyList.Add("MnfSerCmb");
                descriptionOnlyList.Add("MnfOStCmb");

                CylaLia.ProcessForce.Tools.FormTools.SetExpandType(form, BoExpandType.et_DescriptionOnly, descriptionOnlyList);

                descriptionOnlyList.Clear();
                descriptionOnlyList.Add("MnfBtchCmb");
                descriptionOnlyList.Add("MnfLotCmb");
                CylaLia.ProcessForce.Tools.FormTools.SetExpandType(form, BoExpandType.et_ValueOnly, descriptionOnlyList);

                CylaLia.ProcessForce.API.UI.Tools.FormTools.SetControlsPermission(form, "TstStsCmb", "DORBEFEN_QCTestStatCtrl");
                CylaLia.ProcessForce.API.UI.Tools.FormTools.SetControlsPermission(form, "PsFDatTbx", "DORBEFEN_QCTestStatCtrl");
            }
        }
    }
#pragma warning restore CS1591
}
