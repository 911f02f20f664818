/*
 * Sets up the quality control test pool form on load and supplies static helpers for its samples
 * grid. InitializeForm freezes the form, refreshes the registered resizer, adds user-defined
 * fields based on a new test pool document and sets the report type. It then fills and selects the
 * series combo boxes, configures combo box display and permissions, and enables the manufacturing
 * order controls. Last, it starts a short-lived thread that enlarges the form to at least its XML
 * size. The static grid helpers make every samples column read-only and sortable, link four
 * columns to the item object type, hide the test number column, and replace column captions with
 * translations from a shared column-to-message mapping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.WinForms;
using System.Linq;
using CylaLia.Core.Messaging;
using CylaLia.Core.UI.Collections;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestPool
{
    [LoadForm(@"UI/Forms/Custom/QualityControl/QualityControlTestPool/DORBEFEN_QualityControlTestPoolForm.xml", new string[]
    {
        "DORBEFEN_QCPool"
    }, RequiredLicenceType.ProductionOrder)]
    internal class QualityControlTestPoolForm : AbstractFormInitializer
    {
        public QualityControlTestPoolForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Paired with Freeze(false) in the finally block. The next statement casts the
                // event registered for FormTypeEx to ApplicationItemEvent and has its resizer read
                // the freshly loaded form.
                form.Freeze(true);
                
                (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                
                // Creates a new test pool document through the UDO factory with an empty key. It
                // hands that document, with the form passed by reference, to InitializeUserFields
                // for the user-defined field setup.
                CylaLia.ProcessForce.API.UI.Tools.UDFInitializator.InitializeUserFields((CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool.IQualityControlTestPool)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.enQualityControlTestPool), ref form);
                
                // The report type is resolved from the form's TypeEx and the "ProcessForce" group,
                // with an empty first argument.
                form.ReportType = CylaLia.Core.UI.Tools.ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                ComboBox seriesComboBox = form.Items.Item("SeriesCmb").Specific as ComboBox;
                // The form's own series come from the numbering for FormTypeEx. The manufacturing
                // series combo is filled from object type "20", and its first entry is selected at
                // once.
                seriesComboBox.ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_View);
                ComboBox mnfSeriesComboBox = form.Items.Item("MnfSerCmb").Specific as ComboBox;
                mnfSeriesComboBox.ValidValues.LoadSeries("20", BoSeriesMode.sf_View);
                mnfSeriesComboBox.Select(0, BoSearchKey.psk_Index);
                // Each of these three helpers returns early unless the form's TypeEx equals
                // FormTypeEx, so a form of another type passes through unchanged.
                this.SetNcmrInspectorEditText(form);
                this.InitializeComboBoxControls(form);
                this.SetManufacturingOrderControls(form);
                seriesComboBox.Select(0, BoSearchKey.psk_Index);
                // Runs on a separate thread after a 100 ms pause, apart from the load sequence.
                // The form grows to at least its XML size in each direction. For example, a form
                // of 600 by 400 with an XML size of 800 by 300 is resized to 800 wide and 400
                // high.
                Thread initThread = new Thread(() =>
                {
	                try
	                {
		                Thread.Sleep(100);
		                form.Freeze(true);
		                int formHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
		                int formWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
		                form.Resize(formWidth, formHeight);
		                form.Freeze(false);
	                }
	                catch
	                {
		                // Any exception on this thread is swallowed; an unhandled exception on a
		                // plain Thread would end the whole process.
		                ;
	                }
                });
                initThread.Start();
            }
            catch (Exception e)
            {
                // A failed step shows a status bar error using the message key
                // "DORBEFEN_ProcessForceForm_FormInitError" and registers the exception. Because
                // Start is the last statement in the try, the resize thread is not started in that
                // case.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(
                    "DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Returns an empty list, so this form hands no controls to the scaling logic.
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
	        return new List<CylaLia.Core.UI.Resizing.Control>(1);
        }
        
        // Every column becomes read-only and sortable, because the exception list passed to both
        // helpers is empty. U_SampleId, DocNum, U_TestProtocolNo and U_TestStatus get the item
        // linked object, and U_QcTestNo is hidden; these five columns are looked up by ID.
        internal static void SetGridStateSamples(Grid grid)
        {
            var allColumnsExceptFromFirstRow =
                new List<string>();
            SetAllColumnsEditable(grid, false, allColumnsExceptFromFirstRow);
            SetAllColumnsSortable(grid, true, allColumnsExceptFromFirstRow);
            SetColumnLinkedObject(grid.Columns.Item("U_SampleId"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("DocNum"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("U_TestProtocolNo"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("U_TestStatus"), BoLinkedObject.lf_Items);
            grid.Columns.Item("U_QcTestNo").Visible = false;
        }

        // The column must be an edit text column, because the as cast gives null for any other
        // type and the assignment then throws. The linked object type is the enum's numeric value
        // written as a string.
        private static void SetColumnLinkedObject(GridColumn gridColumn, BoLinkedObject boLinkedObject)
        {
            (gridColumn as EditTextColumn).LinkedObjectType = ((int) boLinkedObject).ToString();
        }

        // Applies isEditable to each column whose UniqueID is not in exceptColumns;
        // SetAllColumnsSortable below does the same for sorting.
        private static void SetAllColumnsEditable(Grid dataGrid, bool isEditable, List<string> exceptColumns)
        {
            foreach (GridColumn gridColumn in dataGrid.Columns)
            {
                var columnId = gridColumn.UniqueID;

                if (!exceptColumns.Contains(columnId))
                {
                    SetColumnEditable(gridColumn, isEditable);
                }
            }
        }

        private static void SetAllColumnsSortable(Grid dataGrid, bool isSortable, List<string> exceptColumns)
        {
            foreach (GridColumn gridColumn in dataGrid.Columns)
            {
                var columnId = gridColumn.UniqueID;

                if (!exceptColumns.Contains(columnId))
                {
                    SetColumnSortable(gridColumn, isSortable);
                }
            }
        }

        // Maps grid column IDs to translation message keys. DocNum and U_QcTestNo share one key,
        // so both get the same caption. The static constructor at the end of the class assigns
        // this field again, and its dictionary is the one in effect.
        private static readonly
            Dictionary<string, string> ColumnNameToTranslationMessageMapping = new Dictionary<string, string>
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
                {"U_PassFailDate", "QualityControlTestPoolU_PassFailDateColumn"}
            };

        // Only columns with a mapping entry are changed. A result starting with "Translation" is
        // taken as a missing translation, so the caption from the form XML stays; otherwise the
        // translated text replaces it.
        public static void SetGridColumnTranslation(Grid grid)
        {
            foreach (GridColumn column in grid.Columns)
            {
                var id = column.UniqueID;
                if (TryGetValue(id))
                {
                    string columnName = Translation.GetTranslatedColumnName(
                        ColumnNameToTranslationMessageMapping[id]);

                    if (!columnName.StartsWith("Translation"))
                    {
                        column.TitleObject.Caption = columnName;
                    }
                }
            }
        }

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

        // Applies only to this form type: the manufacturing series combo and document number box
        // are enabled, and MnfOCdTbx is disabled.
        private void SetManufacturingOrderControls(Form form)
        {
	        if (form.TypeEx != FormTypeEx) return;
	        form.Items.Item("MnfSerCmb").Enabled = true;
	        form.Items.Item("MnfDcNTbx").Enabled = true;
	        form.Items.Item("MnfOCdTbx").Enabled = false;
        }

        private void SetNcmrInspectorEditText(Form form)
        {
            if (form.TypeEx != FormTypeEx) return;
        }

        // The same list is filled twice. First it holds the six combo boxes that show descriptions
        // only; after Clear, it holds the batch and lot combos that show values only.
        private void InitializeComboBoxControls(Form form)
        {
            if (form.TypeEx != FormTypeEx) return;
            var comboBoxControlsDescriptiveOnly = new List<string>(1);
            comboBoxControlsDescriptiveOnly.Add("SeriesCmb");
            comboBoxControlsDescriptiveOnly.Add("StatusCmb");
            comboBoxControlsDescriptiveOnly.Add("TstStsCmb");
            comboBoxControlsDescriptiveOnly.Add("TrsTypCmb");
            comboBoxControlsDescriptiveOnly.Add("MnfSerCmb");
            comboBoxControlsDescriptiveOnly.Add("MnfOStCmb");
            CylaLia.ProcessForce.Tools.FormTools.SetExpandType(form, SAPbouiCOM.BoExpandType.et_DescriptionOnly, comboBoxControlsDescriptiveOnly);
            comboBoxControlsDescriptiveOnly.Clear();
            comboBoxControlsDescriptiveOnly.Add("MnfBtchCmb");
            comboBoxControlsDescriptiveOnly.Add("MnfLotCmb");
            CylaLia.ProcessForce.Tools.FormTools.SetExpandType(form, SAPbouiCOM.BoExpandType.et_ValueOnly, comboBoxControlsDescriptiveOnly);
            // Editing of test status and pass/fail date is governed by the "DORBEFEN_QCTestStatCtrl"
            // permission.
            QualityControlTestTools.SetControlsPermission(form, "TstStsCmb", "DORBEFEN_QCTestStatCtrl");
            QualityControlTestTools.SetControlsPermission(form, "PsFDatTbx", "DORBEFEN_QCTestStatCtrl");
        }


        #region UI declarations

		internal partial class Controls
		{
			public Controls()
			{
			}
		}

		internal partial class DataSources
		{
			public DataSources()
			{
			}
		}

		internal partial class ChooseFromLists
		{
			public ChooseFromLists()
			{
			}
		}

        #region Form Parent Controls

        internal partial class Controls
		{
			public partial class SamplesGrid
			{
				public SamplesGrid()
				{
				}

				static SamplesGrid()
				{ 
					// Fixed order of the samples grid column IDs; the read-only wrapper keeps
					// callers from changing the shared list.
					ColumnList = new ReadOnlyCollection<string>(new List<string>() { "U_SampleId",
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
																																													 "U_PassFailDate" });
				}

				public static readonly ReadOnlyCollection<string> ColumnList;
			}
		}

		#endregion
		#region Form Parent DataSources

		internal partial class DataSources
		{
			internal partial class UserDataSources
			{
				public UserDataSources()
				{
				}
			}
		}

		#endregion
		#region Main menu Parent DataSources

		internal partial class ChooseFromLists
		{
			public class Transaction
			{
				public Transaction()
				{
				}
			}
		}

		internal partial class DataSources
		{
			internal partial class UserDataSources
			{
				public class Samples
				{
					public Samples()
					{
					}
				}
			}
		}
        #endregion
        #endregion

        // Runs after the static field initializers and replaces
        // ColumnNameToTranslationMessageMapping with a dictionary holding the same twelve entries.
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
	}
}
