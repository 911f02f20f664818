/*
 * Sets up the quality control test pool form when it loads and configures the samples grid and the
 * pool's mapping tables. InitializeForm freezes the form, initializes user fields from an empty
 * test pool document, loads document series, applies a default transaction type and sets combo
 * boxes and manufacturing order controls; a background thread then resizes the form to at least
 * its original XML size. SetGridStateSamples, SetGridColumnTranslation and the column helpers act
 * on any grid passed to them and share the static ColumnNameToTranslationMessageMapping. The
 * nested classes hold column identifiers and groupings for other code to reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using CylaLia.Core.Messaging;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.ChooceFromList;
using CylaLia.Core.UI.Collections;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Resizing.Methods;
using CylaLia.Core.UI.Resizing.Types;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.UDF;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ProductionStandardCycleSimulation;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.API.StaticModel;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.UserFields;
using CylaLia.ProcessForce.CostAccounting.Forms;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.Utils;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using FormTools = CylaLia.ProcessForce.Tools.FormTools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestPool
{
    /// <summary>
    /// Registers the form type with its XML layout path and passes two licence types to the loader.
    /// </summary>
    [LoadForm("DORBEFEN_QCPool",
       @"UI/Forms/Custom/QualityControl/QualityControlTestPool/DORBEFEN_QualityControlTestPoolForm.xml",
       "DORBEFEN_QCPool",
       RequiredLicenceType.PPSBasic,
       RequiredLicenceType.ProdBasic)]
    internal class QualityControlTestPoolForm : AbstractFormInitializer
    {
        public QualityControlTestPoolForm(Application application) : base(application)
        {
        }

        /// <summary>
        /// Freezing first and unfreezing in the finally block keeps the form from redrawing during
        /// setup; the finally block also makes the form visible and unfrozen even when a step
        /// throws, so a failed setup still shows the form.
        /// </summary>
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                // The document is created with an empty key, and here it is used only as the
                // source of the user-defined field definitions that InitializeUserFields adds to
                // the form.
                IQualityControlTestPool testPool = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.QualityControlTestPool);

                UDFInitializator.InitializeUserFields(testPool, ref form);

                // The report type is looked up by the form's own TypeEx, with an empty first
                // argument and the "ProcessForce" add-on name.
                form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");

                ComboBox seriesCombo = form.Items.Item("SeriesCmb").Specific as ComboBox;

                // In find mode the series list is loaded for viewing; in every other mode it is
                // loaded for adding a new document.
                seriesCombo.ValidValues.LoadSeries(FormTypeEx,
                    form.Mode == BoFormMode.fm_FIND_MODE ? BoSeriesMode.sf_View : BoSeriesMode.sf_Add);

                (form.Items.Item("TrsTypCmb").Specific as ComboBox).Select(0, BoSearchKey.psk_Index);
                // Selecting index 0 is followed by a direct call to the transaction type handler,
                // so the controls that depend on the transaction type are set for that default
                // choice.
                QualityControlTestPoolEventHandler.TransactionTypeComboBoxSelectedAfter(form, true);
                SetNcmrInspectorEditText(form);
                InitializeComboBoxControls(form);
                SetManufacturingOrderControls(form);
                // The first series is selected after the other controls are configured.
                seriesCombo.Select(0, BoSearchKey.psk_Index);
                // The thread waits 100 ms, so the resize normally runs after InitializeForm has
                // returned and the finally block has unfrozen the form; any exception inside the
                // thread is swallowed.
                new Thread(() =>
                    {
                        try
                        {
                            Thread.Sleep(100);
                            form.Freeze(true);
                            // Each dimension is raised to its original XML value but never
                            // reduced: a form 400 high with an original height of 500 becomes 500,
                            // while one 600 high stays 600.
                            int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                            int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                            form.Resize(width, height);
                            form.Freeze(false);
                        }
                        catch { }
                    })
                    .Start();
            }
            catch (Exception e)
            {
                // The exception message is shown in the status bar and also registered as a
                // critical error.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[]
                {
                    e.Message
                });
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, isCritical: true, exception: e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// No controls are registered for scaling; the list is created with capacity 1 but returned
        /// empty.
        /// </summary>
        public override List<Control> GetScalingData()
        {
            List<Control> controls = new List<Control>(1);

            return controls;
        }

        /// <summary>
        /// The except list is empty, so every column is made read-only and sortable. Four columns
        /// then get item links, which requires each of them to be an EditTextColumn, and the
        /// U_QcTestNo column is hidden.
        /// </summary>
        internal static void SetGridStateSamples(Grid grid)
        {
            List<string> columnsNonEditableAndSortable = new List<string>();

            SetAllColumnsEditable(grid, false, columnsNonEditableAndSortable);
            SetAllColumnsSortable(grid, true, columnsNonEditableAndSortable);

            SetColumnLinkedObject(grid.Columns.Item("U_SampleId"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("DocNum"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("U_TestProtocolNo"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("U_TestStatus"), BoLinkedObject.lf_Items);
            grid.Columns.Item("U_QcTestNo").Visible = false;
        }

        /// <summary>
        /// LinkedObjectType takes a string, so the enum's integer value is converted to its decimal
        /// text.
        /// </summary>
        private static void SetColumnLinkedObject(GridColumn gridColumn, BoLinkedObject boLinkedObject)
        {
            (gridColumn as EditTextColumn).LinkedObjectType = ((int)boLinkedObject).ToString();
        }

        /// <summary>
        /// Columns whose UniqueID appears in exceptColumns are left unchanged; the match is exact
        /// and case-sensitive.
        /// </summary>
        private static void SetAllColumnsEditable(Grid dataGrid, bool isEditable, List<string> exceptColumns)
        {
            foreach (GridColumn column in dataGrid.Columns)
            {
                string columnUniqueID = column.UniqueID;
                if (exceptColumns.Contains(columnUniqueID))
                    continue;

                SetColumnEditable(column, isEditable);
            }
        }

        /// <summary>
        /// Works like SetAllColumnsEditable, but sets the title's sortable flag instead of the
        /// column's editable flag.
        /// </summary>
        private static void SetAllColumnsSortable(Grid dataGrid, bool isSortable, List<string> exceptColumns)
        {
            foreach (GridColumn column in dataGrid.Columns)
            {
                string columnUniqueID = column.UniqueID;
                if (exceptColumns.Contains(columnUniqueID))
                    continue;

                SetColumnSortable(column, isSortable);
            }
        }

        /// <summary>
        /// Only columns whose UniqueID is a key in the mapping are retitled. DocNum and U_QcTestNo
        /// map to the same message, so they get the same caption. A translated caption that begins
        /// with "Translation" is not applied, and the column keeps its current title.
        /// </summary>
        public static void SetGridColumnTranslation(Grid grid)
        {
            foreach (GridColumn column in grid.Columns)
            {
                var columnId = column.UniqueID;
                if (TryGetValue(columnId))
                {
                    var caption = Core.Translations.Translation.GetTranslatedColumnName(ColumnNameToTranslationMessageMapping[columnId]);
                    if (!caption.StartsWith("Translation"))
                    {
                        column.TitleObject.Caption = caption;
                    }
                }
            }
        }

        /// <summary>
        /// Checks only that the key exists; the caller reads the value with a second lookup.
        /// </summary>
        private static bool TryGetValue(string id)
        {
            return ColumnNameToTranslationMessageMapping.ContainsKey(id);
        }

        public static void SetColumnSortable(GridColumn whsCodeColumn, bool sortable)
        {
            whsCodeColumn.TitleObject.Sortable = sortable;
        }

        public static void SetColumnEditable(GridColumn column, bool isEditable)
        {
            column.Editable = isEditable;
        }

        /// <summary>
        /// Applies only to this form type: the manufacturing series combo box and document number
        /// field are enabled, and MnfOCdTbx is disabled.
        /// </summary>
        private void SetManufacturingOrderControls(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                form.Items.Item("MnfSerCmb").Enabled = true;
                form.Items.Item("MnfDcNTbx").Enabled = true;
                form.Items.Item("MnfOCdTbx").Enabled = false;
            }
        }

        private void SetNcmrInspectorEditText(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
            }
        }

        /// <summary>
        /// These combo boxes show descriptions only, while the batch and lot combo boxes show
        /// values only. Whether the test status combo box and the PsFDatTbx field can be edited
        /// depends on the DORBEFEN_QCTestStatCtrl permission.
        /// </summary>
        private void InitializeComboBoxControls(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                // The initial capacity of 1 is only a hint; the list grows to six entries and is
                // cleared and reused for the second group.
                List<string> comboBoxIds = new List<string>(1);
                comboBoxIds.Add("SeriesCmb");
                comboBoxIds.Add("StatusCmb");
                comboBoxIds.Add("TstStsCmb");
                comboBoxIds.Add("TrsTypCmb");
                comboBoxIds.Add("MnfSerCmb");
                comboBoxIds.Add("MnfOStCmb");
                FormTools.SetExpandType(form, BoExpandType.et_DescriptionOnly, comboBoxIds);

                // Clearing is needed so the value-only call receives just the batch and lot combo
                // boxes and not the six description-only ones.
                comboBoxIds.Clear();
                comboBoxIds.Add("MnfBtchCmb");
                comboBoxIds.Add("MnfLotCmb");
                FormTools.SetExpandType(form, BoExpandType.et_ValueOnly, comboBoxIds);

                global::CylaLia.ProcessForce.API.UI.Tools.FormTools.SetControlsPermission(form,
                    new string[] { "TstStsCmb", "PsFDatTbx" },
                    "DORBEFEN_QCTestStatCtrl",
                    BoAutoManagedAttr.ama_Editable);
            }
        }

        #region Mappings

        /// <summary>
        /// Maps grid column UniqueIDs to translation message keys. The field is public, static and
        /// mutable, so every form instance shares it, and changes made by any caller affect later
        /// SetGridColumnTranslation calls.
        /// </summary>
        public static Dictionary<string, string> ColumnNameToTranslationMessageMapping = new Dictionary<string, string>
        {
            {"DocNum", "QualityControlTestPoolU_QcTestNoColumn"},
            {"U_QcTestNo", "QualityControlTestPoolU_QcTestNoColumn"},
            {"U_TestProtocolNo", "QualityControlTestPoolU_TestProtocolNoColumn"},
            {"U_SampleId", "QualityControlTestPoolU_SampleIdColumn"},
            {"U_Description", "QualityControlTestPoolU_DescriptionColumn"},
            {"Series", "QualityControlTestPoolU_SeriesColumn"},
            {"U_TestStatus", "QualityControlTestPoolU_TestStatusColumn"},
            {"U_InsCode", "QualityControlTestPoolU_InsCodeColumn"},
            {"U_Created", "QualityControlTestPoolU_CreatedColumn"},
            {"U_Start", "QualityControlTestPoolU_StartColumn"},
            {"U_Closed", "QualityControlTestPoolU_ClosedColumn"},
            {"U_PassFailDate", "QualityControlTestPoolU_PassFailDateColumn"},
        };

        #endregion

        #region Controls 

        internal class Controls
        {
            #region SamplesGrid

            public class SamplesGrid
            {
                #region Columns identifiers


                /// <summary>
                /// Holds the same twelve column identifiers as the translation mapping, in the
                /// order the samples grid lists them; the read-only wrapper stops callers from
                /// adding or removing entries.
                /// </summary>
                public static readonly ReadOnlyCollection<string> ColumnList;

                /// <summary>
                /// The static constructor runs once, before the first access to ColumnList.
                /// </summary>
                static SamplesGrid()
                {
                    ColumnList = new ReadOnlyCollection<string>(new List<string>()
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

                #endregion
            }

            #endregion
        }

        #endregion

        #region DataSources

        internal class DataSources
        {
            #region UserDataSources

            internal class UserDataSources
            {
                public class Samples
                {
                }
            }

            #endregion
        }

        #endregion

        #region ChooseFromLists

        internal class ChooseFromLists
        {
            #region Transactions

            public class Transaction
            {
            }

            #endregion
        }

        #endregion
    }
}
