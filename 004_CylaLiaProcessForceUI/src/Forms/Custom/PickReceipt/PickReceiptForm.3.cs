/*
 * Builds the pick receipt form when it opens: it chooses which matrix columns are visible,
 * attaches a pick receipt document object, fills combo boxes, sets the default series and number,
 * and selects the current user's employee. Setup runs frozen, and a finally block shows and
 * unfreezes the form, even when setup throws. A background thread then grows the form to at least
 * its XML size. Two static dictionaries and a lazily built array of licence plate data source IDs
 * are shared by every form instance in the process. GetDefaultSeries asks the company series
 * service for the document's default series and returns -1 when it gets none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.UI.Tools;
using static CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt.PickReceiptForm.Controls;
using static CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt.PickReceiptForm.Controls.RequiredItemsMatrix;
using static CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt.PickReceiptForm.Controls.RequiredItemsMatrix.Columns;
using static CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt.PickReceiptForm.DataSources;
using static CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt.PickReceiptForm.DataSources.DataTables.Substitutes;
using System.Threading;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.UDT;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Tools;
using static CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt
{
    /// <summary>
    /// Registered for form type "DORBEFEN_53" and loaded from the XML layout; the licence types listed
    /// gate when this initializer runs.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/PickReceipt/DORBEFEN_PickReceiptForm.xml", new string[] { "DORBEFEN_53" }, RequiredLicenceType.MRP, RequiredLicenceType.Administration)]
    internal class PickReceiptForm : AbstractFormInitializer
    {
        #region Fields
        // Stays null until LicenceplateDatasourcesUIDS is first read.
        private static string[] _LicenceplateDatasourcesUIDS = null;
        // Static, so one map keyed by string is shared by all open pick receipt forms rather than
        // kept per form.
        public static Dictionary<string, bool> FirstSwitchOfAddModeState = new Dictionary<string, bool>();
        // Shared across every form instance; entries hold quality control data keyed by string.
        public static Dictionary<string, CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.QcData> QualityControlData = new Dictionary<string, CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.QcData>();
        #endregion
        #region Data Sources

        // Built on the first read and the same array returned afterwards, so changes to its
        // elements are seen by every later caller.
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
        #endregion

        public PickReceiptForm(SAPbouiCOM.Application application) : base(application)
        {   
          
        }
        // Returns the default series number for the pick receipt document type, or -1 when the
        // service returns null.
        public int GetDefaultSeries()
        {
            try
            {
                // Uses the company held by ConnectionHolder, so a connection must already exist
                // before this is called.
                var seriesService = Core.Connection.ConnectionHolder.Company.GetCompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.SeriesService) as SAPbobsCOM.SeriesService;
                var serviceParam = seriesService.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams) as SAPbobsCOM.DocumentTypeParams;
                serviceParam.Document = "DORBEFEN_PickReceipt";
                SAPbobsCOM.Series series = seriesService.GetDefaultSeries(serviceParam);
                return series != null ? series.Series : -1;
            }
            catch(Exception e)
            {
                // Any failure, including a missing connection or service, is rethrown with the
                // original as InnerException.
                throw new Exception("An error occurred while the default series were obtained.", e);
            }
        }
      
        // Runs once per opened form; each step reads controls from the XML layout by unique ID,
        // and a missing ID throws into the catch below.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                var matrix = (SAPbouiCOM.Matrix)form.Items.Item("preRqIMtx").Specific;
                // Reads the EnbSgmnAct flag from CINF; this comparison runs before the form is
                // frozen.
                var enablesegments = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "CINF", "EnbSgmnAct");
                // Exactly one of the two account code columns is hidden: "Y" hides "rqIAcCCol",
                // and any other value, including "y", hides "AcCo2Col".
                if (enablesegments.Equals("Y", StringComparison.InvariantCulture))
                {
                    SAPbouiCOM.Column column1 = matrix.Columns.Item("rqIAcCCol");
                    column1.Visible = false;
                }
                else
                {
                    SAPbouiCOM.Column column1 = matrix.Columns.Item("AcCo2Col");
                    column1.Visible = false;
                }
                
                form.Freeze(true);
                form.ReportType = CylaLia.Core.UI.Tools.ReportTypeTools.GetReportType("", form.TypeEx, "ProcessForce");
                // This one document object is used both to add user field and distribution rule
                // columns and to move data between the form and the document below.
                var ob = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PickReceipt) as IPickReceipt;
                UDFInitializator.InitializeUserFields(ob, ref form);
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(ob, ref form);
                SAPbouiCOM.ComboBox comboBoxDocSetup = (SAPbouiCOM.ComboBox)form.Items.Item("preSrsCbx").Specific;
                comboBoxDocSetup.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                var textBoxMatrix1 = form.Items.Item("porDNmBox").Specific;
                var textBoxMatrix2 = form.Items.Item("porDcEBox").Specific;

                var stateCombobox = (SAPbouiCOM.ComboBox)form.Items.Item("porStCb").Specific;
                stateCombobox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                var CpyFrom=(SAPbouiCOM.ButtonCombo)form.Items.Item("CpyFrom").Specific;
                // The copy-from button gets five choices; each key is fixed and only its label is
                // translated.
                CpyFrom.ValidValues.Add("MOR_FG", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_FG"));
                CpyFrom.ValidValues.Add("MOR_CP", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_CP"));
                CpyFrom.ValidValues.Add("MOR_SC", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_SC"));
                CpyFrom.ValidValues.Add("MOR_ALL", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_ALL"));
                CpyFrom.ValidValues.Add("MOR_OPR", Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_OPERATIONS"));

                CpyFrom.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                // Loads only series valid in add mode; when none exist, Series and DocNum stay as
                // the form holds them.
                comboBoxDocSetup.ValidValues.LoadSeries("DORBEFEN_PickReceipt", SAPbouiCOM.BoSeriesMode.sf_Add);
                if (comboBoxDocSetup.ValidValues.Count > 0)
                {
                    var number = 0;
                    // Writes the default series and its next document number into number through
                    // the ref argument.
                    var series = Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(Core.Connection.ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_PickReceipt", ref number);
                    var ds = form.DataSources.DBDataSources.Item("@DORBEFEN_OPRE");
                    // Series and DocNum go to row 0 of the header data source so the document
                    // object reads them in the next step.
                    ds.SetValue("Series", 0, series.ToString());
                    ds.SetValue("DocNum", 0, number.ToString()); 
                }

                form.Settings.MatrixUID = "preRqIMtx";
                // The object is first filled from the form, which now holds the series and number,
                // and then written back to it.
                ob.LoadFromForm(form);
                ob.LoadToForm(form);

                SAPbouiCOM.Matrix mtxRequiredReceipt = (SAPbouiCOM.Matrix)form.Items.Item("preRqIMtx").Specific;
                mtxRequiredReceipt.CommonSetting.EnableArrowKey = true;
                // The branch column is shown only when branches are enabled for the company.
                if (!Core.DI.Tools.ItemUtils.BrancheEnabled(""))
                {
                    mtxRequiredReceipt.Columns.Item("branch").Visible = false;
                }
                // update visuals, after form resized
                (Core.UI.UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_PickReceipt") as Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                #region Add firstName+lastName employees
                // Takes UserSign from OADM and compares it against each employee's userId to find
                // the current user's employee.
                var userID = Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>("", "OADM", "UserSign");
                var currentuser = "";
                SAPbouiCOM.ComboBox cbx = form.Items.Item("emplCbx").Specific as SAPbouiCOM.ComboBox;
                cbx.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                // The blank entry with key "0" lets the combo show no employee.
                cbx.ValidValues.Add("0", "");
                
                var qm = new Core.DI.Database.QueryManager();
                qm.SimpleTableName = "OHEM";
                qm.SetSimpleResultFields("empID", "firstName", "lastName", "userId");
                using (var record = qm.ExecuteSimpleParameters(""))
                {
                    // Adds one entry per OHEM row: empID as the value and "firstName lastName" as
                    // the description; MoveNext at the end of each pass advances the record.
                    for (int i = 0; i < record.RecordCount; i++)
                    {
                        var empID = record.Fields.Item("empID").Value;
                        var firstName = record.Fields.Item("firstName").Value;
                        var lastName = record.Fields.Item("lastName").Value;
                        var attribute = $"{firstName} {lastName}";
                        cbx.ValidValues.Add(empID, $"{attribute}");
                        // When several employees have this userId, the last one read is kept.
                        if (record.Fields.Item("userId").Value == userID)
                            currentuser = attribute;
                        record.MoveNext();
                    }
                }
                // Selection is by the description text, so it relies on the "firstName lastName"
                // string built above.
                if (!string.IsNullOrEmpty(currentuser))
                    cbx.Select(currentuser, SAPbouiCOM.BoSearchKey.psk_ByDescription);
                #endregion

                // due to timing, form is not being resized
                // so added a new thread which will resize the form after a  delay...

                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        // Waits 10 ms before resizing so the form has finished opening.
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        // Each dimension is raised to at least its XML value: a 600 × 400 form
                        // with an 800 × 500 original becomes 800 × 500, while 900 × 300 becomes
                        // 900 × 500.
                        var height = (form.Height < originalXmlHeight) ? originalXmlHeight : form.Height;
                        var width = (form.Width < originalXmlWidth) ? originalXmlWidth : form.Width;
                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch (Exception ex)
                    {
                        // Only unfreezes the form; if that also fails the exception is swallowed
                        // so the thread ends without throwing.
                        try { form.Freeze(false); } catch (Exception) { }
                    }
                });
                // start thread.
                thread.Start();
            }
            catch (Exception e)
            {
                // Reports the exception message on the status bar; the thread started above is not
                // reached if this path is taken.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_PickReceipt_FormInitError", new object[] { e.Message });
            }
            finally
            {
                // Runs on success and failure, so the form is shown and unfrozen even when setup
                // stopped part way.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Returns "113" when GetClassificationCountForPre1 is above zero, otherwise "16".
        private string GetClassificationFypeColumn()
        {
            return Query.PickAndPackQueries.GetClassificationCountForPre1("") > 0 ? "113" : "16";
        }

        #region Helpers
        #region Inner Classes
        #region Inner class ContextMenu
        internal class ContextMenu
        {
            #region Constants
            #endregion
        }
        #endregion
        #region Inner Class CopyFromTypes
        internal class CopyFrmTypes
        {
        }
        #endregion
        #region Inner class Controls
        // Controls.RequiredItemsMatrix.Columns and the other holders below declare no members;
        // they exist for the static using directives at the top.
        internal class Controls
        {
            #region Inner Class -  RequiredItemsMatrix
            internal class RequiredItemsMatrix
            {
                #region  Inner Class Coulumns
                internal class Columns
                {
                }
                #endregion
            }
            #endregion
        }
        #endregion
        #region Inner class ChooseFromLists
        internal class ChooseFromLists
        {
        } 
        #endregion
        #region  Inner Class Data Sources
        internal class DataSources
        {
            #region Inner class DataSources
            #endregion
            #region Inner class UserDataSources
            internal class UserDataSources
            {
                #region Constants
                #endregion
            }
            #endregion
            #region Inner Class DataTables
            internal class DataTables
            {
                #region Inner Class - Substitutes
                internal class Substitutes
                {
                    #region  Inner Class - Coulumns
                    internal class Columns
                    {
                    }
                    #endregion
                }
                #endregion
            }
            #endregion
        }
        #endregion
        #endregion
        #endregion

        // Runs once before the type is first used and gives both shared dictionaries fresh empty
        // instances.
        static PickReceiptForm()
        {
            FirstSwitchOfAddModeState = new Dictionary<string, bool>();
            QualityControlData = new Dictionary<string, QcData>();
        }
    }
}
