/*
 * Prepares the operation time recording document form and offers helpers for its series and
 * dimension columns. InitializeForm runs with the form frozen. It hides one of two account columns
 * based on a company setting, adds user fields from a new UDO, and fills the series and Copy To
 * combos. For a new document it presets Series and DocNum in the @DORBEFEN_OOTR data source, then
 * sets up distribution rule columns and passes the UDO through the form. It hides the branch
 * column when branches are off and restores at least the size given in the form XML. Errors are
 * shown and registered, never rethrown, and the form is made visible in every case.
 */
using System;
using System.Collections.Generic;



using CylaLia.ProcessForce.Controls;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

using CylaLia.DataAccess;
using CylaLia.Core.UI.Menu;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;


using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Items;

using CylaLia.Core.DI;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.API.Tools;

using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings
{
    [LoadForm(XmlFile: @"UI\Forms\Custom\OperationTimeRecordings\DORBEFEN_OperationTimeRecordingsForm.xml", SQL: new string[] { "DORBEFEN_86" }, RequiredEnterpriseLicense: RequiredLicenceType.MarketingDocuments, RequiredProcessForceLicense: RequiredLicenceType.StagesConsumptionProductionReceipt)]
    public class OperationTimeRecordingsForm : AbstractFormInitializer
    {
        public OperationTimeRecordingsForm(Application appl) : base(appl)
        { }
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                var linesMatrix = form.Items.Item("lines").Specific as Matrix;
                // Reads EnbSgmnAct from CINF. When it is exactly "Y" the acctccol column is
                // hidden, otherwise AcCo2Col is, so exactly one of the two account columns stays
                // visible. A null result throws here and ends initialization in the catch block.
                if (QueryManager.ExecuteSimpleQuery<string>(string.Empty, "CINF", "EnbSgmnAct").Equals("Y", StringComparison.InvariantCulture))
                    linesMatrix.Columns.Item("acctccol").Visible = false;
                else
                    linesMatrix.Columns.Item("AcCo2Col").Visible = false;

                Items oItems = form.Items;

                var mUDO = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTR_UDO);
                UDFInitializator.InitializeUserFields(mUDO, ref form);

                ComboBox cbxSeries = oItems.Item("preSrsCbx").Specific as ComboBox;
                cbxSeries.ExpandType = BoExpandType.et_DescriptionOnly;

                EditText edtDocNum = oItems.Item("porDNmBox").Specific as EditText;

                ((ButtonCombo)oItems.Item("CpyTo").Specific).ValidValues.Add("TOADT", Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyToAdt"));
                // Loads the series valid for adding this form type; the count checked below
                // depends on this list.
                cbxSeries.ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_Add);

                ((ButtonCombo)oItems.Item("CpyTo").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                UITools.SetExpandTypeToCombobox(form, "lines", new string[] { "oprstat", "ttcol" }, BoExpandType.et_DescriptionOnly);
                
                // Runs only when at least one series exists. The mode becomes add unless the form
                // is in view mode. The default series and the document number returned through ref
                // DocNum are then written to row 0 of the header data source.
                if (cbxSeries.ValidValues.Count > 0)
                {
                if(form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_ADD_MODE;
                    int DocNum = 0;
                    int Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), FormTypeEx, ref DocNum);
                    
                    DBDataSource dataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR");
                    dataSource.SetValue("Series", 0, Series.ToString());
                    dataSource.SetValue("DocNum", 0, DocNum.ToString());
                }
                
                form.Settings.MatrixUID = "lines";

                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(mUDO, ref form);

                UIUDOBean uiUDO = mUDO as UIUDOBean;

                // Runs after Series, DocNum and the distribution rule columns are set up, so
                // LoadFromForm sees those values; LoadToForm then follows on the same form.
                uiUDO.LoadFromForm(form);
                uiUDO.LoadToForm(form);

                if (ItemUtils.BrancheEnabled() == false)
                {
                    Matrix mtrObject = oItems.Item("lines").Specific as Matrix;
                    Column oBranchCol = mtrObject.Columns.Item("branch");
                    oBranchCol.Visible = false;

                }

                

                ((ApplicationItemEvent)UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx)).formresizer.UpdateFromOnLoad(form);
                form.Freeze(true);
                // Keeps the form no smaller than its XML size in each direction. With
                // originalXmlHeight 500 and a current height of 420, the form grows to 500; a
                // width of 900 against an originalXmlWidth of 800 stays 900.
                int newheight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int newwidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(newwidth, newheight);
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #region Matrix
        // Shows the first dims of the five dimension columns Dim1 to Dim5 and hides the rest. With
        // three dimensions, Dim1 to Dim3 are shown and Dim4 and Dim5 hidden; with zero, all five
        // are hidden. A dims value above five makes the lookup for key 6 throw
        // KeyNotFoundException.
        private void SetDistributionRuleControls(Form form)
        {
            Dictionary<int, string> dimesionControlsDictionary = new Dictionary<int, string>() { { 1, "Dim1" }, { 2, "Dim2" }, { 3, "Dim3" }, { 4, "Dim4" }, { 5, "Dim5" } };

            Items oItems = form.Items;
            Item label = (Item)oItems.Item("lines");
            Matrix matrix = label.Specific as Matrix;
            Columns mtrxColumns = matrix.Columns;

            try
            {
                int dims = API.Configuration.Configuration.GetDimensionNo("");

                int desiredMaxdimNo = 5;
                for (int i = 1; i <= dims; i++)
                {
                    Column column = mtrxColumns.Item(dimesionControlsDictionary[i]);
                    try
                    {
                        column.Visible = true;
                    }
                    finally
                    {
                        // Each Column COM object is released right after use. The Columns, Matrix,
                        // Item and Items objects are released in the outer finally, even when a
                        // lookup throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                    }
                }

                for (int i = dims + 1; i <= desiredMaxdimNo; i++)
                {
                    Column column = mtrxColumns.Item(dimesionControlsDictionary[i]);
                    try
                    {
                        column.Visible = false;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mtrxColumns);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(label);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oItems);
            }
        }

        #endregion

        // Returns the default series for this form type and discards the document number filled
        // through ref. Any failure is rethrown wrapped, with the original as the inner exception.
        public static int GetDefaultSeries()
        {
            try
            {
                int docNum = 0;
                return DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), FormTypeEx, ref docNum);
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while the default series were obtained.", ex);
            }
        }
        #region ChooseFromLists
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
        #endregion    
    }
}
