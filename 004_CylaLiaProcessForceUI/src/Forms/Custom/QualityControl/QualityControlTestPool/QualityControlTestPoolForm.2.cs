/*
 * Initializes the quality control test pool form. While the form is frozen, the code updates its
 * resizer from the loaded layout, adds user fields taken from an empty test pool document, sets
 * the report type, loads two series combos, and sets which combos show descriptions and which
 * controls are enabled. After that it starts a short-lived background thread that enlarges the
 * form back to at least its XML size. A group of static helpers sets up a samples grid: every
 * column is made read-only and sortable, four columns are given linked-object arrows, U_QcTestNo
 * is hidden, and captions are translated through a static map from column id to message key.
 * Controls.SamplesGrid keeps the fixed list of expected grid column ids.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using System.Threading;
using CylaLia.Core.UI.Resizing;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using System.Linq;
using System.Collections.ObjectModel;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestPool
{
    #region Controls

    [LoadForm(@"UI/Forms/Custom/QualityControl/QualityControlTestPool/DORBEFEN_QualityControlTestPoolForm.xml"
, new string[] { "DORBEFEN_QCPool" }, RequiredLicenceType.ProcessForceQualityControl, RequiredLicenceType.None)]
    partial class QualityControlTestPoolForm : AbstractFormInitializer
    {
        public QualityControlTestPoolForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                ((UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer).UpdateFromOnLoad(form);

                // An empty QualityControlTestPool document is created from the factory with an
                // empty key and passed in together with the form. The form goes by ref, so the
                // call may replace the form reference used in the rest of this method.
                UDFInitializator.InitializeUserFields(
                    (IQualityControlTestPool)UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.QualityControlTestPool),
                    ref form);

                // The report type is looked up by this form's type id within the "ProcessForce"
                // group.
                form.ReportType = ReportTypeTools.GetReportType("", form.TypeEx, "ProcessForce");

                SAPbouiCOM.ComboBox seriesCombo = form.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox;
                // The document series for this form type are loaded in view mode and selected
                // later, after the other controls are set.
                seriesCombo.ValidValues.LoadSeries(FormTypeEx, SAPbouiCOM.BoSeriesMode.sf_View);

                SAPbouiCOM.ComboBox manufacturingOrderSeriesCombo = form.Items.Item("MnfSerCmb").Specific as SAPbouiCOM.ComboBox;
                // Series are loaded for object type "20", and the first one is selected so the
                // combo is not blank. If no series exist, Select(0) throws and the catch block
                // below reports the error.
                manufacturingOrderSeriesCombo.ValidValues.LoadSeries("20", SAPbouiCOM.BoSeriesMode.sf_View);
                manufacturingOrderSeriesCombo.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);

                // These helpers each check that the form type matches before changing anything,
                // and all of them run before the main series is selected.
                SetNcmrInspectorEditText(form);
                InitializeComboBoxControls(form);
                SetManufacturingOrderControls(form);

                seriesCombo.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);

                // The resize runs on a separate thread after a 100 ms pause, so it takes effect
                // once loading has finished. Any exception in it is swallowed, because nothing on
                // that thread could report it.
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(100);
                        form.Freeze(true);

                        // Each dimension is raised to at least its XML value: with a height of 300
                        // and an original height of 400, the form becomes 400 high, while a width
                        // of 900 against an original of 800 stays 900.
                        int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(width, height);

                        form.Freeze(false);
                    }
                    catch { }
                });

                thread.Start();
            }
            catch (Exception exc)
            {
                // Unlike a plain registration, this also shows a translated status bar message
                // that includes the exception text.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // Runs after any failure as well, so the form is shown and not left frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Fills the column-id-to-message-key map used by SetGridColumnTranslation. DocNum and
        // U_QcTestNo share one key, so both columns get the same caption.
        static QualityControlTestPoolForm()
        {
            ColumnNameToTranslationMessageMapping = new Dictionary<string, string>
            {
                { "DocNum", "QualityControlTestPoolU_QcTestNoColumn" },
                { "U_QcTestNo", "QualityControlTestPoolU_QcTestNoColumn" },
                { "U_TestProtocolNo", "QualityControlTestPoolU_TestProtocolNoColumn" },
                { "U_SampleId", "QualityControlTestPoolU_SampleIdColumn" },
                { "U_Description", "QualityControlTestPoolU_DescriptionColumn" },
                { "Series", "QualityControlTestPoolU_SeriesColumn" },
                { "U_TestStatus", "QualityControlTestPoolU_TestStatusColumn" },
                { "U_InsCode", "QualityControlTestPoolU_InsCodeColumn" },
                { "U_Created", "QualityControlTestPoolU_CreatedColumn" },
                { "U_Start", "QualityControlTestPoolU_StartColumn" },
                { "U_Closed", "QualityControlTestPoolU_ClosedColumn" },
                { "U_PassFailDate", "QualityControlTestPoolU_PassFailDateColumn" },
            };
        }

        // The except list is empty, so every column becomes read-only and sortable. Each named
        // column must exist, or Columns.Item throws. U_QcTestNo stays in the grid's data but is
        // hidden from view.
        internal static void SetGridStateSamples(SAPbouiCOM.Grid grid)
        {
            List<string> exceptColumns = new List<string>();

            SetAllColumnsEditable(
                grid,
                false,
                exceptColumns);
            
            SetAllColumnsSortable(
                grid,
                true,
                exceptColumns);
            
            SetColumnLinkedObject(
                grid.Columns.Item("U_SampleId"),
                BoLinkedObject.lf_Items);
            
            SetColumnLinkedObject(
                grid.Columns.Item("DocNum"),
                BoLinkedObject.lf_Items);
            
            SetColumnLinkedObject(
                grid.Columns.Item("U_TestProtocolNo"),
                BoLinkedObject.lf_Items);
            
            SetColumnLinkedObject(
                grid.Columns.Item("U_TestStatus"),
                BoLinkedObject.lf_Items);

            grid.Columns.Item("U_QcTestNo").Visible = false;
        }

        // The enum is stored as its integer value in text form. A column that is not an
        // EditTextColumn makes the cast null and the assignment throw.
        private static void SetColumnLinkedObject(GridColumn gridColumn, BoLinkedObject boLinkedObject)
        {
            (gridColumn as EditTextColumn).LinkedObjectType = ((int)boLinkedObject).ToString();
        }

        // Columns whose UniqueID is in exceptColumns (exact, case-sensitive match) keep their
        // current editable state; all others are set to isEditable.
        private static void SetAllColumnsEditable(SAPbouiCOM.Grid dataGrid, bool isEditable, List<string> exceptColumns)
        {
            foreach (GridColumn column in dataGrid.Columns)
            {
                string uniqueId = column.UniqueID;
                if (!exceptColumns.Contains(uniqueId))
                {
                    SetColumnEditable(column, isEditable);
                }
            }
        }

        // Uses the same exact-match skip rule as SetAllColumnsEditable, but applies it to header
        // sorting.
        private static void SetAllColumnsSortable(SAPbouiCOM.Grid dataGrid, bool isSortable, List<string> exceptColumns)
        {
            foreach (GridColumn column in dataGrid.Columns)
            {
                string uniqueId = column.UniqueID;

                if (!exceptColumns.Contains(uniqueId))
                {
                    SetColumnSortable(column, isSortable);

                }
            }
        }

        // A caption is replaced only when the column id is in the map and the translated text does
        // not start with "Translation". In every other case, including unmapped ids, the caption
        // from the XML layout stays.
        public static void SetGridColumnTranslation(SAPbouiCOM.Grid grid)
        {
            foreach (GridColumn column in grid.Columns)
            {
                string id = column.UniqueID;

                if (TryGetValue(id))
                {
                    string caption = Translation.GetTranslatedColumnName(ColumnNameToTranslationMessageMapping[id]);

                    if (!caption.StartsWith("Translation"))
                    {
                        column.TitleObject.Caption = caption;
                    }
                }
            }
        }

        // Only checks whether the key is present; the caller then reads the value with the
        // indexer.
        private static bool TryGetValue(string id)
        {
            return ColumnNameToTranslationMessageMapping.ContainsKey(id);
        }

        // Despite the parameter name, this works on any grid column and sets only whether its
        // header can be sorted.
        public static void SetColumnSortable(SAPbouiCOM.GridColumn whsCodeColumn, bool sortable)
        {
            whsCodeColumn.TitleObject.Sortable = sortable;
        }

        public static void SetColumnEditable(SAPbouiCOM.GridColumn column, bool isEditable)
        {
            column.Editable = isEditable;
        }

        // For this form type, the manufacturing order series combo and document number box are
        // opened for input, while the MnfOCdTbx box is locked.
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

        // Combos in the first list show only their descriptions, and the batch and lot combos show
        // only their values. The initial capacity of 1 is only a starting size, and the list grows
        // as more ids are added.
        private void InitializeComboBoxControls(SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                List<string> displayDescComboBoxes = new List<string>(1);

                displayDescComboBoxes.Add("SeriesCmb");
                displayDescComboBoxes.Add("StatusCmb");
                displayDescComboBoxes.Add("TstStsCmb");
                displayDescComboBoxes.Add("TrsTypCmb");
                displayDescComboBoxes.Add("MnfSerCmb");
                displayDescComboBoxes.Add("MnfOStCmb");

                ProcessForce.Tools.FormTools.SetExpandType(form, SAPbouiCOM.BoExpandType.et_DescriptionOnly, displayDescComboBoxes);

                List<string> displayOnlyValueComboBoxes = new List<string>();

                displayOnlyValueComboBoxes.Add("MnfBtchCmb");
                displayOnlyValueComboBoxes.Add("MnfLotCmb");

                ProcessForce.Tools.FormTools.SetExpandType(form, SAPbouiCOM.BoExpandType.et_ValueOnly, displayOnlyValueComboBoxes);

                // The test status combo and pass/fail date field are enabled according to the
                // user's permission "DORBEFEN_QCTestStatCtrl".
                ProcessForce.API.UI.Tools.FormTools.SetControlsPermission(form, "TstStsCmb", "DORBEFEN_QCTestStatCtrl");
                ProcessForce.API.UI.Tools.FormTools.SetControlsPermission(form, "PsFDatTbx", "DORBEFEN_QCTestStatCtrl");
            }
        }

        // Returns an empty list, so no controls are handed over for scaling.
        public override List<Control> GetScalingData()
        {
            List<Control> result = new List<Control>(1);

            return result;
        }

        internal partial class Controls
        {
            public Controls() { }

            public partial class SamplesGrid
            {
                public SamplesGrid() { }

                /// <summary>
                /// The list is wrapped in a ReadOnlyCollection, so callers can read the expected
                /// sample grid column ids but cannot add or remove any.
                /// </summary>
                static SamplesGrid()
                {
                    ColumnList = new ReadOnlyCollection<string>(
                        new List<string>
                        {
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
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }

                public class Samples
                {
                    public Samples() { }
                }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists() { }

            public class Transaction
            {
                public Transaction() { }
            }
        }

        #endregion Controls
    }
}
