/*
 * Sets up the main adjustment document form when it loads. It hides one of two account columns
 * from a company setting, and adds user field and distribution rule columns using a blank
 * adjustment document. It fills the copy-from and copy-to button combos with translated choices
 * and loads the document series. When series exist, it writes a default series and document number
 * into the header data source. It then passes the form through the document bean in both
 * directions, hides the branch column if branches are off, and keeps the form at least its XML
 * size. GetDefaultSeries asks the company's SeriesService for this document type's default series.
 * SetDistributionRuleControls shows or hides the five dimension columns.
 */
#region

using System;
using System.Collections.Generic;
using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.ExtensionMethods;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Events.ArgumentTypes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Mappers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Defaults;
using CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment;
using CylaLia.ProcessForce.UI.Forms.Mtx_Forms;
using SAPbobsCOM;

using ItemEvent = CylaLia.Core.UI.Events.Arguments.ItemEvent;

#endregion

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// Main adjustment document form, bound to form type DORBEFEN_87.
    /// </summary>
    [LoadForm("UI\\Forms\\Custom\\OperationTimeRecordingsAdjustment\\DORBEFEN_OperationTimeRecordingsAdjustmentForm.xml", new[] { "DORBEFEN_87" }, (RequiredLicenceType)52, (RequiredLicenceType)32)]
    public class OperationTimeRecordingsAdjustmentForm : AbstractFormInitializer
    {
        public OperationTimeRecordingsAdjustmentForm(global::SAPbouiCOM.Application appl)
            : base(appl)
        {
        }

        #region Overrides of AbstractForForm

        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                var lines = form.Items.Item("lines").Specific as SAPbouiCOM.Matrix;

                // Filter ACTcode or Acctcode2 colliumn depending on Segmentation activation

                if (
                    CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("SELECT U_EnbSgmnAct FROM [@PSG_CINF]", "CINF", "EnbSgmnAct")
                        .Equals("Y", StringComparison.InvariantCulture))
                {
                    // Only the exact, case-sensitive value "Y" hides acctcode and keeps AcCo2Col;
                    // any other value, including "y", hides AcCo2Col instead.
                    lines.Columns.Item("acctcode").Visible = false;
                }
                else
                {
                    lines.Columns.Item("AcCo2Col").Visible = false;
                }

                // The blank document supplies the field definitions for the user field and
                // distribution rule column setup that follows.
                IOperationTimeRecordingAdjustment adjustment = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ATR);

                CylaLia.ProcessForce.API.UI.Tools.UDFInitializator.InitializeUserFields(adjustment, ref form);

                var previousSeriesBox =
                    form.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox;

                previousSeriesBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                var previousDocumentNumberBox = form.Items.Item("porDNmBox").Specific
                    as SAPbouiCOM.EditText;

                CylaLia.ProcessForce.API.UI.Tools.SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(adjustment, ref form);

                var copyFromCombo = form.Items.Item("CpyFrom")
                    .Specific as SAPbouiCOM.ButtonCombo;

                // The combo items are keyed OTR and ATR with translated descriptions; the
                // description-only expand type set further down makes users see only the
                // translations.
                copyFromCombo.Caption =
                    Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigAdtcoyFrom");
                copyFromCombo.ValidValues.Add(
                    "OTR",
                    Translation.GetTranslatedMessage(
                        "DORBEFEN_OperationsTimeRecortigAdtcopyFromOTR"));
                copyFromCombo.ValidValues.Add(
                    "ATR",
                    Translation.GetTranslatedMessage(
                        "DORBEFEN_OperationsTimeRecortigAdtcopyFromOATR"));

                (form.Items.Item("CpyTo").Specific as SAPbouiCOM.ButtonCombo)
                    .ValidValues.Add(
                                    "TOADT",
                                    Translation.GetTranslatedMessage(
                                        "DORBEFEN_OperationsTimeRecortigcoyToAdt"));

                // Series are loaded for this form type in add mode; the count check below depends
                // on this list.
                previousSeriesBox.ValidValues.LoadSeries(FormTypeEx, SAPbouiCOM.BoSeriesMode.sf_Add);

                (form.Items.Item("CpyTo").Specific as SAPbouiCOM.ButtonCombo).ExpandType
                    = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                (form.Items.Item("CpyFrom").Specific as SAPbouiCOM.ButtonCombo)
                    .ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                UITools.SetExpandTypeToCombobox(form, "lines", new[] { "oprstat", "ttcol" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);

                // The default series and number are only set when at least one series exists; a
                // form already in view mode keeps that mode.
                if (previousSeriesBox.ValidValues.Count > 0)
                {
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                    }

                    int documentNumber = 0;

                    // The helper returns the default series and fills documentNumber through the
                    // ref argument.
                    var defSerie = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(),
                        FormTypeEx, ref documentNumber);

                    var dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OATR");
                    // The values go into row 0, the single header record of @DORBEFEN_OATR.
                    dbDataSource.SetValue("Series", 0, ((int)defSerie).ToString());
                    dbDataSource.SetValue("DocNum", 0, documentNumber.ToString());

                    // The service lookup's result is written to Series, replacing the value just
                    // set. DocNum keeps the number from the helper. If no default series is
                    // returned, -1 is written.
                    var seriesNo = GetDefaultSeries();

                    (form.DataSources.DBDataSources.Item("@DORBEFEN_OATR")).SetValue("Series", 0, seriesNo.ToString());
                }

                // LoadFromForm reads the form, including the series and number just set, into the
                // bean; LoadToForm then writes the bean's values back to the form.
                form.Settings.MatrixUID = "lines";
                (adjustment as UIUDOBean).LoadFromForm(form);

                (adjustment as UIUDOBean).LoadToForm(form);
                // The branch column of the lines matrix is hidden whenever branches are not
                // enabled.
                if (!ItemUtils.BrancheEnabled())
                {
                    (((SAPbouiCOM.Matrix)form.Items.Item("lines").Specific).Columns.Item("branch")).Visible = false;
                }

                (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(this.FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                form.Freeze(true);

                // The form never ends up smaller than its XML size. For example, a height of 600
                // against an XML height of 700 becomes 700, while 800 stays 800; each side is
                // checked on its own.
                var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(width, height);

                form.Freeze(false);

            }
            catch (global::System.Exception ex)
            {
                // Only a status bar message is shown; the exception is not rethrown, and the
                // finally block still shows and unfreezes the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #endregion

        // Shows dimension columns Dim1 through DimN, where N is the configured dimension count,
        // and hides the rest up to Dim5. For example, a count of 3 leaves Dim1–Dim3 visible and
        // hides Dim4 and Dim5; a count of 0 hides all five. A count above 5 throws
        // KeyNotFoundException at the dictionary lookup.
        private void SetDistributionRuleControls(global::SAPbouiCOM.Form form)
        {
            Dictionary<int, string> dimensionMapping = new Dictionary<int, string>
            {
                {1, "Dim1"},
                {2, "Dim2"},
                {3, "Dim3"},
                {4, "Dim4"},
                {5, "Dim5"},
            };
            var items = form.Items;
            var ltItem = items.Item("lines");
            var ltMatrix = (SAPbouiCOM.Matrix)ltItem.Specific;
            var columns = ltMatrix.Columns;
            try
            {
                int dimensionCount = Configuration.GetDimensionNo();
                int maxNoDim = 5;
                for (int i = 1; i <= dimensionCount; i++)
                {
                    var clmn = columns.Item(dimensionMapping[i]);
                    // Each column object is released right after its visibility is set, even if
                    // setting it throws.
                    try { clmn.Visible = true; }
                    finally { Memory.ReleaseComObject(clmn); }
                }
                for (int i = dimensionCount + 1; i <= maxNoDim; i++)
                {
                    var clmn = columns.Item(dimensionMapping[i]);
                    try { clmn.Visible = false; }
                    finally { Memory.ReleaseComObject(clmn); }
                }

            }
            finally
            {
                // The COM objects are released in the reverse order of acquisition, whether or not
                // the loops completed.
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(ltMatrix);
                Memory.ReleaseComObject(ltItem);
                Memory.ReleaseComObject(items);
            }
        }

        // These nested classes have no members; they only group names.
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        public class DataSources
        {
            public DataSources()
            {
            }
        }

        /// <summary>
        ///     For idea https://ideas.sap.com/SAPCommunityNetwork/viewidea.html?id=455a49f3-c6ba-694a-8955-00b7469e06b3
        /// </summary>
        /// <returns></returns>
        public static int GetDefaultSeries()
        {
            // Gets the SeriesService from the connected company and fills a DocumentTypeParams
            // with document code DORBEFEN_OperTRecAdj. It then returns that type's default series
            // number, or -1 when the service returns no default.
            try
            {
                var oSeriesService =
                    ConnectionHolder.Company.GetCompanyService()
                        .GetBusinessService(ServiceTypes.SeriesService) as global::SAPbobsCOM.SeriesService;


                var oDocTypeParams =
                    oSeriesService.GetDataInterface(SeriesServiceDataInterfaces.ssdiDocumentTypeParams) as
                        DocumentTypeParams;
                oDocTypeParams.Document = "DORBEFEN_OperTRecAdj";

                var handleDefaultSeries = oSeriesService.GetDefaultSeries(oDocTypeParams);

                return handleDefaultSeries != null ? handleDefaultSeries.Series : -1;

            }
            catch (Exception ex)
            {
                // Every failure is wrapped in a new Exception with the original as the inner
                // exception. In InitializeForm this lands in its catch block as a status bar
                // message.
                throw new Exception("An error occurred while the default series were obtained.", ex);
            }


        }
    }
}
