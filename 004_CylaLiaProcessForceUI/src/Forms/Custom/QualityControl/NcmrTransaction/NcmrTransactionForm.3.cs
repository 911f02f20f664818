/*
 * Prepares the transaction form when it opens: it builds a transaction document bound to the form,
 * sets up user fields, the detail tab and combos, and writes the default series and document
 * number into the header data source. When QualityControlTestForm has raised its static trigger
 * flag, the document is prefilled from that form's static fields, which are then cleared, and the
 * pairing of the two forms' IDs is kept in a static dictionary. A background thread afterwards
 * enlarges the form to at least its XML size, and GetScalingData names the items used for scaling.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.ControlFactories;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Arguments;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.NcmrTransaction
{
    /// <summary>
    /// The identifier string matches the header data source name used further down without its
    /// leading @.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/NcmrTransaction/DORBEFEN_NcmrTransactionForm.xml",
        new[] { "DORBEFEN_ONTR" }, RequiredLicenceType.ProductionOrder)]
    internal class NcmrTransactionForm : AbstractFormInitializer
    {
        public NcmrTransactionForm(Application application) : base(application)
        {
        }

        #region Main Menu
        // Static, so a single flag is shared by every instance of this initializer; it is read and
        // written through IsFileDialogDisplayed.
        private static bool isFileDialogDisplayed = false;
        // Static map shared across instances: the key is the UniqueID of an opened transaction
        // form, the value the FormUid the QC test form handed over when it triggered that opening.
        private static Dictionary<string, string> qcTestFormUids = new Dictionary<string, string>();
        #region UI Controls Parameters:

        internal partial class Controls
        { }
        internal partial class DataSources
        { }
        internal class ChooseFromLists
        { }
        internal partial class Controls
        {
            public partial class Details
            { }
            public class Action
            { }
            public class Notes
            { }
            public partial class Attachments
            { }
        }
        internal partial class DataSources
        {
            internal class UserDataSources
            { }
        }
        internal partial class Controls
        {
            public partial class Details
            {
                public partial class Defects
                { }
                public partial class Reasons
                { }
            }
            public partial class Attachments
            {
                public class Columns
                { }
            }
            public partial class Details
            {
                public partial class Defects
                {
                    public class Columns
                    { }
                }
                public partial class Reasons
                {
                    public class Columns
                    { }
                }
            }
        }

        #endregion UI Controls Parameters

        #endregion

        #region Methods

        // All steps run inside one freeze; a failure outside the inner try skips the remaining
        // steps, including the default series and the resize thread, while prefill failures are
        // caught by their own try and the later steps still run.
        public override void InitializeForm(Form form)
        {  
            try
            {
                form.Freeze(true);
                // LoadFromForm copies the form's current values into the new document first, so
                // the LoadToForm in the prefill block writes back these values plus the prefilled
                // ones.
                INcmrTransaction ncmrTransaction = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NcmrTransaction) as INcmrTransaction;
                (ncmrTransaction as UIUDOBean).LoadFromForm(form);
                // User fields are set up against the same document object; after this the detail
                // tab is selected and the series combo is loaded with this form type's series in
                // view mode.
                UDFInitializator.InitializeUserFields(ncmrTransaction, ref form);
                SelectDefaultFolder(form);
                (form.Items.Item("SeriesCmb").Specific as ComboBox).ValidValues.LoadSeries(FormTypeEx, BoSeriesMode.sf_View);
                // Reset before the check so a value from an earlier initialization does not carry
                // over to a form not opened from a QC test.
                IsTriggeredByQualityControlTest = false;
                // The test form's static fields act as a one-shot handoff: the flag, document
                // entry, inspector code and FormUid are read here and then cleared below.
                if (CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.IsTriggeredFromQcTest)
                {
                    try
                    {
                        // Dictionary.Add throws on a duplicate key, so a UniqueID already present
                        // has its value overwritten instead.
                        if (!QcTestFormUniqueIds.ContainsKey(form.UniqueID))
                        {
                            QcTestFormUniqueIds.Add(form.UniqueID, CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.FormUid);
                        }
                        else
                        {
                            QcTestFormUniqueIds[form.UniqueID] = CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.FormUid;
                        }
                        // The QC test's document entry and inspector code go into the document,
                        // the status is set to the code "CR" and the created date comes from the
                        // company date; LoadToForm then pushes all of it onto the form.
                        ncmrTransaction.U_QcTestNo = CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.QcTestDocumentEntry;
                        ncmrTransaction.U_NcmrCrtCode = CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.NcmrInspectorCode;

                        ncmrTransaction.U_Status = "CR";
                        ncmrTransaction.U_Created = ConnectionHolder.GetCompanyDate();
                        (ncmrTransaction as UIUDOBean).LoadToForm(form);
                        IsTriggeredByQualityControlTest = true;
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                        Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The values the test form handed over are cleared in finally, so a later
                        // report opened from the menu is not prefilled with them. This happens
                        // even if prefilling failed; such an error is reported and logged.
                        CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.IsTriggeredFromQcTest = false;
                        CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.QcTestDocumentEntry = 0;
                        CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.Series = string.Empty;
                        CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.NcmrInspectorCode = string.Empty;
                        CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.FormUid = string.Empty;
                    }
                    // The flag is set only when prefilling succeeded.
                }


                InitializeComboBoxControls(form);


                // GetDefaultSeriesForDocument returns the default series and fills docNummber
                // through the ref argument; both are written as strings into row 0 of the header
                // data source.
                int docNummber = 0;
                var series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), FormTypeEx, ref docNummber);
                
                
                DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                dbDataSource.SetValue("Series", 0, series.ToString());
                dbDataSource.SetValue("DocNum", 0, docNummber.ToString());

                // The resize runs on a thread that is started and not joined, so InitializeForm
                // returns without waiting; it pauses 10 ms first, and any exception inside it is
                // discarded rather than reaching the outer catch.
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        // Each dimension takes the larger of the current and the XML size, so the
                        // form only grows: a height of 300 with originalXmlHeight 450 becomes 450,
                        // while 600 stays 600.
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
                Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Shown and unfrozen even when a step above threw; the resize thread may still
                // freeze and unfreeze the form after this.
                form.Visible = true;
                form.Freeze(false);
            }
        }


        // Names twelve form items by ID; setWidth and setHeight flag those dimensions, and omitted
        // arguments take the Control constructor's defaults. The 1 passed to List is only the
        // starting capacity, the list grows to hold all twelve.
        public override List<Control> GetScalingData()
        {
            return new List<Control>(1) { new Control("1", false),
                    new Control("2", false),
                    new Control("Rectangle", setWidth:true,setHeight:true),
                    new Control("NTrRsnMtx",setHeight:true),
                    new Control("RmkTbx",setHeight:true, setWidth:true),
                    new Control("ConActTbx", setWidth:false,setHeight:true),
                    new Control("RecActTbx",setHeight:false, setWidth:true),
                    new Control("NotesTbx", setWidth:true,setHeight:true),
                    new Control("NTrAttMtx", setWidth:true,setHeight:true),
                    new Control("AttBrwBtn", setWidth:false, setHeight:false),
                    new Control("AttDspBtn", setWidth:false, setHeight:false),
                    new Control("AttDelBtn", setWidth:false, setHeight:false)

            };

        }


        // Selects the DetailTab folder only when the form's TypeEx matches this initializer's
        // FormTypeEx; any other form is left unchanged.
        private void SelectDefaultFolder(Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                (form.Items.Item("DetailTab").Specific as Folder).Select();
            }
        }

        // Under the same TypeEx guard, the four combos SeriesCmb, StatusCmb, PurItmCmb and
        // ManItmCmb are set to show only descriptions.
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

        #region Properties
        public static bool IsFileDialogDisplayed { get => isFileDialogDisplayed; set => isFileDialogDisplayed = value; }
        // The setter replaces the whole static dictionary, and the change is seen by every
        // instance.
        internal static Dictionary<string, string> QcTestFormUniqueIds { get => qcTestFormUids; set => qcTestFormUids = value; }
        #endregion Properties

        #endregion Methods
    }
}
