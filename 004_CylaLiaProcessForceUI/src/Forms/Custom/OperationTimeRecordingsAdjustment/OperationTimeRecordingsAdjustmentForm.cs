/*
 * Sets up the operation time recording adjustment form when it loads. It hides whichever account
 * code column does not match the company's segmented-account setting, binds user fields and
 * distribution rule columns from a new adjustment document, and fills the copy-from, copy-to and
 * series combos. When series exist, the form switches to add mode with a default series and
 * document number. The document then reads from and writes back to the form, and the form is
 * resized so it is never smaller than its stored original size.
 */
using System;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI;
using CylaLia.Core.UI;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment
{
    [LoadForm("DORBEFEN_OperTRecAdj", @"UI\Forms\Custom\OperationTimeRecordingsAdjustment\DORBEFEN_OperationTimeRecordingsAdjustmentForm.xml", new string[] { "DORBEFEN_87" }, RequiredLicenceType.BasicAndProcessEdition, RequiredLicenceType.ProfessionalEdition)]
    public partial class OperationTimeRecordingsAdjustmentForm : AbstractFormInitializer
    {
        public OperationTimeRecordingsAdjustmentForm(Application appl) : base(appl)
        {
        }

        // The setup runs inside a frozen form, and any exception is reported in the status bar
        // instead of propagating. The finally block always makes the form visible and unfreezes
        // it, so a failure still leaves the form shown.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                Matrix matrix = form.Items.Item("lines").Specific;
                // The company info flag decides which account column stays: with "Y" the acctcode
                // column is hidden and AcCo2Col is kept, and with any other value the reverse.
                bool showAccrCode = QueryManager.ExecuteSimpleQuery<string>("", "CINF", "EnbSgmnAct").Equals("Y", StringComparison.InvariantCulture);

                if (showAccrCode)
                {
                    matrix.Columns.Item("acctcode").Visible = false;
                }
                else
                {
                    matrix.Columns.Item("AcCo2Col").Visible = false;
                }

                // The user field, distribution rule and load steps below all work with this one
                // document object together with the form.
                IOperationTimeRecordingAdjustment udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);


                UDFInitializator.InitializeUserFields(udo, ref form);


                ComboBox combo = form.Items.Item("preSrsCbx").Specific as ComboBox;
                combo.ExpandType = BoExpandType.et_DescriptionOnly;
                _ = form.Items.Item("porDNmBox").Specific;
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(udo, ref form);

                ButtonCombo copyFromBtn = form.Items.Item("CpyFrom").Specific;
                copyFromBtn.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigAdtcoyFrom");
                copyFromBtn.ValidValues.Add("OTR", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigAdtcopyFromOTR"));
                copyFromBtn.ValidValues.Add("ATR", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigAdtcopyFromOATR"));

                ButtonCombo copyToBtn = form.Items.Item("CpyTo").Specific;
                copyToBtn.ValidValues.Add("TOADT", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyToAdt"));

                // Series are loaded in add mode, and the number of loaded values decides whether
                // the defaulting block below runs.
                combo.ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_Add);


                ((ButtonCombo)form.Items.Item("CpyTo").Specific).ExpandType = BoExpandType.et_DescriptionOnly;

                ((ButtonCombo)form.Items.Item("CpyFrom").Specific).ExpandType = BoExpandType.et_DescriptionOnly;

                UITools.SetExpandTypeToCombobox(form, "lines", new string[] { "oprstat", "ttcol" }, BoExpandType.et_DescriptionOnly);

                if (combo.ValidValues.Count > 0)
                {
                    //set default mode - for new as they were saved previously
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_ADD_MODE;

                    // The helper fills docNum by reference alongside the series id, and both are
                    // written to row 0 of the header data source.
                    int docNum = 0;
                    int newSeriesId = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), FormTypeEx, ref docNum);
                    DBDataSource src = form.DataSources.DBDataSources.Item("@DORBEFEN_OATR");
                    src.SetValue("Series", 0, newSeriesId.ToString());
                    src.SetValue("DocNum", 0, docNum.ToString());

                    // Series is written a second time with the value from the series service,
                    // replacing the helper's id while the helper's DocNum stays.
                    int newPrefixId = GetDefaultSeries();
                    form.DataSources.DBDataSources.Item("@DORBEFEN_OATR").SetValue("Series", 0, newPrefixId.ToString());
                }

                form.Settings.MatrixUID = "lines";

                // The document reads the form's current values, including the header defaults
                // written above, before loading its state back onto the form.
                udo.LoadFromForm(form);
                udo.LoadToForm(form);

                if (!ItemUtils.BrancheEnabled(string.Empty)) (form.Items.Item("lines").Specific as Matrix).Columns.Item("branch").Visible = false;

                (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                form.Freeze(true);
                // Size only ever grows: with a form height of 400 and an original height of 500
                // the minimum becomes 500, while a height of 600 stays 600. Width follows the same
                // rule.
                int minheight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int minwidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(minwidth, minheight);
                form.Freeze(false);
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", exc.Message);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Asks the series service for the default series of this form type and returns its number,
        // or -1 when none comes back. Any failure is rethrown wrapped in a general exception, with
        // the original kept as the inner exception.
        public static int GetDefaultSeries()
        {
            try
            {
                SAPbobsCOM.SeriesService serieService = ConnectionHolder.Company.GetCompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.SeriesService);
                SAPbobsCOM.DocumentTypeParams seriesParams = serieService.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
                seriesParams.Document = FormTypeEx;

                SAPbobsCOM.Series series = serieService.GetDefaultSeries(seriesParams);
                return series == null ? -1 : series.Series;
            }
            catch (Exception e)
            {
                throw new Exception("An error occurred while the default series were obtained.", e);
            }
        }

        public class DataSources { }
        internal class ChooseFromLists
        {

        }
    }
}
