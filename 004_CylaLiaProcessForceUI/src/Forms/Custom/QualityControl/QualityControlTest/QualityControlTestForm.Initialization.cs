/*
 * Sets up the quality control test form when it loads. The LoadForm attribute ties the form to its
 * XML layout, to object DORBEFEN_OQCT and to the QualityControl licence. InitializeForm prepares
 * the form while it is frozen: it sets up resizing, user fields, the default tab, link buttons,
 * the report type, series combos and the default series and number. It also caches column index
 * maps and then starts a background resize. Most private helpers act only when form.TypeEx equals
 * FormTypeEx. Two static helpers adjust the NCMR inspector field and the "you can also" menu from
 * a loaded IQualityControlTest2 document.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest
{
    [LoadForm("UI/Forms/Custom/QualityControl/QualityControlTest/DORBEFEN_QualityControlTestForm.xml", new string[] { "DORBEFEN_OQCT" }, RequiredLicenceType.QualityControl)]
    internal partial class QualityControlTestForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        // Passes the SAP UI application straight to the base initializer and does no work of its
        // own.
        public QualityControlTestForm(global::SAPbouiCOM.Application application)
            : base(application)
        {
        }

        // Runs every setup step inside one try block. The first exception skips the remaining
        // steps, shows a translated error on the status bar and registers the error. The finally
        // block always makes the form visible and unfreezes it, whether setup succeeded or failed.
        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while many items change. The
                // Freeze(false) call in the finally block balances it.
                form.Freeze(true);
                (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                // An empty document of type DORBEFEN_OQCT is created only so user-defined fields can
                // be placed on the form from its definition.
                UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2, ref form);

                SelectDefaultFolder(form);
                SetMatrixLinkButtons(form);
                // Report type lookup uses the form's TypeEx and the "ProcessForce" group.
                form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                (form.Items.Item("SeriesCmb").Specific as global::SAPbouiCOM.ComboBox).ValidValues.LoadSeries(FormTypeEx, global::SAPbouiCOM.BoSeriesMode.sf_View);
                (form.Items.Item("NcmrNoCmb").Specific as global::SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", global::SAPbouiCOM.BoSeriesMode.sf_View);
                global::SAPbouiCOM.ComboBox cmb = (form.Items.Item("MnfSerCmb").Specific as global::SAPbouiCOM.ComboBox);
                // The manufacturing series combo loads series for object "20" in view mode. The
                // first entry is then selected by index, so the combo starts with a value.
                cmb.ValidValues.LoadSeries("20", global::SAPbouiCOM.BoSeriesMode.sf_View);
                cmb.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
                // These calls run after the series combos are loaded. InitializeComboBoxControls
                // also changes how SeriesCmb and MnfSerCmb show their values.
                this.InitializeYouCanAlsoButton(form);
                this.InitializeComboBoxControls(form);
                SetManufacturingOrderControls(form);

                // GetDefaultSeriesForDocument writes the next document number into newDocNum
                // through its ref parameter and returns the default series.
                int newDocNum = 0;
                int series = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty), FormTypeEx, ref newDocNum);
                global::SAPbouiCOM.DBDataSource tHeaderDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OQCT");
                // Writes the series and number into row 0 of the header data source, so a new
                // document shows them straight away.
                tHeaderDataSource.SetValue("Series", 0, series.ToString());
                tHeaderDataSource.SetValue("DocNum", 0, newDocNum.ToString());

                // Column index maps are cached per form UniqueID under fixed keys. Other code can
                // then find a column's position by its ID without walking the matrix columns
                // again.
                var testResultsMatrix = form.Items.Item("QctTsRMtx").Specific as global::SAPbouiCOM.Matrix;
                var testPropertiesColumnIndexes =
                new Controls.TestResults.Properties.Columns.ColumnIndexes(testResultsMatrix);
                FormDataHolder.SetResource(form.UniqueID, "testPropertiesColumnIndexes", testPropertiesColumnIndexes);

                var itemPropertiesMatrix = form.Items.Item("QctIPrMtx").Specific as global::SAPbouiCOM.Matrix;
                var itemPropertiesColumnIndexes =
                new Controls.ItemProperties.Properties.Columns.ColumnIndexes(itemPropertiesMatrix);
                FormDataHolder.SetResource(form.UniqueID, "itemPropertiesColumnIndexes", itemPropertiesColumnIndexes);

                //resizing form
                Thread questionThread = new Thread(() =>
                {
                    // Every exception on the worker thread is swallowed. An unhandled exception on
                    // a .NET thread would end the whole process.
                    try
                    {
                        // The 100 ms pause normally lets InitializeForm reach its finally block,
                        // where the form is shown and unfrozen, before the resize runs.
                        Thread.Sleep(100);
                        form.Freeze(true);
                        try
                        {
                            // Each dimension is clamped to at least its size from the XML layout.
                            // For example, a height of 400 with an original of 500 becomes 500,
                            // while 600 stays 600.
                            int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                            int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                            form.Resize(width, height);
                            // In the maximized state, the batch and serial number matrices are set
                            // to a fixed width of 170.
                            if (form.State == global::SAPbouiCOM.BoFormStateEnum.fs_Maximized)
                            {
                                form.Items.Item("QctBnMtx").Width = 170;
                                form.Items.Item("QctSnMtx").Width = 170;
                            }
                        }
                        finally
                        {
                            // The inner finally unfreezes the form even when the resize throws.
                            form.Freeze(false);
                        }
                    }
                    catch
                    {
                    }
                });
                // The thread is started and never joined, so InitializeForm returns without
                // waiting for the resize.
                questionThread.Start();
            }
            catch (Exception ex)
            {
                // The exception message fills the translated "form init error" text on the status
                // bar. The error is then also registered with the exception handler.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is shown even when setup failed partway through.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Lists, by item UID, the controls the resizer scales: 11 entries take two flags and the
        // three attachment buttons take one. The starting capacity of 1 is only a hint, and the
        // list grows to hold all 14 entries.
        public override List<Control> GetScalingData()
        {
            var scalingData = new List<Control>(1);
            scalingData.Add(new Control("rectangle", true, true));
            scalingData.Add(new Control("QctDefMtx", true, false));
            scalingData.Add(new Control("RmkTbx", true, true));

            scalingData.Add(new Control("QctBnMtx", true, false));
            scalingData.Add(new Control("QctSnMtx", true, false));
            scalingData.Add(new Control("QctIPrMtx", true, true));
            scalingData.Add(new Control("QctTsRMtx", true, true));
            scalingData.Add(new Control("QctRscMtx", true, true));
            scalingData.Add(new Control("QctItmMtx", true, true));
            scalingData.Add(new Control("InstrTbx", true, true));
            scalingData.Add(new Control("QctAttMtx", true, true));

            scalingData.Add(new Control("AttBrwBtn", false));
            scalingData.Add(new Control("AttDspBtn", false));
            scalingData.Add(new Control("AttDelBtn", false));

            return scalingData;
        }

        // Opens the test results tab first, but only for this form type.
        private void SelectDefaultFolder(global::SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                (form.Items.Item("TstRstTab").Specific as global::SAPbouiCOM.Folder).Select();
            }
        }

        // For this form type, the manufacturing order series and document number become editable.
        // MnfOCdTbx is locked.
        private void SetManufacturingOrderControls(global::SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                form.Items.Item("MnfSerCmb").Enabled = true;
                form.Items.Item("MnfDcNTbx").Enabled = true;
                form.Items.Item("MnfOCdTbx").Enabled = false;
            }
        }

        // Configures the code and warehouse columns of the resource and item matrices as link
        // buttons. Each column gets a linked object kind together with its object type string.
        private void SetMatrixLinkButtons(global::SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                global::SAPbouiCOM.Matrix mtx = null;
                mtx = form.Items.Item("QctRscMtx").Specific as global::SAPbouiCOM.Matrix;
                SAPbouiCOM.LinkedButton linkedBtn = mtx.Columns.Item("rscCodCol").ExtendedObject;
                linkedBtn.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_Items;
                linkedBtn.LinkedObjectType = "4";

                linkedBtn = mtx.Columns.Item("whsCodCol").ExtendedObject;
                linkedBtn.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_Warehouses;
                linkedBtn.LinkedObjectType = "64";

                mtx = form.Items.Item("QctItmMtx").Specific as global::SAPbouiCOM.Matrix;
                linkedBtn = mtx.Columns.Item("itmCodCol").ExtendedObject;
                linkedBtn.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_Items;
                linkedBtn.LinkedObjectType = "4";

                linkedBtn = mtx.Columns.Item("whsCodCol").ExtendedObject;
                linkedBtn.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_Warehouses;
                linkedBtn.LinkedObjectType = "64";
            }
        }

        // Makes the NCMR inspector code field editable in all modes (mask -1) only when U_Ncmr is
        // exactly "Y". Any other value, including null, makes it read-only.
        internal static void SetNcmrInspectorEditText(global::SAPbouiCOM.Form form, global::CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2.IQualityControlTest2 udo)
        {
            var items = form.Items;
            var tbxInspectorCode = items.Item("NcInCdTbx");
            try
            {
                var modeVisualBehavior = udo.U_Ncmr == "Y" ? global::SAPbouiCOM.BoModeVisualBehavior.mvb_True : global::SAPbouiCOM.BoModeVisualBehavior.mvb_False;
                tbxInspectorCode.SetAutoManagedAttribute(global::SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, modeVisualBehavior);
            }
            finally
            {
                // The finally block releases the item and the Items collection COM references,
                // even when setting the attribute fails.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tbxInspectorCode, items);
            }
        }

        // Sets the translated caption and shows only descriptions in the "you can also" button
        // combo.
        private void InitializeYouCanAlsoButton(global::SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                var youCanAlsoBtn = form.Items.Item("YoCnAlBtn").Specific as ButtonCombo;
                youCanAlsoBtn.Caption = Translation.GetTranslatedMessage("DORBEFEN_QCTest_YouCanAlso");
                youCanAlsoBtn.ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            }
        }

        // Rebuilds the "you can also" menu: it clears every existing entry, then adds the same
        // nine fixed entries. Calling it again never leaves duplicates.
        internal static void AddValidateValuesToYouCanAlsoButton(global::SAPbouiCOM.Form form, global::CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2.IQualityControlTest2 udo)
        {
            var items = form.Items;
            var btnItem = items.Item("YoCnAlBtn");
            var youCanAlsoBtn = btnItem.Specific as ButtonCombo;
            try
            {
                // Entries are removed from the last index down, so removing one does not shift the
                // ones still to be removed. For example, with 3 entries it removes index 2, then
                // 1, then 0.
                for (int i = youCanAlsoBtn.ValidValues.Count - 1; i >= 0; i--)
                {
                    youCanAlsoBtn.ValidValues.Remove(i, BoSearchKey.psk_Index);
                }

                // Each value is a short code for one action. Most descriptions join two translated
                // phrases with a space, one naming the action and one naming the direction to or
                // from the QC warehouse.
                youCanAlsoBtn.ValidValues.Add("NC", Translation.GetTranslatedMessage("DORBEFEN_QCTest_CreateNCMRTest"));
                youCanAlsoBtn.ValidValues.Add("STA->QcWhs", string.Format("{0} {1}", Translation.GetTranslatedMessage("DORBEFEN_QCTest_CreateStockTransfer"), Translation.GetTranslatedMessage("DORBEFEN_QCTest_StockTransferToQCWarehouse")));
                youCanAlsoBtn.ValidValues.Add("TRA->QcWhs", string.Format("{0} {1}", Translation.GetTranslatedMessage("DORBEFEN_QCTest_CreateStockTransferRequest"), Translation.GetTranslatedMessage("DORBEFEN_QCTest_StockTransferToQCWarehouse")));
                youCanAlsoBtn.ValidValues.Add("STA<-QcWhs", string.Format("{0} {1}", Translation.GetTranslatedMessage("DORBEFEN_QCTest_CreateStockTransfer"), Translation.GetTranslatedMessage("DORBEFEN_QCTest_StockTransferFromQCWarehouse")));
                youCanAlsoBtn.ValidValues.Add("TRA<-QcWhs", string.Format("{0} {1}", Translation.GetTranslatedMessage("DORBEFEN_QCTest_CreateStockTransferRequest"), Translation.GetTranslatedMessage("DORBEFEN_QCTest_StockTransferFromQCWarehouse")));
                youCanAlsoBtn.ValidValues.Add("ST->QcWhs", string.Format("{0} {1}", Translation.GetTranslatedMessage("DORBEFEN_QCTest_CreateStockTransferForSampleSize"), Translation.GetTranslatedMessage("DORBEFEN_QCTest_StockTransferToQCWarehouse")));
                youCanAlsoBtn.ValidValues.Add("TR->QcWhs", string.Format("{0} {1}", Translation.GetTranslatedMessage("DORBEFEN_QCTest_CreateStockTransferRequestForSampleSize"), Translation.GetTranslatedMessage("DORBEFEN_QCTest_StockTransferToQCWarehouse")));
                youCanAlsoBtn.ValidValues.Add("ST<-QcWhs", string.Format("{0} {1}", Translation.GetTranslatedMessage("DORBEFEN_QCTest_CreateStockTransferForSampleSize"), Translation.GetTranslatedMessage("DORBEFEN_QCTest_StockTransferFromQCWarehouse")));
                youCanAlsoBtn.ValidValues.Add("TR<-QcWhs", string.Format("{0} {1}", Translation.GetTranslatedMessage("DORBEFEN_QCTest_CreateStockTransferRequestForSampleSize"), Translation.GetTranslatedMessage("DORBEFEN_QCTest_StockTransferFromQCWarehouse")));

            }
            finally
            {
                // The finally block releases the button, its item and the Items collection, even
                // if the menu rebuild throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(youCanAlsoBtn, btnItem, items);
            }
        }

        // For this form type, header combos and selected matrix columns show only descriptions.
        // The test status combo and the pass/fail date then get permission-based editing.
        private void InitializeComboBoxControls(global::SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                (form.Items.Item("SeriesCmb").Specific as global::SAPbouiCOM.ComboBox).ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                (form.Items.Item("StatusCmb").Specific as global::SAPbouiCOM.ComboBox).ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                (form.Items.Item("TstStsCmb").Specific as global::SAPbouiCOM.ComboBox).ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                (form.Items.Item("InvMovCmb").Specific as global::SAPbouiCOM.ComboBox).ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                (form.Items.Item("TrsTypCmb").Specific as global::SAPbouiCOM.ComboBox).ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                (form.Items.Item("MnfSerCmb").Specific as global::SAPbouiCOM.ComboBox).ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                (form.Items.Item("MnfOStCmb").Specific as global::SAPbouiCOM.ComboBox).ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                (form.Items.Item("TrsRefTCmb").Specific as global::SAPbouiCOM.ComboBox).ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                (form.Items.Item("QctTsRMtx").Specific as global::SAPbouiCOM.Matrix).Columns.Item("exprCol").ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                (form.Items.Item("QctTsRMtx").Specific as global::SAPbouiCOM.Matrix).Columns.Item("pasFalCol").ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                (form.Items.Item("QctIPrMtx").Specific as global::SAPbouiCOM.Matrix).Columns.Item("iprExpCol").ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                (form.Items.Item("QctIPrMtx").Specific as global::SAPbouiCOM.Matrix).Columns.Item("pasFalCol").ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                // Whether the test status and pass/fail date can be edited depends on the
                // DORBEFEN_QCTestStatCtrl permission.
                QualityControlTestTools.SetControlsPermission(form, "TstStsCmb", "DORBEFEN_QCTestStatCtrl");
                QualityControlTestTools.SetControlsPermission(form, "PsFDatTbx", "DORBEFEN_QCTestStatCtrl");

            }
        }

        // A static property over the field isFileDialogDisplayed, so every instance and thread
        // sees one shared value.
        public static bool IsFileDialogDisplayed { get => isFileDialogDisplayed; set => isFileDialogDisplayed = value; }

        #region inner classes

        internal partial class Controls
        {
        }

        internal partial class ContextMenu
        {
        }

        internal partial class DataSources
        {
        }

        internal partial class ChooseFromLists
        {
        }
        #endregion


    }
}
