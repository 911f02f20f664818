/*
 * Prepares the operation time recording form in the SAP Business One client when it loads, and
 * gives the default document series for that form type. InitializeForm freezes the form and hides
 * matrix columns based on a company setting and branch support. It fills the combo boxes, presets
 * the series and document number when series exist, and binds a new document object to the form.
 * It then resizes the form. Errors are reported on the status bar and registered, and the finally
 * block makes the form visible and unfreezes it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings
{
    [LoadForm("DORBEFEN_OperTimeRec", @"UI\Forms\Custom\OperationTimeRecordings\DORBEFEN_OperationTimeRecordingsForm.xml", new string[] { "DORBEFEN_86" }, RequiredLicenceType.FormLicense, RequiredLicenceType.FormLicense)]
    public partial class OperationTimeRecordingsForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public OperationTimeRecordingsForm(SAPbouiCOM.Application appl) : base(appl)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)form.Items.Item("lines").Specific;
                // Only one of the two account columns stays visible: an exact, case-sensitive "Y"
                // for EnbSgmnAct in CINF hides acctccol, and any other value hides AcCo2Col.
                if (CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("","CINF","EnbSgmnAct").Equals("Y",StringComparison.InvariantCulture))
                {
                    matrix.Columns.Item("acctccol").Visible = false;
                }
                else
                {
                    matrix.Columns.Item("AcCo2Col").Visible = false;
                }
                var items = form.Items;

                // This blank document only supplies field and column definitions for the
                // initializers below before it is bound to the form.
                IOperationTimeRecording document = (IOperationTimeRecording)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OperationTimeRecording);
                UDFInitializator.InitializeUserFields(document, ref form);

                SAPbouiCOM.ComboBox srsCB = items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox;
                srsCB.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ButtonCombo)form.Items.Item("CpyTo").Specific).ValidValues.Add("TOADT", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyToAdt"));
                // Fills the series combo with the series usable in add mode for this form type;
                // the count checked below comes from this call.
                srsCB.ValidValues.LoadSeries(FormTypeEx, SAPbouiCOM.BoSeriesMode.sf_Add);
                ((SAPbouiCOM.ButtonCombo)items.Item("CpyTo").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "lines", new string[] { "oprstat", "ttcol" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);

                // With no series, mode, series and DocNum are left untouched.
                if (srsCB.ValidValues.Count > 0)
                {
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                    int defaultNumAt = 0;
                    // The helper returns the default series and writes that series' next number
                    // into defaultNumAt by reference.
                    int currentSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty), FormTypeEx, ref defaultNumAt);
                    var bean = form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR");
                    // Row 0 of the header data source holds the document header, so the series and
                    // number appear on the new document.
                    bean.SetValue("Series", 0, currentSeries.ToString());
                    bean.SetValue("DocNum", 0, defaultNumAt.ToString());
                }
                form.Settings.MatrixUID = "lines";
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(document, ref form);
                // The document first reads the form, including the series just set, and then
                // writes its state back to it.
                document.LoadFromForm(form);
                document.LoadToForm(form);


                if (!CylaLia.Core.DI.Tools.ItemUtils.BrancheEnabled(string.Empty))
                {
                    matrix.Columns.Item("branch").Visible = false;
                }
                (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                form.Freeze(true);
                // Keeps the form at least as large as its XML layout: a height of 400 against an
                // original 500 becomes 500, while 620 stays 620.
                int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(width, height);
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs after success or failure, so the form is never left hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }



        // Does the same default-series lookup as InitializeForm for the fixed form type, ignores
        // the next number and wraps any failure in a new exception.
        public static int GetDefaultSeries()
        {
            try
            {
                int defaultNumAt = 0;
                return CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_OperTimeRec", ref defaultNumAt);
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while the default series were obtained.", ex);
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
