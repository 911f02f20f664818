/*
 * Prepares the pick receipt form when it opens. It shows one of two account columns depending on a
 * company setting, and fills the copy-from, series and employee combo boxes. It writes the default
 * series, the next document number and the logged-in user's employee into the header data source,
 * then round-trips a new pick receipt document through the form so user fields and distribution
 * rule columns appear. The form stays frozen during setup, and a finally block always shows and
 * unfreezes it; setup errors go to the status bar. A background thread then enlarges the form to
 * at least its XML size.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Logging;
using CylaLia.ProcessForce.API.Core.UDOHelpers;
using CylaLia.ProcessForce.API.Core.UDOHelpers.Quantity;
using CylaLia.ProcessForce.API.Core.UDOHelpers.Scheduling;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ProductionOrder.StandardLogic.Components;
using CylaLia.ProcessForce.API.Documents.ProductionOrderClose;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControlData.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Resizer;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools;
using CylaLia.Core;
using CylaLia.Core.Common.Settings;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.UDT;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Form.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.UDO.Attributes;
using CylaLia.Core.UI.UDO.Tools.Exceptions;
using CylaLia.ProcessForce.UI.TemplateForms.Operation.ResourcesTypes;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core1.Helpers;
using CylaLia.ProcessForce.API.Core.Logistic;
using CylaLia.ProcessForce.API.Core.Mapping.Collection;
using CylaLia.ProcessForce.API.Core.UDOHelpers.SernialAndBatch;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Documents.PickReceipt.Tools;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.ProductionOrder.Tools;
using CylaLia.ProcessForce.API.Documents.ReleaseOfMaterials;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Items.Tools;
using CylaLia.ProcessForce.API.QualityControl;
using CylaLia.ProcessForce.API.Tools.Possibilities;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl;
using CylaLia.ProcessForce.UI.UDOControllers.StandardUDO.ProductionOrder.Tools;
using Item = CylaLia.Core.UI.Attributes.Form.Attributes.Item;
using Matrix = SAPbouiCOM.Matrix;
using CylaLia.ProcessForce.API.Core.UDOHelpers.Serial;
using CylaLia.ProcessForce.API.Items.ItemsLinks;
using CylaLia.ProcessForce.API.LicencePlateStates;
using CylaLia.ProcessForce.UI.UDOControllers.StandardUDO.ProductionOrder;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.ApplicationEvents.ETC;
using CylaLia.ProcessForce.UI.ApplicationEvents.PFSerialAndBatch;
using CylaLia.ProcessForce.UI.Events.Custom.TransactionsEvents;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes.Menu;
using CylaLia.ProcessForce.Core.UDFManager.FormUDFAssigner;
using CylaLia.ProcessForce.Models.AppPaths;
using CylaLia.ProcessForce.UI.Helpers;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt
{
    [LoadForm("DORBEFEN_PickReceipt", "UI/Forms/Custom/PickReceipt/DORBEFEN_PickReceiptForm.xml", new[] { "DORBEFEN_53" }, RequiredLicenceType.Logistic_Module, RequiredLicenceType.Production_Module)]
    partial class PickReceiptForm : AbstractFormInitializer
    {

        // Built on first read and cached in a static field, so every caller gets the same
        // four-element array instance and a write into it is seen by all later readers.
        public static string[] LicenceplateDatasourcesUIDS
        {
            get
            {
                if (_LicenceplateDatasourcesUIDS == null)
                {
                    _LicenceplateDatasourcesUIDS = new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
                }

                return _LicenceplateDatasourcesUIDS;
            }
        }

        private static string[] _LicenceplateDatasourcesUIDS = null;

        // Runs once per process before the class is first used, so the two dictionaries it creates
        // are shared by every instance of the form rather than held per form.
        static PickReceiptForm()
        {
            FirstSwitchOfAddModeState = new Dictionary<string, bool>();
            QualityControlData = new Dictionary<string, QcData>();
        }

        public PickReceiptForm(Application application) : base(application)
        {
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

        // Asks the DI API series service for the default series of the DORBEFEN_PickReceipt
        // document type and returns its number, or -1 when the service returns no series; any
        // failure is rethrown as a new Exception carrying the original as its inner exception.
        public int GetDefaultSeries()
        {
            try
            {
                SeriesService seriesService =
                    ConnectionHolder.Company.GetCompanyService().GetBusinessService(ServiceTypes.SeriesService);
                DocumentTypeParams documentTypeParams =
                    (DocumentTypeParams)seriesService.GetDataInterface(SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
                documentTypeParams.Document = "DORBEFEN_PickReceipt";
                Series objSeries = seriesService.GetDefaultSeries(documentTypeParams);

                return objSeries?.Series ?? -1;
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while the default series were obtained.", ex);
            }


        }

        // Runs each setup step inside one try block, so the first failing step skips all later
        // ones; the finally block still releases the data source COM objects, makes the form
        // visible and unfreezes it.
        public override void InitializeForm(Form form)
        {
            DataSource dataSourceHeader = null;
            DBDataSources dbDataSources = null;
            DBDataSource businessPartnerDataSource = null;

            dataSourceHeader = form.DataSources;
            dbDataSources = dataSourceHeader.DBDataSources;
            // Row 0 of this header data source receives the Series, DocNum and U_Employee values
            // set further down.
            businessPartnerDataSource = dbDataSources.Item("@DORBEFEN_OPRE");

            try
            {
                Matrix requiredItemsMatrix = (form.Items.Item("preRqIMtx").Specific as Matrix);

                var enbSgmtActQueryResult = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "CINF", "EnbSgmnAct");
                // The comparison is culture-invariant and case-sensitive, so only an exact "Y"
                // hides rqIAcCCol; any other value hides AcCo2Col instead, leaving exactly one of
                // the two account columns visible.
                if (enbSgmtActQueryResult.Equals("Y", System.StringComparison.InvariantCulture))
                    requiredItemsMatrix.Columns.Item("rqIAcCCol").Visible = false;
                else
                    requiredItemsMatrix.Columns.Item("AcCo2Col").Visible = false;

                form.Freeze(true);

                form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");

                // A new, empty pick receipt document that drives the user-field and
                // distribution-rule column setup and the load round-trip below; it is not saved
                // here.
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as IPickReceipt;
                UDFInitializator.InitializeUserFields(document, ref form);
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(document, ref form);

                ComboBox seriesCbx = (form.Items.Item("preSrsCbx").Specific as ComboBox);
                seriesCbx.ExpandType = BoExpandType.et_DescriptionOnly;
                var prDocNumBoxItem = form.Items.Item("porDNmBox").Specific as EditText;
                var prDocEntryBoxItem = form.Items.Item("porDcEBox").Specific as EditText;


                var stCb = form.Items.Item("porStCb").Specific as ComboBox;
                stCb.ExpandType = BoExpandType.et_DescriptionOnly;

                var copyFromCbx = (form.Items.Item("CpyFrom").Specific as ButtonCombo);
                // Five copy-from choices keyed MOR_FG, MOR_CP, MOR_SC, MOR_ALL and MOR_OPR, each
                // labelled with a translated text.
                copyFromCbx.ValidValues.Add("MOR_FG", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_FG"));
                copyFromCbx.ValidValues.Add("MOR_CP", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_CP"));
                copyFromCbx.ValidValues.Add("MOR_SC", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_SC"));
                copyFromCbx.ValidValues.Add("MOR_ALL", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_ALL"));
                copyFromCbx.ValidValues.Add("MOR_OPR", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_OPERATIONS"));

                copyFromCbx.ExpandType = BoExpandType.et_DescriptionOnly;

                // Only series valid in add mode are listed; when at least one exists, the default
                // series and the next number (returned through the ref argument) are written to
                // row 0, and when none exists both fields stay untouched.
                seriesCbx.ValidValues.LoadSeries("DORBEFEN_PickReceipt", BoSeriesMode.sf_Add);
                if (seriesCbx.ValidValues.Count > 0)
                {
                    int oDocNum = 0;
                    int defSerie = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_PickReceipt", ref oDocNum);
                    businessPartnerDataSource.SetValue("Series", 0, defSerie.ToString());
                    businessPartnerDataSource.SetValue("DocNum", 0, oDocNum.ToString());
                }

                // Set before the round-trip so the form settings already name the required items
                // matrix when the document is read from the form and written back.
                form.Settings.MatrixUID = "preRqIMtx";
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);

                var oMtx = (form.Items.Item("preRqIMtx").Specific as Matrix);
                oMtx.CommonSetting.EnableArrowKey = true;



                // The branch column is shown only when branches are enabled for the company.
                if (!ItemUtils.BrancheEnabled(string.Empty))
                    oMtx.Columns.Item("branch").Visible = false;

                // The resizer of the item event handler registered for this form type takes the
                // freshly loaded layout as its reference.
                var applItemEvents = UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_PickReceipt") as ApplicationItemEvent;
                applItemEvents.formresizer.UpdateFromOnLoad(form);

                int userLoggedIn = ConnectionHolder.GetCompany(string.Empty).UserSignature;
                int currentUserEmployeeId = 0;
                var combo = form.Items.Item("emplCbx").Specific as ComboBox;
                combo.ExpandType = BoExpandType.et_DescriptionOnly;
                // A blank entry keyed "0" comes first so that no employee can be chosen.
                combo.ValidValues.Add("0", "");
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "OHEM";
                qm.SetSimpleResultFields(new string[] { "empID", "firstName", "lastName", "userId" });
                using (var result = qm.ExecuteSimpleParameters(""))
                {
                    // Each OHEM row becomes an entry keyed by empID and labelled "firstName
                    // lastName"; the loop walks RecordCount rows and advances with MoveNext.
                    for (var i = 0; i < result.RecordCount; i++)
                    {
                        var empId = result.Fields.Item("empID").Value;
                        var firstName = result.Fields.Item("firstName").Value;
                        var lastName = result.Fields.Item("lastName").Value;
                        String combValue = firstName + " " + lastName;
                        combo.ValidValues.Add("" + empId, combValue);
                        // Matches the employee's userId against the logged-in user's signature; if
                        // several rows match, the last one read wins.
                        if ((int)result.Fields.Item("userId").Value == userLoggedIn)
                        {
                            currentUserEmployeeId = Convert.ToInt32(empId);
                        }

                        result.MoveNext();
                    }
                }

                // Example: a user with signature 5 linked to empID 12 makes U_Employee "12"; with
                // no match the id stays 0 and U_Employee keeps its existing value.
                if (currentUserEmployeeId > 0)
                {
                    businessPartnerDataSource.SetValue("U_Employee", 0, currentUserEmployeeId.ToString());
                }
                // After a 10 ms pause the thread freezes the form and grows each side to at least
                // its original XML size: a 600x400 form becomes 800x500 for an 800x500 original,
                // while a 900x450 form becomes 900x500. Exceptions are swallowed.
                var newthread = new Thread(() =>
                {
                    bool frozen = false;
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        frozen = true;
                        int height = (form.Height < originalXmlHeight) ? originalXmlHeight : form.Height;
                        int width = (form.Width < originalXmlWidth) ? originalXmlWidth : form.Width;
                        form.Resize(width, height);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Unfreezes only if this thread's own Freeze call succeeded, so a failed
                        // freeze does not trigger an extra unfreeze; an error while unfreezing is
                        // also swallowed.
                        if (frozen)
                        {
                            try
                            {
                                form.Freeze(false);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                });
                newthread.Start();
            }
            catch (Exception ex)
            {
                // Shows the translated init-error message with the exception text; the finally
                // block below still displays the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_PickReceipt_FormInitError", ex.Message);
            }
            finally
            {
                // Freeze(false) runs even when the failure happened before the Freeze(true) call,
                // for example while the account columns were being hidden.
                Memory.ReleaseComObject(businessPartnerDataSource, dbDataSources, dataSourceHeader);
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Returns the string "113" when the classification count queried with an empty argument is
        // above zero, and "16" for zero or any lower count.
        private string GetClassificationFypeColumn()
        {
            var classificationCount = PickAndPackQueries.GetClassificationCountForPre1("");
            if (classificationCount > 0)
            {
                return "113";
            }

            return "16";
        }
    }
}
