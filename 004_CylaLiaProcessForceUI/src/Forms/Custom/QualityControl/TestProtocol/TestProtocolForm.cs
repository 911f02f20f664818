/*
 * Prepares the test protocol SAPbouiCOM form when it loads, and holds the item and column UIDs
 * that other code uses to reach its controls. InitializeForm runs its setup steps in a fixed order
 * while the form is frozen: user fields, default tab, combo box display modes, enable states,
 * resizer update, per-form column index maps, and an ascending sort of both characteristic
 * matrices by sequence. A background thread then grows the form to at least originalXmlWidth by
 * originalXmlHeight. GetScalingData gives the resizing layer the controls that scale, and the
 * nested Controls classes supply the UIDs these steps use. The static IsFileDialogDisplayed value
 * is one value shared by every instance of the form.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.UI.Tools;
using static CylaLia.ProcessForce.API.UI.Tools.FormTools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol
{
    /// <summary>
    /// The attribute passes the form type, the XML layout path, a string array and two licence
    /// types, QC and ProcessForce.
    /// </summary>
    [LoadForm("DORBEFEN_TestPrcl", "UI/Forms/Custom/QualityControl/TestProtocol/DORBEFEN_TestProtocolForm.xml", new string[] { "DORBEFEN_51" }, RequiredLicenceType.QC, RequiredLicenceType.ProcessForce)]
    internal class TestProtocolForm : AbstractFormInitializer
    {
        // Only hands the application to the base initializer; all form setup happens in
        // InitializeForm.
        public TestProtocolForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Every step runs inside one try, so the first failing step skips all later ones. The
        // finally block still shows and unfreezes the form, so an error leaves a visible form that
        // is only partly set up.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing first keeps SAP from redrawing after each change; the finally block
                // undoes it on every path.
                form.Freeze(true);
                // A blank QCTestProtocol document is built with an empty key and passed as
                // ITestProtocol so its user fields can be set up on the form.
                UDFInitializator.InitializeUserFields((Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.QCTestProtocol) as ITestProtocol), ref form);

                // Selecting the properties tab before the later steps means the form opens on that
                // tab.
                SelectDefaultFolder(form);
                InitializeComboBoxControls(form);
                SetControlsEnabled(form);

                (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                // Specific is converted implicitly to Matrix here, so these two items must be
                // matrices or the assignment throws into the outer catch.
                Matrix testCharacteristicsMatrix = form.Items.Item(Controls.QcProperties.GridItemUid).Specific;
                Matrix itemCharacteristicsMatrix = form.Items.Item(Controls.ItemProperties.GridItemUid).Specific;

                // The column index map is stored under the form's UniqueID and a fixed key, so
                // code handling later events can look it up per open form. Two forms open at once
                // keep separate maps.
                MatrixColumns columnIndexes = new MatrixColumns(testCharacteristicsMatrix);
                Core.UI.Tools.FormDataHolder.SetResource(form.UniqueID, "testPropertiesColumnIndexes", columnIndexes);

                MatrixColumns itemPropertiesColumnIndexes = new MatrixColumns(itemCharacteristicsMatrix);
                Core.UI.Tools.FormDataHolder.SetResource(form.UniqueID, "itemPropertiesColumnIndexes", itemPropertiesColumnIndexes);

                // This runs keyed by form.UniqueID, before the matrices are sorted; nothing it
                // returns is kept here.
                QualityControlTestTools.GetQcItemCodeGroupAndResourceGroup(form.UniqueID);
                // Both matrices are sorted by their Sequence column. The two matrices use the same
                // column UID, "sequencCol".
                SortMatrixByColumn(testCharacteristicsMatrix, Controls.QcProperties.Columns.Sequence);
                SortMatrixByColumn(itemCharacteristicsMatrix, Controls.ItemProperties.Columns.Sequence);

                // The thread is started and never joined, so InitializeForm and its finally block
                // can finish before the resize runs.
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    // Any exception on this thread is dropped here. The outer catch runs on the
                    // calling thread and cannot see it.
                    try
                    {
                        // The thread waits 10 ms, then freezes the form again for its own resize.
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        // Each dimension is raised to at least the original XML size but is never
                        // shrunk. For example, with a height of 300 and originalXmlHeight 450 the
                        // form gets 450; with a height of 600 it keeps 600.
                        var currentHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var currentWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(currentWidth, currentHeight);
                        form.Freeze(false);
                    }
                    catch
                    {
                    }
                });

                thread.Start();
            }
            catch (Exception ex)
            {
                // The error text goes to the status bar with a message key, and is also registered
                // together with the exception.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs after both success and failure, so the form is never left hidden or
                // frozen by this method.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Despite its parameter name, this sorts any matrix; it is used for both the test and the
        // item characteristic matrices.
        private static void SortMatrixByColumn(Matrix testPropertiesGrid, string column)
        {
            ColumnTitle rowNoColumnTile = testPropertiesGrid.Columns.Item(column).TitleObject;
            try
            {
                // The column title is made sortable before Sort is called.
                rowNoColumnTile.Sortable = true;
                rowNoColumnTile.Sort(BoGridSortType.gst_Ascending);
            }
            finally
            {
                // The title COM object is released even if Sortable or Sort throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rowNoColumnTile);
            }
        }

        // Each Control names a form item that the resizing layer handles. The three attachment
        // buttons pass false as a second argument, unlike the other seven entries.
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            List<Control> result = new List<Control>(1)
            {
                new Control(Controls.QcProperties.QcCharacteristics),
                new Control(Controls.QcProperties.GridItemUid),
                new Control(Controls.ItemProperties.GridItemUid),
                new Control(Controls.Resources.GridItemUid),
                new Control(Controls.Items.GridItemUid),
                new Control(Controls.Instructions.InstructionsEditBoxItemUid),
                new Control(Controls.Attachments.GridItemUid),
                new Control(Controls.Attachments.AddFilesButtonItemUid, false),
                new Control(Controls.Attachments.OpenAttachmentsButtonItemUid, false),
                new Control(Controls.Attachments.RemoveFilesButtonItemUid, false)
            };

            return result;
        }

        // Sets every listed combo box, and every listed matrix column, to show descriptions only.
        // This only happens when the form's TypeEx equals FormTypeEx; for any other form the
        // method does nothing.
        private void InitializeComboBoxControls(Form form)
        {
            string qcTransactionsOperationComboBoxControlUid = Controls.Transactions.OperationComboBoxItemUid;
            string frequencyTestTypeComboBoxItemUid = Controls.Frequency.RefTypeComboBoxItemUid;

            // These two are standalone combo box items; the dictionary below lists matrices whose
            // columns are combos instead.
            List<string> comboBoxControls = new List<string>()
            {
                qcTransactionsOperationComboBoxControlUid,
                frequencyTestTypeComboBoxItemUid
            };

            //subcontrol item uid, subcontrolcolumn uid
            Dictionary<string, List<string>> matrixComboBoxSubControls = new Dictionary<string, List<string>>(1)
            {
                {
                    Controls.QcProperties.GridItemUid,
                    new List<string>(1){
                        Controls.QcProperties.Columns.ExpectedValueTypeCol
                    }
                },
                {
                    Controls.ItemProperties.GridItemUid,
                    new List<string>(1){
                        Controls.ItemProperties.Columns.ExpectedValueTypeCol
                    }
                },
                {
                    Controls.QcTestQcPoolParameters.QcTestPoolPrmtersMatrixItemUid,
                    new List<string>(){
                        Controls.QcTestQcPoolParameters.UseForColumn,
                        Controls.QcTestQcPoolParameters.ControlTypeColumn,
                        Controls.QcTestQcPoolParameters.TransactionTypeColumn,
                        Controls.QcTestQcPoolParameters.UoMTypeColumn
                    }
                },
                {
                    Controls.QualityPlan.GridItemUid,
                    new List<string>(){
                        Controls.QualityPlan.Columns.UseFor
                    }
                }
            };


            if (form.TypeEx == FormTypeEx)
            {
                Items items = form.Items;
                try
                {
                    // Each Item and its Specific are released in the inner finally, so one
                    // iteration's COM references are freed before the next item is fetched.
                    foreach (string controlItemUid in comboBoxControls)
                    {
                        Item comboBoxItem = items.Item(controlItemUid);
                        ComboBox comboBox = comboBoxItem.Specific as ComboBox;
                        try
                        {
                            comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(comboBox);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(comboBoxItem);
                        }
                    }

                    // For each matrix, each column is released right after its expand type is set.
                    // The Columns, Matrix and Item objects are then released in reverse order of
                    // acquisition.
                    foreach (var subDataPair in matrixComboBoxSubControls)
                    {
                        string subControlItemUid = subDataPair.Key;
                        var subControlColumns = subDataPair.Value;
                        Item subControlItem = items.Item(subControlItemUid);
                        Matrix subControl = subControlItem.Specific as Matrix;
                        Columns columns = subControl.Columns;
                        try
                        {
                            foreach (string subControlColumnItemUid in subControlColumns)
                            {
                                Column subControlColumn = columns.Item(subControlColumnItemUid);
                                try
                                {
                                    subControlColumn.ExpandType = BoExpandType.et_DescriptionOnly;
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(subControlColumn);
                                }
                            }
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(subControl);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(subControlItem);
                        }
                    }
                }
                finally
                {
                    // Items is released last because every Item fetched from it is released first.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                }
                // This sets the same expand type as the loops above on the operation and reference
                // type combo boxes and both expected value columns, now through fresh COM
                // references that are released once the value is set.
                Items formItems = form.Items;
                Item operationItem = formItems.Item(qcTransactionsOperationComboBoxControlUid);
                ComboBox operationComboBox = operationItem.Specific;
                operationComboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(operationComboBox);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(operationItem);
                Item refTypeItem = formItems.Item(frequencyTestTypeComboBoxItemUid);
                ComboBox refTypeComboBox = refTypeItem.Specific;
                refTypeComboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refTypeComboBox);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refTypeItem);
                // Each object is released child first: column, then columns, then matrix, then
                // item. The same order holds for the item properties matrix below.
                Item qcPropertiesItem = formItems.Item(Controls.QcProperties.GridItemUid);
                Matrix qcPropertiesMatrix = qcPropertiesItem.Specific;
                Columns qcPropertiesColumns = qcPropertiesMatrix.Columns;
                Column qcExpectedValueColumn = qcPropertiesColumns.Item(Controls.QcProperties.Columns.ExpectedValueTypeCol);
                qcExpectedValueColumn.ExpandType = BoExpandType.et_DescriptionOnly;
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(qcExpectedValueColumn);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(qcPropertiesColumns);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(qcPropertiesMatrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(qcPropertiesItem);
                Item itemPropertiesItem = formItems.Item(Controls.ItemProperties.GridItemUid);
                Matrix itemPropertiesMatrix = itemPropertiesItem.Specific;
                Columns itemPropertiesColumns = itemPropertiesMatrix.Columns;
                Column itemExpectedValueColumn = itemPropertiesColumns.Item(Controls.ItemProperties.Columns.ExpectedValueTypeCol);
                itemExpectedValueColumn.ExpandType = BoExpandType.et_DescriptionOnly;
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemExpectedValueColumn);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemPropertiesColumns);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemPropertiesMatrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemPropertiesItem);
                // formItems is released last, after every object obtained through it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItems);
            }
        }

        // Only selects the properties tab; the Folder COM object isn't released here.
        private void SelectDefaultFolder(Form form)
        {
            var folder = (form.Items.Item(Controls.QcProperties.QcPropertiesTabItemUid).Specific as SAPbouiCOM.Folder);
            folder.Select();
        }

        // Builds four lists of control IDs. The first three go to
        // SetTestAndPoolParametersTabControlsEnabled and the fourth to
        // SetTransactionsTabControlsEnabled; which state each control ends in is decided inside
        // those calls.
        internal static void SetControlsEnabled(Form form)
        {
            List<string> testAndPoolParametersTabControlsIDsToEnable = new List<string>()
            {
                Controls.Frequency.StartFrequency,
                Controls.Frequency.FinishFrequency,
                Controls.Frequency.RefTypeComboBoxItemUid
            };

            List<string> poolTabControlsIDsToEnable = new List<string>()
            {
                Controls.Frequency.FrequencyPoolItemUid
            };

            // These IDs are declared under Transactions but begin with "frq"; they are passed as
            // the third list of the first call.
            List<string> transactionsTabControlsIDsToEnable = new List<string>()
            {
                Controls.Transactions.NoOfSamplesEditTextItemUid,
                Controls.Transactions.AcceptedNoOfSamplesEditTextItemUid,
                Controls.Transactions.RejectedNoOfSamplesEditTextItemUid,
                Controls.Transactions.TransactionTypeComboBoxItemUid
            };

            List<string> transactionsTabControlsIDsToDisable = new List<string>()
            {
                Controls.Transactions.BusinessPartnerCodeEditTextItemUid,
                Controls.Transactions.MainBusinessPartnerEditTextItemUid,
                Controls.Transactions.OperationComboBoxItemUid,
                Controls.Transactions.MarkWorkOrderAsOperationCompletedCheckBoxUid,
                Controls.Transactions.SnButtonItemUid
            };

            QualityControlTools.SetTestAndPoolParametersTabControlsEnabled(form, testAndPoolParametersTabControlsIDsToEnable, poolTabControlsIDsToEnable, transactionsTabControlsIDsToEnable);
            QualityControlTools.SetTransactionsTabControlsEnabled(form, transactionsTabControlsIDsToDisable);
        }

        // Static, so a single value is shared by every open instance of this form, not one per
        // form.
        private static bool isFileDialogDisplayed;

        public static bool IsFileDialogDisplayed
        {
            set
            {
                isFileDialogDisplayed = value;
            }

            get
            {
                return isFileDialogDisplayed;
            }
        }

        // Central UIDs for form items and matrix columns. They must match the IDs in the form's
        // XML layout, since each lookup by an unknown UID fails at run time.
        internal class Controls
        {
            internal class QcProperties
            {
                internal const string GridItemUid = "tprPrpMtx";
                /// <summary>
                /// ID is an alias of GridItemUid for code that reads a uniform ID member.
                /// </summary>
                internal const string ID = GridItemUid;
                internal const string QcPropertiesTabItemUid = "tprPrpTab";
                internal const string QcCharacteristics = "tprRct";

                /// <summary>
                /// This list is built once in the static constructor and names the three columns of
                /// this matrix listed for sorting.
                /// </summary>
                internal static readonly List<string> SortSupportedColumns;

                static QcProperties()
                {
                    SortSupportedColumns = new List<string>()
                    {
                        Columns.RowNo,
                        Columns.Sequence,
                        Columns.CharacteristicCode
                    };
                }

                internal class Columns
                {
                    /// <summary>
                    /// RowNo and Sequence have the same UIDs in the item properties matrix, so the
                    /// same column name works in both.
                    /// </summary>
                    internal const string RowNo = "rowNoCol";
                    internal const string Sequence = "sequencCol";
                    internal const string CharacteristicCode = "prpCodCol";
                    /// <summary>
                    /// This is one of the two columns that InitializeComboBoxControls sets to
                    /// description only.
                    /// </summary>
                    internal const string ExpectedValueTypeCol = "prpExpCol";
                }
            }

            internal class ItemProperties
            {
                internal const string GridItemUid = "tprIPrMtx";
                internal const string ID = GridItemUid;

                /// <summary>
                /// The item counterpart of the QcProperties list; it holds RowNo, Sequence and
                /// ItemPropertyCode.
                /// </summary>
                internal static readonly List<string> SortSupportedColumns;

                static ItemProperties()
                {
                    SortSupportedColumns = new List<string>()
                    {
                        Columns.RowNo,
                        Columns.Sequence,
                        Columns.ItemPropertyCode
                    };
                }

                internal class Columns
                {
                    internal const string RowNo = "rowNoCol";
                    internal const string Sequence = "sequencCol";
                    internal const string ItemPropertyCode = "iprCodCol";
                    internal const string ExpectedValueTypeCol = "iprExpCol";
                }
            }

            /// <summary>
            /// All four column UIDs below are set to description only in
            /// InitializeComboBoxControls.
            /// </summary>
            internal class QcTestQcPoolParameters
            {
                internal const string QcTestPoolPrmtersMatrixItemUid = "DORBEFEN_TCL9";
                /// <summary>
                /// This column has the same UID, "UseFor", as the quality plan matrix column; each
                /// is looked up in its own matrix.
                /// </summary>
                internal const string UseForColumn = "UseFor";
                internal const string ControlTypeColumn = "CtrType";
                internal const string TransactionTypeColumn = "TrType";
                internal const string UoMTypeColumn = "UoMType";
            }

            internal class Transactions
            {
                /// <summary>
                /// This combo box gets description-only display, and SetControlsEnabled also passes
                /// it in its fourth list.
                /// </summary>
                internal const string OperationComboBoxItemUid = "trsOprCmb";
                internal const string BusinessPartnerCodeEditTextItemUid = "trsBPCTbx";
                internal const string MainBusinessPartnerEditTextItemUid = "trsMBPTbx";
                internal const string MarkWorkOrderAsOperationCompletedCheckBoxUid = "trsMWOOChk";
                internal const string SnButtonItemUid = "trsSnBtCbx";
                internal const string NoOfSamplesEditTextItemUid = "frqNoSTbx";
                internal const string AcceptedNoOfSamplesEditTextItemUid = "frqAcNoTbx";
                internal const string RejectedNoOfSamplesEditTextItemUid = "frqReNoTbx";
                internal const string TransactionTypeComboBoxItemUid = "frqARObCbx";
            }

            /// <summary>
            /// Resources, Items and Attachments grids all appear in GetScalingData, so they resize
            /// with the form.
            /// </summary>
            internal class Resources
            {
                internal const string GridItemUid = "tprRscMtx";

                /// <summary>
                /// These nested Columns classes declare no constants.
                /// </summary>
                internal class Columns
                { }
            }

            internal class Items
            {
                internal const string GridItemUid = "tprItmMtx";

                internal class Columns
                { }
            }

            internal class Instructions
            {
                internal const string InstructionsEditBoxItemUid = "instrTbx";
            }

            internal class Attachments
            {
                internal const string GridItemUid = "tprAttMtx";
                /// <summary>
                /// These three button UIDs are the entries built with false in GetScalingData.
                /// </summary>
                internal const string AddFilesButtonItemUid = "attBrwBtn";
                internal const string OpenAttachmentsButtonItemUid = "attDspBtn";
                internal const string RemoveFilesButtonItemUid = "attDelBtn";

                internal class Columns
                { }
            }

            internal class Frequency
            {
                /// <summary>
                /// Start, finish and reference type are passed in the first list of
                /// SetControlsEnabled; the pool item goes in the second list.
                /// </summary>
                internal const string StartFrequency = "frqIQFTbx";
                internal const string FinishFrequency = "frqIQTTbx";
                internal const string RefTypeComboBoxItemUid = "frqRefTCmb";
                internal const string FrequencyPoolItemUid = "ParFrQPCbx";

                internal class Columns
                { }
            }

            internal class QualityPlan
            {
                internal const string GridItemUid = "tprQPlnMtx";

                internal class Columns
                {
                    internal const string UseFor = "UseFor";
                }
            }

            // The item handler's names of the same controls (TestProtocolEventHandler.ComboSelect); the
            // "only for MOR with operation" box is the one the transaction flags enable with it.
            internal class TrsOprCmb { internal const string ID = Transactions.OperationComboBoxItemUid; }
            internal class TrsMnfOrdChk { internal const string ID = Transactions.MarkWorkOrderAsOperationCompletedCheckBoxUid; }
            /// <summary>
            /// Each alias points to the grid UID above, so both names resolve to the same form
            /// item.
            /// </summary>
            internal class QCResources { internal const string ID = Resources.GridItemUid; }
            internal class QCItems { internal const string ID = Items.GridItemUid; }
            internal class AttachmentsMatrix { internal const string ID = Attachments.GridItemUid; }
        }

        // DataSources, ChooseFromLists and ContextMenuItems only nest empty classes and declare no
        // UIDs.
        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class FrequencyRules
                { }

                internal class QualityPlan
                { }
            }
        }

        internal class ChooseFromLists
        {
            internal class Frequency
            { }

            internal class QualityPlan
            { }
        }

        internal class ContextMenuItems
        { }
    }
}
