/*
 * Builds the NCMR transaction form on load. An NCMR transaction document object reads the form's
 * values and adds user-field defaults. When a quality control test opened this form, the object is
 * filled from the values the test form left in its static fields and written back to the form. The
 * static handoff is then cleared, the mapping from this form's unique ID to the test form's ID is
 * kept in a shared dictionary, combos show descriptions only, the default series and document
 * number are written, and a background thread enlarges the form to at least its XML size.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events.Helpers;
using System;
using CylaLia.ProcessForce.API.Core.MarkerTypes;
using System.Collections.Generic;
using CylaLia.Core.UI.Events.EventProperties;
using CylaLia.Core.UI.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.User;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr;
using CylaLia.ProcessForce.API.Documents.QualityControl.Ncmr;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.UI.Events.Wizards;
using CylaLia.ProcessForce.API.Interfaces.Documents.QualityControl.ComplaintReason;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ComplaintReason;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction;
using CylaLia.ProcessForce.UI.Events.Helpers.DocumentAudit;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.CostAccounting.Extensions;
using CylaLia.ProcessForce.UI.Events.Helpers.MatrixHelpers;
using CylaLia.ProcessForce.UI.Events.Helpers.MatrixHelpers.MatrixLoader;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.CapacityCalendarControl;
using CylaLia.ProcessForce.Scheduling.UI.CompareWindow;
using CylaLia.ProcessForce.UI.Events.Helpers.MatrixHelpers.MatrixActions;
using System.Linq;
using CylaLia.Core.Helpers;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.NcmrTransaction
{
    /// <summary>
    /// The first licence argument combines three licence types with bitwise OR, and the second
    /// names one; the array lists the single form type.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/NcmrTransaction/DORBEFEN_NcmrTransactionForm.xml", new string[] { "DORBEFEN_ONTR" }, RequiredLicenceType.QualityControl | RequiredLicenceType.NcmrTransaction | RequiredLicenceType.NcmrProcessing, RequiredLicenceType.NcmrTransaction)]
    internal class NcmrTransactionForm : AbstractFormInitializer
    {
        public NcmrTransactionForm(Application application) : base(application)
        {

        }

        // Static, so one flag is shared by every NCMR transaction form in the process; it starts
        // false.
        public static bool IsFileDialogDisplayed { get; set; } = false;

        // Shared by every instance. Keys are a form's UniqueID, and values are the UID of the
        // quality control test form that opened it.
        static System.Collections.Generic.Dictionary<string, string> qcTestFormUids = new System.Collections.Generic.Dictionary<string, string>();

        // The setter replaces the whole dictionary, so entries recorded by earlier forms are
        // dropped with it.
        internal static System.Collections.Generic.Dictionary<string, string> QcTestFormUniqueIds
        {
            get => qcTestFormUids;
            set => qcTestFormUids = value;
        }


        // Errors in the try block are shown and registered, and the finally block still shows and
        // unfreezes the form. When an earlier step throws, the series, the document number and the
        // resize thread are skipped.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                //Initialize UDOBean
                INcmrTransaction ncmr = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.NcmrTransaction) as INcmrTransaction;

                //Load data from form to bean to have the series UDF
                (ncmr as UIUDOBean).LoadFromForm(form);
                // Add User fields and Default them to form       
                API.UI.Tools.UDFInitializator.InitializeUserFields(ncmr, ref form);
                //select detail folder

                SelectDefaultFolder(form);

                (form.Items.Item("SeriesCmb").Specific as ComboBox).ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_View);

                // Reset on every load and set true only on the path from a quality control test.
                IsTriggeredByQualityControlTest = false;

                // The static handoff set by the quality control test form decides whether this
                // form is filled from a test.
                if (QualityControlTestForm.IsTriggeredFromQcTest)
                {
                    try
                    {
                        // Adds the entry or overwrites it, so a reused UniqueID maps to the latest
                        // test form that opened it.
                        if (!QcTestFormUniqueIds.ContainsKey(form.UniqueID))
                            QcTestFormUniqueIds.Add(form.UniqueID, QualityControlTestForm.FormUid);

                        else QcTestFormUniqueIds[form.UniqueID] = QualityControlTestForm.FormUid;

                        // Test values are copied into the bean and then loaded into the form, so
                        // the form shows them.
                        ncmr.U_QcTestNo = QualityControlTestForm.QcTestDocumentEntry;
                        ncmr.U_NcmrCrtCode = QualityControlTestForm.NcmrInspectorCode;
                        ncmr.U_Status = "CR";
                        ncmr.U_Created = ConnectionHolder.GetCompanyDate();
                        (ncmr as UIUDOBean).LoadToForm(form);
                    }
                    catch { }
                    finally
                    {
                        // Cleared even when copying failed, so the next NCMR transaction form
                        // opened is not treated as coming from the same test.
                        QualityControlTestForm.IsTriggeredFromQcTest = false;
                        QualityControlTestForm.QcTestDocumentEntry = 0;
                        QualityControlTestForm.Series = string.Empty;
                        QualityControlTestForm.NcmrInspectorCode = string.Empty;
                        QualityControlTestForm.FormUid = string.Empty;
                    }

                    // Set after the inner try, so it becomes true even if copying the test values
                    // threw, because that exception is swallowed.
                    IsTriggeredByQualityControlTest = true;
                }
                InitializeComboBoxControls(form);

                var currentSeries = 0;

                // Returns the default series for this form type and fills currentSeries through
                // ref. The two values go into row 0 of the header data source as Series and
                // DocNum.
                var series = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(), FormTypeEx, ref currentSeries);

                DBDataSource dataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");

                dataSource.SetValue("Series", 0, series.ToString());
                dataSource.SetValue("DocNum", 0, currentSeries.ToString());

                // Unlike the complaint form, this thread is started inside the try, before the
                // form is shown. After its pause it reads the current size and raises each side to
                // at least the original XML size. Example: 650 by 550 with an XML size of 700 by
                // 500 becomes 700 by 550. Errors in the thread are ignored.
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch { }
                });
                thread.Start();
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Empty nested classes with only public constructors; they hold no members.
        internal class Controls
        {
            public Controls() { }
            #region Details
            public class Details
            {
                public Details() { }

                #region Defects
                public class Defects
                {
                    public Defects() { }

                    public class Columns
                    {
                        public Columns() { }
                    }
                }
                #endregion
                #region Reasons
                public class Reasons
                {
                    public Reasons() { }
                    public class Columns
                    {
                        public Columns() { }
                    }
                }
                #endregion
            }

            #endregion
            #region Action
            public class Action
            {
                public Action() { }
            }
            #endregion

            #region Notes
            public class Notes
            {
                public Notes() { }
            }
            #endregion

            #region Attachments
            public class Attachments
            {
                public Attachments() { }
                public class Columns
                {
                    public Columns() { }
                }
            }
            #endregion
        }
        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources { public UserDataSources() { } }
        }
        #region ChooseFromLists
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        #endregion


        // Selects the DetailTab folder, only when the form's type matches this initializer.
        private void SelectDefaultFolder(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                (form.Items.Item("DetailTab").Specific as Folder).Select();
            }
        }

        // Sets four combos to show descriptions only; forms of another type are left alone.
        private void InitializeComboBoxControls(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                ((ComboBox)form.Items.Item("SeriesCmb").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                ((ComboBox)form.Items.Item("StatusCmb").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                ((ComboBox)form.Items.Item("PurItmCmb").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                ((ComboBox)form.Items.Item("ManItmCmb").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
            }
        }

        // Each call builds a new list of twelve Control entries, one per item UID. Each entry
        // passes one or two flags to the Control constructor.
        public override List<Control> GetScalingData() => new List<Control>(1) {
            new Control("1", false),
            new Control("2", false),
            new Control("Rectangle", true, true),
            new Control("NTrRsnMtx", false, true),
            new Control("RmkTbx", true,true),
            new Control("ConActTbx", false, true),
            new Control("RecActTbx", true,false),
            new Control("NotesTbx",true,true),
            new Control("NTrAttMtx", true, true),
            new Control("AttBrwBtn", false),
            new Control("AttDspBtn", false),
            new Control("AttDelBtn", false)
        };

    }
}
