/*
 * Sets up the NCMR transaction form in the SAP Business One UI. It loads a document object from
 * the form and fills user fields, the report type, the default tab, the series combo and the
 * default series and document number. If the quality control test form has left its static
 * hand-off values, they are copied into the new document, and this form's UID is mapped to the
 * test form's UID. The hand-off values are then cleared either way. A background thread later
 * grows the form to at least its original size.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Resizing;

using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.NcmrTransaction
{
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.UI.Events.Helpers;
    using CylaLia.Core.UI.Events.EventProperties;
    using CylaLia.Core.UI.Translations;
    using System.Linq;
    using CylaLia.Core.Helpers;

    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_NcmrTrans", "UI/Forms/Custom/QualityControl/NcmrTransaction/DORBEFEN_NcmrTransactionForm.xml", new[] { "DORBEFEN_ONTR" }, RequiredLicenceType.QualityControl | RequiredLicenceType.Professional | RequiredLicenceType.Enterprise, RequiredLicenceType.Professional)]
    internal partial class NcmrTransactionForm : AbstractFormInitializer
    {
        // PostSharp's Log aspect is turned off for this constructor.
        [Log(AttributeExclude = true)]
        public NcmrTransactionForm(SAPbouiCOM.Application application) : base(application) { }

        // Runs after the field initializers, so the dictionary is replaced by a fresh empty one
        // and the flag is reset to false.
        static NcmrTransactionForm()
        {
            isFileDialogDisplayed = false;
            qcTestFormUids = new Dictionary<string, string>();
        }

        // Nested classes group the Details (Defects, Reasons), Action, Notes and Attachments areas
        // of the form; here each holds only a constructor.
        internal class Controls
        {
            public Controls() { }

            public class Details
            {
                public Details() { }

                public class Defects
                {
                    public Defects() { }

                    public class Columns
                    {
                        public Columns() { }

                    }
                }

                public class Reasons
                {
                    public Reasons() { }

                    public class Columns
                    {
                        public Columns() { }

                    }
                }

            }

            public class Action
            {
                public Action() { }
            }

            public class Notes
            {
                public Notes() { }
            }

            public class Attachments
            {
                public Attachments() { }

                public class Columns
                {
                    public Columns() { }

                }
            }
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }

        // Errors anywhere in setup go to the status bar and the error handler instead of
        // propagating. The form is always made visible and unfrozen at the end.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction.INcmrTransaction ncmrTrans;
            try
            {
                // Freezing stops redraws while many items change; the outer finally undoes it.
                form.Freeze(true);

                // The `as` cast yields null for a non-matching type, so the next line would throw
                // and land in the outer catch.
                ncmrTrans = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ReasonNcmrTransaction) as API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;
                ncmrTrans.LoadFromForm(form);
                CylaLia.ProcessForce.API.UI.Tools.UDFInitializator.InitializeUserFields(ncmrTrans, ref form);
                form.ReportType = CylaLia.Core.UI.Tools.ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                SelectDefaultFolder(form);
                ((form.Items.Item("SeriesCmb").Specific as ComboBox)).ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_View);
                // Cleared first so the flag from an earlier form is not carried into this one.
                IsTriggeredByQualityControlTest = false;
                if (CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.IsTriggeredFromQcTest)
                {
                    try
                    {
                        // Overwriting instead of a second Add avoids a duplicate-key exception
                        // when a form UID is reused.
                        if (!QcTestFormUniqueIds.ContainsKey(form.UniqueID))
                        {
                            QcTestFormUniqueIds.Add(form.UniqueID, CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.FormUid);
                        }
                        else {

                            QcTestFormUniqueIds[form.UniqueID] = CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.FormUid;
                        }
                        // Copies the test's document entry and inspector code, sets status code
                        // "CR" and the company date, then pushes the values into the form.
                        ncmrTrans.U_QcTestNo = CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.QcTestDocumentEntry;
                        ncmrTrans.U_NcmrCrtCode = CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.NcmrInspectorCode;
                        ncmrTrans.U_Status = "CR";
                        ncmrTrans.U_Created = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate();
                        ncmrTrans.LoadToForm(form);
                        // This is set only when the test values were copied to the form.
                        IsTriggeredByQualityControlTest = true;

                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Cleared in finally, even when the copy failed, so the next NCMR form
                        // opened normally does not pick up stale test data.
                        CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.IsTriggeredFromQcTest = false;
                        CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.QcTestDocumentEntry = 0;
                        CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.Series = string.Empty;
                        CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.NcmrInspectorCode = string.Empty;
                        CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.FormUid = string.Empty;
                    }

                }
                InitializeComboBoxControls(form);
                int defSer = 0;
                int docNum = 0;
                // Returns the default series and fills docNum through the ref argument; both go
                // into row 0 of the header data source.
                defSer = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(), FormTypeEx, ref docNum);
                DBDataSource mainDbDs = form.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                mainDbDs.SetValue("Series", 0, defSer.ToString());
                mainDbDs.SetValue("DocNum", 0, docNum.ToString());
                // The resize runs on a separate thread after a 10 ms sleep, outside this method's
                // freeze. Each dimension grows only when it is below its original value, e.g.
                // height 300 vs original 400 becomes 400, height 500 stays 500.
                var thread = new System.Threading.Thread(() =>
                {

                    bool frozen = false;
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        frozen = true;
                        var newHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var newWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(newWidth, newHeight);

                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Unfreezes only if this thread froze the form. Any exception from
                        // Freeze(false) is swallowed so the thread ends quietly.
                        if (frozen)
                        {
                            try { form.Freeze(false); } catch { }
                        }
                    }

                });

                thread.Start();
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and on failure, so the user never sees a hidden or frozen form.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Supplies the resize data for twelve item IDs with their flags. The capacity of 1 is only
        // an initial size that grows as the initializer adds entries.
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            return new List<Control>(1)
            {
                new Control("1",false)
                ,new Control("2",false)
                ,new Control("Rectangle",true,true)
                    ,new Control("NTrRsnMtx",false,true)
                    ,new Control("RmkTbx",true,true)
                    ,new Control("ConActTbx",false,true)
                    ,new Control("RecActTbx",true,false)
                    ,new Control("NotesTbx",true,true)
                    ,new Control("NTrAttMtx", true,true)
                    ,new Control("AttBrwBtn",false)
                    ,new Control("AttDspBtn",false)
                    ,new Control("AttDelBtn",false)
                };
        }
        // Static, so one value is shared by every open instance of this form.
        public static bool IsFileDialogDisplayed
        {
            get => isFileDialogDisplayed;
            set => isFileDialogDisplayed = value;
        }

        // Maps an NCMR form UID to the UID of the QC test form that opened it. Static and shared
        // by all instances; the setter can swap the whole dictionary.
        internal static Dictionary<string, string> QcTestFormUniqueIds { get => qcTestFormUids; set => qcTestFormUids = value; }

        // Acts only on forms of this form type and opens the Detail tab.
        private void SelectDefaultFolder(SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
                (form.Items.Item("DetailTab").Specific as SAPbouiCOM.Folder).Select();
        }

        // Sets the four combos to show descriptions only, and only for this form type.
        private void InitializeComboBoxControls(SAPbouiCOM.Form form)
        {
              if (form.TypeEx == FormTypeEx)
              {
                (form.Items.Item("SeriesCmb").Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;
                 (form.Items.Item("StatusCmb").Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;
                 (form.Items.Item("PurItmCmb").Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;
                 (form.Items.Item("ManItmCmb").Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;
              }
        }

        // The static constructor replaces this initial instance.
        static System.Collections.Generic.Dictionary<string, string> qcTestFormUids = new System.Collections.Generic.Dictionary<string, string>();

        private static bool isFileDialogDisplayed = false;
    }
}
