/*
 * Prepares the quality control test form when it opens and supplies the controls used when it is
 * resized. The attribute binds the form type to its XML layout and the DORBEFEN_OQCT table and
 * names the quality control licences it requires. With the form frozen, InitializeForm sets up
 * resizing, user fields, the default folder, linked buttons, the report type, the series and
 * transaction type combos, the combo expand types, the manufacturing order controls and the next
 * document number. It then caches matrix column indexes under the form's UniqueID and starts a
 * thread that later restores the form to at least its XML size. GetScalingData gives the resizer
 * its list of controls, and the nested classes group names by form area.
 */
#region Using 
using CylaLia.Core.Forms;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Custom.WorkOrder;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Database.SystemForms;
using CylaLia.Core;
#endregion
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest
{

    [LoadForm("DORBEFEN_QCTest", "UI/Forms/Custom/QualityControl/QualityControlTest/DORBEFEN_QualityControlTestForm.xml", new string[] { "DORBEFEN_OQCT" },
        RequiredSAPLicense = GeneralSettingsParameterEnum.DORBEFEN_QUALITY_CONTROL_MODULE,
        RequiredPFLicenseModule = RequiredLicenceType.QualityControl)]
    class QualityControlTestForm : AbstractFormInitializer
    {
        // All setup happens in InitializeForm; the constructor only passes the application to the
        // base class.
        public QualityControlTestForm(Application application) : base(application)
        {
        }

        // Static, so a single flag is shared by every open instance of this form; nothing in this
        // class reads or sets it.
        public static bool IsFileDialogDisplayed { get; set; }

        // Runs every setup step inside one try. If any step throws, the remaining steps are
        // skipped, the error is shown on the status bar and registered, and the finally block
        // still shows and unfreezes the form.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                {
                    // Freezing stops the form from repainting while many items change; the finally
                    // block below undoes it on success and on failure.
                    form.Freeze(true);

                    #region Form Resizer
                    (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                    #endregion 

                    #region Attachments
                    // Builds an empty quality control test document only to pass it as an
                    // IUDOBean, so that user fields can be added to this form.
                    QualityControlTest2.IQualityControlTest2 document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttQualityControlTest);
                    UDFInitializator.InitializeUserFields((IUDOBean)document, ref form);
                    #endregion

                    #region Folders
                    // Select First Folder and Make it visible
                    SelectDefaultFolder(form);
                    #endregion

                    #region Linked buttons
                    // Linked buttons are set before data loads, so the arrows on item and
                    // warehouse cells work from the first row.
                    SetMatrixLinkButtons(form);
                    #endregion

                    #region Document Template Support
                    // Works out the report type from the form's TypeEx so that document templates
                    // can be picked for this form.
                    form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                    #endregion

                    #region Default Series
                    (form.Items.Item("SeriesCmb").Specific as ComboBox).ValidValues.LoadSeries(FormTypeEx, form.Mode == BoFormMode.fm_FIND_MODE ? BoSeriesMode.sf_View : BoSeriesMode.sf_Add);
                    (form.Items.Item("NcmrNoCmb").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", BoSeriesMode.sf_View);
                    (form.Items.Item("TrsTypCmb").Specific as ComboBox).Select(0, BoSearchKey.psk_Index);
                    // Called directly with the form and true, so the after-selection logic runs
                    // for the first transaction type that was just selected by index.
                    QualityControlTestEventHandler.TransactionTypeComboBoxSelectedAfter(form, true);
                    #endregion


                    #region Visualization

                    #region Set Visibility of "You Can Also" expandable button
                    
                    // Sets the caption and the description-only display of the "You Can Also"
                    // button combo.
                    InitializeYouCanAlsoButton(form);
                    #endregion

                    #region Combo Boxes'expand types
                    
                    // Most combos and two columns in each of two matrices show descriptions only,
                    // and test status editing depends on a permission.
                    InitializeComboBoxControls(form);
                    #endregion

                    #region Set Manufacturing Order redable combo box and disabled edit text
                    // Manufacturing order series and number can be edited, but the order code box
                    // is turned off.
                    SetManufacturingOrderControls(form);
                    #endregion

                    #region Document Numbering
                    // Set new series and dont forget to fetch fields
                    int nextDocNum = 0;
                    // Returns the default series and fills nextDocNum through ref. For example,
                    // series 12 with next number 105 writes "12" to Series and "105" to DocNum in
                    // row 0 of the main table.
                    int selectedSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), FormTypeEx, ref nextDocNum);
                    DBDataSource mainRecord = form.DataSources.DBDataSources.Item("@DORBEFEN_OQCT");
                    mainRecord.SetValue("Series", 0, selectedSeries.ToString());
                    mainRecord.SetValue("DocNum", 0, nextDocNum.ToString());
                    #endregion

                    #region Initialize MultipleTestResults Columns Indexes
                    // Column indexes of the test results matrix are read once here and stored per
                    // form instance.
                    CylaLia.ProcessForce.API.UI.Tools.FormTools.MatrixColumns TestResultsColumnIndexes = new FormTools.MatrixColumns((Matrix)form.Items.Item("QctTsRMtx").Specific);
                    // Keyed by form.UniqueID, so two open test forms keep separate entries under
                    // the same resource name.
                    CylaLia.Core.UI.Tools.FormDataHolder.SetResource(form.UniqueID, "testPropertiesColumnIndexes", TestResultsColumnIndexes);
                    #endregion

                    #region Initialize ItemProperties Columns Indexes
                    // Same as above for the item properties matrix, stored under its own resource
                    // name.
                    FormTools.MatrixColumns ItemPropertiesColumnIndexes = new FormTools.MatrixColumns((Matrix)form.Items.Item("QctIPrMtx").Specific);
                    CylaLia.Core.UI.Tools.FormDataHolder.SetResource(form.UniqueID, "itemPropertiesColumnIndexes", ItemPropertiesColumnIndexes);
                    #endregion

                    #region Intialize QCItem code and Re/Cod Lists
                    // Only the form's UniqueID is passed, so the result is tied to this form
                    // instance.
                    QualityControlTestTools.GetQcItemCodeGroupAndResourceGroup(form.UniqueID);
                    #endregion

                    #region Thread for resizing form after finishing init event
                    // Runs on a separate thread so the resize happens after InitializeForm has
                    // returned and the finally block has made the form visible.
                    System.Threading.Thread th = new System.Threading.Thread(() =>
                     {
                         try
                         {
                             // The 100 ms wait lets the load event finish first; the region's
                             // intent relies on this delay.
                             System.Threading.Thread.Sleep(100);
                             // The thread freezes the form again itself, because the outer finally
                             // has already unfrozen it by the time this runs.
                             form.Freeze(true);
                             try
                             {
                             // change form size to handle matrix content
                             int correctHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                             // The form only ever grows to its XML size, never shrinks. For
                             // example, a height of 400 with an XML height of 500 becomes 500, and
                             // a height of 600 stays 600; width follows the same rule.
                             int correctWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                             form.Resize(correctWidth, correctHeight);
                             // When maximized, the batch and serial number matrices are set to a
                             // fixed width of 170 after the resize.
                             if (form.State == BoFormStateEnum.fs_Maximized)
                             {
                                 form.Items.Item("QctBnMtx").Width = 170;
                                 form.Items.Item("QctSnMtx").Width = 170;
                             }
                             }
                             finally
                             {
                                 // The inner finally unfreezes the form even if the resize or
                                 // width change throws.
                                 form.Freeze(false);
                             }
                         }
                         catch { }

                     });
                    // The thread is started and not joined, so InitializeForm does not wait for
                    // it.
                    th.Start();
                    #endregion


                    #endregion
                }
            }
            catch (Exception ex)
            {
                // The message key is translated for the status bar, and the exception text is
                // passed along as detail.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                // The error is also registered with the exception handler so it is kept with its
                // stack trace.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {

                // The form is shown even after a failed setup, so the user sees whatever was set
                // up.
                form.VisibleEx = true;
                form.Freeze(false);

            }
        }

        // Builds a new list on each call. The trailing numbers are the positions of the entries in
        // the list.
        public override List<Control> GetScalingData()
        {
            // QctDefMtx, QctBnMtx and QctSnMtx have false as their second flag, unlike the other
            // matrices; the resize thread also sets the widths of QctBnMtx and QctSnMtx. The three
            // attachment buttons use the shorter constructor.
            return new List<Control>
            {
                new Control("rectangle", true, true),           //0
                new Control("QctDefMtx", true, false),          //1
                new Control("RmkTbx", true, true),             //2
                new Control("QctBnMtx", true, false),           //3
                new Control("QctSnMtx", true, false),           //4
                new Control("QctIPrMtx", true, true),           //5
                new Control("QctTsRMtx", true, true),           //6
                new Control("QctRscMtx", true, true),           //7
                new Control("QctItmMtx", true, true),           //8
                new Control("InstrTbx", true, true),            //9
                new Control("QctAttMtx", true, true),           //10
                new Control("AttBrwBtn", false),                //11
                new Control("AttDspBtn", false),                //12
                new Control("AttDelBtn", false),       //13
            };
        }

        #region Private Members

        // Opens the test results folder so a tab is selected when the form first appears.
        private void SelectDefaultFolder(SAPbouiCOM.Form form)
        {
            // This TypeEx check is repeated in each private helper, so a helper does nothing when
            // given a form of another type.
            if (form.TypeEx == FormTypeEx)
            {
                (form.Items.Item("TstRstTab").Specific as SAPbouiCOM.Folder).Select();
            }
        }
        // Enables the manufacturing order series combo and number box, and disables the order code
        // box.
        private void SetManufacturingOrderControls(SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                form.Items.Item("MnfSerCmb").Enabled = true;
                form.Items.Item("MnfDcNTbx").Enabled = true;

                form.Items.Item("MnfOCdTbx").Enabled = false;
            }
        }
        // Sets item and warehouse linked buttons on the resource and item matrices.
        private void SetMatrixLinkButtons(SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                //linked buttons test resource's code column
                Matrix testResourceMatrix = null;
                // The same variable is reused for the second matrix below, so each set of
                // assignments applies to whichever matrix it holds at that point.
                testResourceMatrix = (form.Items.Item("QctRscMtx").Specific as SAPbouiCOM.Matrix);
                LinkedButton itemLinkedButton = testResourceMatrix.Columns.Item("rscCodCol").ExtendedObject;
                itemLinkedButton.LinkedObject = BoLinkedObject.lf_Items;
                // Object type "4" is the SAP Business One item object, which matches lf_Items.
                itemLinkedButton.LinkedObjectType = "4";

                LinkedButton resrouceCodeLinkedButton = testResourceMatrix.Columns.Item("whsCodCol").ExtendedObject;
                resrouceCodeLinkedButton.LinkedObject = BoLinkedObject.lf_Warehouses;
                // Object type "64" is the warehouse object, which matches lf_Warehouses; both
                // matrices have a whsCodCol column.
                resrouceCodeLinkedButton.LinkedObjectType = "64";

                //linked buttons on test items property code column
                testResourceMatrix = (form.Items.Item("QctItmMtx").Specific as SAPbouiCOM.Matrix);
                // In the item matrix the item code column is itmCodCol, while in the resource
                // matrix it is rscCodCol.
                itemLinkedButton = testResourceMatrix.Columns.Item("itmCodCol").ExtendedObject;
                itemLinkedButton.LinkedObject = BoLinkedObject.lf_Items;
                itemLinkedButton.LinkedObjectType = "4";

                resrouceCodeLinkedButton = testResourceMatrix.Columns.Item("whsCodCol").ExtendedObject;
                resrouceCodeLinkedButton.LinkedObject = BoLinkedObject.lf_Warehouses;
                resrouceCodeLinkedButton.LinkedObjectType = "64";
            }
        }
        // Sets the caption of the "You Can Also" button combo from a translation key, so the text
        // follows the user's language.
        private void InitializeYouCanAlsoButton(SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                ButtonCombo itemsButton = form.Items.Item("YoCnAlBtn").Specific as ButtonCombo;
                itemsButton.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCTest_YouCanAlso");
                itemsButton.ExpandType = BoExpandType.et_DescriptionOnly;
            }
        }
        // Sets combos to show descriptions only, so users see names instead of stored codes.
        private void InitializeComboBoxControls(SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                ComboBox mainCB = (ComboBox)form.Items.Item("SeriesCmb").Specific;
                mainCB.ExpandType = BoExpandType.et_DescriptionOnly;

                mainCB = (ComboBox)form.Items.Item("StatusCmb").Specific;
                mainCB.ExpandType = BoExpandType.et_DescriptionOnly;

                mainCB = (ComboBox)form.Items.Item("TstStsCmb").Specific;
                mainCB.ExpandType = BoExpandType.et_DescriptionOnly;

                mainCB = (ComboBox)form.Items.Item("InvMovCmb").Specific;
                mainCB.ExpandType = BoExpandType.et_DescriptionOnly;

                mainCB = (ComboBox)form.Items.Item("TrsTypCmb").Specific;
                mainCB.ExpandType = BoExpandType.et_DescriptionOnly;

                mainCB = (ComboBox)form.Items.Item("MnfSerCmb").Specific;
                mainCB.ExpandType = BoExpandType.et_DescriptionOnly;

                mainCB = (ComboBox)form.Items.Item("MnfOStCmb").Specific;
                mainCB.ExpandType = BoExpandType.et_DescriptionOnly;

                mainCB = (ComboBox)form.Items.Item("TrsRefTCmb").Specific;
                mainCB.ExpandType = BoExpandType.et_DescriptionOnly;

                mainCB = (ComboBox)form.Items.Item("OriginCmb").Specific;
                mainCB.ExpandType = BoExpandType.et_DescriptionOnly;

                // pasFalCol exists in both the test results and item properties matrices and is
                // set in each one.
                Matrix testResultsMatrix = (Matrix)form.Items.Item("QctTsRMtx").Specific;
                // combo box for expression column
                testResultsMatrix.Columns.Item("exprCol").ExpandType = BoExpandType.et_DescriptionOnly;
                testResultsMatrix.Columns.Item("pasFalCol").ExpandType = BoExpandType.et_DescriptionOnly;

                #region ItemPropertiesMartix
                Matrix itemPropertiesMatrix = (Matrix)form.Items.Item("QctIPrMtx").Specific;

                itemPropertiesMatrix.Columns.Item("iprExpCol").ExpandType = BoExpandType.et_DescriptionOnly;
                itemPropertiesMatrix.Columns.Item("pasFalCol").ExpandType = BoExpandType.et_DescriptionOnly;
                #endregion

                // Whether the test status combo and pass/fail date box can be edited depends on
                // the DORBEFEN_QCTestStatCtrl permission.
                FormTools.SetControlsPermission(form, new string[] { "TstStsCmb", "PsFDatTbx" }, "DORBEFEN_QCTestStatCtrl", BoAutoManagedAttr.ama_Editable);

            }
        }

        #endregion
        #region Sub Classes

        // Nested classes that group names by form area: defects, transaction batches and serial
        // numbers, resources, items, instructions and attachments.
        internal class Controls
        {
            public class Defects
            {
                public class Columns
                {
                }
            }
            public class Transaction
            {
                public class Batches
                {
                    public class Columns
                    {
                    }
                }
                public class SerialNumbers
                {
                    public class Columns
                    {
                    }
                }
            }

            public class Resources
            {
                public class Columns
                {
                }
            }

            public class Items
            {
                public class Columns
                {
                }
            }

            public class Instructions
            {
            }

            public class Attachments
            {
                public class Columns
                {
                }
            }
        }

        // Kept as its own nested class, apart from the control groups.
        internal class ContextMenu
        {
        }

        // Groups user data source names by area, including multiple test results and the matrices
        // named in Controls.
        internal class DataSources
        {
            internal class UserDataSources
            {
                public class TestResults
                {
                }

                public class ItemProperties
                {
                }

                public class Batches
                {
                }

                public class SerialNumbers
                {
                }

                public class Transaction
                {
                }


                public class Defects
                {
                }

                public class Resources
                {
                }

                public class Items
                {
                }

                public class Attachments
                {
                }


                public class MultipleTestResults
                {
                }
            }
        }
        // Groups choose-from-list names by the same form areas as the other nested classes.
        internal class ChooseFromLists
        {
            public class TestResults
            {
            }

            public class ItemProperties
            {
            }

            public class Transaction
            {
            }

            public class Defects
            {
            }

            public class Resources
            {
            }

            public class Items
            {
            }

            #endregion
        }

    }
}
