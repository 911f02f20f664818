/*
 * Sets up the pick receipt form when it opens. It hides one of two account columns based on a
 * company setting and binds user fields and distribution-rule columns from a pick receipt object
 * created by the factory. It then fills the copy-from, series and employee combo boxes and writes
 * the default series and document number into the header data source. The form stays frozen during
 * setup and is made visible and unfrozen in a finally block even when setup fails. A background
 * thread then grows the form back to at least its XML size.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.ComponentModel;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Reports;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools.Graph;
using SAPbouiCOM;
using BoSearchKey = SAPbouiCOM.BoSearchKey;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.PickReceipt;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Forms.Custom.DocumentTypes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt
{
    /// <summary>
    /// The attribute ties the form type to its XML layout file and passes the listed licence types
    /// to the loader.
    /// </summary>
    [LoadForm("DORBEFEN_PickReceipt", "UI/Forms/Custom/PickReceipt/DORBEFEN_PickReceiptForm.xml", new[] { "DORBEFEN_53" }, RequiredLicenceType.SalesOrder, RequiredLicenceType.Manufacturing)]
    internal class PickReceiptForm : AbstractFormInitializer
    {
        // Stays null until the property below first reads it.
        private static string[] _LicenceplateDatasourcesUIDS = null;

        // Static, so its entries are shared by every instance of this form and stay until removed.
        internal static Dictionary<string, bool> FirstSwitchOfAddModeState = new Dictionary<string, bool>();

        internal static Dictionary<string, QualityControlTestTools.QcData> QualityControlData =
            new Dictionary<string, QualityControlTestTools.QcData>();

        // Builds the four licence-plate data source IDs on the first read and returns that same
        // array on later reads.
        public static string[] LicenceplateDatasourcesUIDS => _LicenceplateDatasourcesUIDS ??
                                                              (_LicenceplateDatasourcesUIDS =
                                                                  new[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" });

        public PickReceiptForm(Application application) : base(application)
        {
        }

        // Asks the DI API series service for this document type's default series. Returns its
        // number, or -1 when the service returns null, and wraps any failure with the original
        // error as the inner exception.
        public int GetDefaultSeries()
        {
            try
            {
                SAPbobsCOM.SeriesService seriesService =
                    (SAPbobsCOM.SeriesService)ConnectionHolder.Company.GetCompanyService().GetBusinessService(
                        SAPbobsCOM.ServiceTypes.SeriesService);
                SAPbobsCOM.DocumentTypeParams paramDocType =
                    (SAPbobsCOM.DocumentTypeParams)seriesService.GetDataInterface(
                        SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
                // Must match the document code passed to LoadSeries in InitializeForm so both
                // agree on which series exist.
                paramDocType.Document = "DORBEFEN_PickReceipt";
                SAPbobsCOM.Series prs = seriesService.GetDefaultSeries(paramDocType);
                return prs != null ? prs.Series : -1;
            }
            catch (Exception e)
            {
                throw new Exception("An error occurred while the default series were obtained.", e);
            }
        }
        
        // Any exception is reported in the status bar and not rethrown, so a partly initialised
        // form can still open.
        public override void InitializeForm(Form form)
        {
            try
            {
                Matrix matrix = form.Items.Item("preRqIMtx").Specific;
                // Equals with InvariantCulture is case-sensitive: only exactly "Y" hides
                // rqIAcCCol, while "y", "N" or an empty value hide AcCo2Col instead.
                if (QueryManager.ExecuteSimpleQuery<string>("", "CINF", "EnbSgmnAct").Equals("Y", StringComparison.InvariantCulture))
                    matrix.Columns.Item("rqIAcCCol").Visible = false;
                else
                    matrix.Columns.Item("AcCo2Col").Visible = false;
                // Freezing stops repainting during the many item changes below; the finally block
                // undoes it.
                form.Freeze(true);
                form.ReportType = ReportTypeTools.GetReportType(String.Empty, form.TypeEx, "ProcessForce");

                // The "as" cast yields null if the factory returns another type, which would make
                // the next calls fail into the catch block.
                IPickReceipt pickReceipt =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as IPickReceipt;
                UDFInitializator.InitializeUserFields(pickReceipt, ref form);

                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(pickReceipt, ref form);
                ComboBox prs = form.Items.Item("preSrsCbx").Specific as ComboBox;
                prs.ExpandType = BoExpandType.et_DescriptionOnly;
                _ = form.Items.Item("porDNmBox").Specific;
                _ = form.Items.Item("porDcEBox").Specific;
                (form.Items.Item("porStCb").Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;

                // Each copy-from option is keyed by a MOR_ code and labelled with a translated
                // text; description-only display shows just the labels.
                ButtonCombo cf = form.Items.Item("CpyFrom").Specific;
                cf.ValidValues.Add("MOR_FG", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_FG"));
                cf.ValidValues.Add("MOR_CP", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_CP"));
                cf.ValidValues.Add("MOR_SC", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_SC"));
                cf.ValidValues.Add("MOR_ALL", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_ALL"));
                cf.ValidValues.Add("MOR_OPR", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_OPERATIONS"));
                cf.ExpandType = BoExpandType.et_DescriptionOnly;

                // Loads only series usable in add mode. When none exist, Series and DocNum in row
                // 0 of @DORBEFEN_OPRE are left untouched.
                prs.ValidValues.LoadSeries("DORBEFEN_PickReceipt", BoSeriesMode.sf_Add);
                if (prs.ValidValues.Count > 0)
                {
                    int docNum = 0;
                    // The helper returns the series and fills docNum through the ref parameter.
                    int Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty),
                        "DORBEFEN_PickReceipt", ref docNum);
                    DBDataSource ds = form.DataSources.DBDataSources.Item("@DORBEFEN_OPRE");

                    ds.SetValue("Series", 0, Series.ToString());
                    ds.SetValue("DocNum", 0, docNum.ToString());
                }

                // The document is read from the form after the series and number are set, then
                // written back into it.
                form.Settings.MatrixUID = "preRqIMtx";
                ((UIUDOBean)pickReceipt).LoadFromForm(form);
                ((UIUDOBean)pickReceipt).LoadToForm(form);
                Matrix matrix2 = form.Items.Item("preRqIMtx").Specific;
                matrix2.CommonSetting.EnableArrowKey = true;

                // The branch column is shown only when branches are enabled.
                if (!ItemUtils.BrancheEnabled(string.Empty))
                {
                    matrix2.Columns.Item("branch").Visible = false;
                }

                (UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_PickReceipt") as ApplicationItemEvent)
                    .formresizer.UpdateFromOnLoad(form);

                // fill the employee list and preselect the employee linked to the stored user sign
                int sapuser = QueryManager.ExecuteSimpleQuery<int>("", "OADM", "UserSign");
                // Stays empty unless an employee's userId matches the stored user sign.
                string preSelected = "";

                var btn = form.Items.Item("emplCbx").Specific as ComboBox;
                btn.ExpandType = BoExpandType.et_DescriptionOnly;
                // A blank "0" entry lets the combo show no employee.
                btn.ValidValues.Add("0", "");
                var q = new QueryManager();
                q.SimpleTableName = "OHEM";
                q.SetSimpleResultFields(new[] {"empID", "firstName", "lastName", "userId"});
                using (var rs = q.ExecuteSimpleParameters())
                {
                    // Walks the record set manually with MoveNext. Each employee is added keyed by
                    // empID with "first last" as its description.
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        var id = rs.Fields.Item("empID").Value;
                        var name = rs.Fields.Item("firstName").Value;
                        var lastname = rs.Fields.Item("lastName").Value;

                        string display = name + " " + lastname;
                        btn.ValidValues.Add(id, display);
                        // If several employees match, the last one read wins.
                        if (rs.Fields.Item("userId").Value == sapuser)
                        {
                            preSelected = display;
                        }
                        rs.MoveNext();
                    }
                }

                // The employee is selected by description, so it relies on the display text built
                // above.
                if (!string.IsNullOrEmpty(preSelected))
                    btn.Select(preSelected, BoSearchKey.psk_ByDescription);

                // Runs after a 10 ms pause so the resize happens once setup has returned. Neither
                // dimension drops below the XML size: a 700 by 300 form with a 600 by 400 layout
                // becomes 700 by 400.
                new System.Threading.Thread(() => {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        var h = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var w = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(w, h);
                        form.Freeze(false);
                    }
                    catch { }
                }).Start();
            }
            catch (Exception e)
            {
                // Only the exception message is shown, under this message key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PickReceipt_FormInitError", e.Message);
            }
            finally
            {
                // Runs on success and failure alike, so the form never stays hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Returns "113" when the count query gives a positive number, otherwise "16".
        private string GetClassificationFypeColumn()
        {
            if (API.Queries.Query.PickAndPackQueries.GetClassificationCountForPre1("") > 0)
                return "113";
            else
                return "16";
        }

        internal class ContextMenu
        {
        }

        internal class CopyFrmTypes
        {
        }

        internal class Controls
        {
            internal class RequiredItemsMatrix
            {
                internal class Columns
                {
                }
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }

            internal class DataTables
            {
                internal class Substitutes
                {
                    internal class Columns
                    {
                    }
                }
            }
        }
    }
}
