/*
 * Sets up the test protocol form while it is frozen. It binds user fields from a newly created
 * protocol document, opens the tprPrpTab folder, switches combo boxes and matrix combo columns to
 * description-only, and applies enable rules through QualityControlTools. It then updates the form
 * resizer and sorts two matrices by sequencCol. A background thread next raises the form to at
 * least its XML size. GetScalingData feeds the resizer, and a static flag records whether a file
 * dialog is shown. Any failure in the setup steps is reported, and the form still ends visible and
 * unfrozen.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using Resizing = CylaLia.Core.UI.Resizing;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol
{
    /// <summary>
    /// Binds the class to an XML layout path, a form type list and the QualityControl licence type.
    /// </summary>
    [LoadForm("UI/Forms/Custom/QualityControl/TestProtocol/DORBEFEN_TestProtocolForm.xml", new[] {"DORBEFEN_51"},
        RequiredLicenceType.QualityControl)]
    internal class TestProtocolForm : AbstractFormInitializer
    {
        public TestProtocolForm(Application application) : base(application)
        {
        }

        // Each setup step runs while the form is frozen, so redraws are held back until finally
        // unfreezes it.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // A new protocol document, created with an empty key and cast to ITestProtocol, is
                // passed with the form by reference to the user-field initializer.
                UDFInitializator.InitializeUserFields(
                    Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.QualityControlProtocol) as
                        ITestProtocol, ref form);
                SelectDefaultFolder(form);
                InitializeComboBoxControls(form);
                // After the enable rules, the resizer found in the item-event registry for
                // FormTypeEx is updated from the loaded layout.
                SetControlsEnabled(form);

                (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as
                    ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                // Both matrices have a sequencCol column and are sorted ascending by it, so their
                // rows open in sequence order.
                Matrix testPropertiesGrid = form.Items.Item("tprPrpMtx").Specific as Matrix;
                Matrix instructionsGrid = form.Items.Item("tprIPrMtx").Specific as Matrix;
                SortMatrixByColumn(testPropertiesGrid, "sequencCol");
                SortMatrixByColumn(instructionsGrid, "sequencCol");

                // The resize runs on its own thread after a 10 ms sleep, which gives
                // InitializeForm time to return through its finally block first.
                System.Threading.Thread formResizeThr = new System.Threading.Thread(() =>
                {
                    // Any exception inside the thread is caught and discarded, so a failed resize
                    // leaves the form at its current size with no report.
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        // Each dimension is raised to its XML value when smaller and kept
                        // otherwise: a height of 300 with originalXmlHeight 450 becomes 450, while
                        // 600 stays 600.
                        int height = (form.Height < originalXmlHeight ? originalXmlHeight : form.Height);
                        int width = (form.Width < originalXmlWidth ? originalXmlWidth : form.Width);
                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch
                    {
                    }
                });

                // Start does not wait, so InitializeForm goes on to its finally block while the
                // thread sleeps.
                formResizeThr.Start();
            }
            catch (Exception ex)
            {
                // A throw in any step skips the remaining steps, including the resize thread; the
                // message key and exception text are shown, then the error is registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on both paths, showing the form and balancing the Freeze(true) made at the
                // start.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Makes the column title sortable and sorts it ascending; the ColumnTitle COM object is
        // released in finally even if sorting throws. Despite the parameter name, it is used for
        // both matrices.
        private static void SortMatrixByColumn(Matrix testPropertiesGrid, string column)
        {
            ColumnTitle titleObject = testPropertiesGrid.Columns.Item(column).TitleObject;
            try
            {
                titleObject.Sortable = true;
                titleObject.Sort(BoGridSortType.gst_Ascending);
            }
            finally
            {
                Memory.ReleaseComObject(titleObject);
            }
        }

        // Returns ten entries for the resizer: seven ids, from tprRct to tprAttMtx, are given
        // (true, true), and the three attachment button ids use the single-flag form with false.
        public override List<Control> GetScalingData()
        {
            List<Control> scalingControls = new List<Resizing.Control>(1);
            scalingControls.Add(new Resizing.Control("tprRct", true, true));
            scalingControls.Add(new Resizing.Control("tprPrpMtx", true, true));
            scalingControls.Add(new Resizing.Control("tprIPrMtx", true, true));
            scalingControls.Add(new Resizing.Control("tprRscMtx", true, true));
            scalingControls.Add(new Resizing.Control("tprItmMtx", true, true));
            scalingControls.Add(new Resizing.Control("instrTbx", true, true));
            scalingControls.Add(new Resizing.Control("tprAttMtx", true, true));
            scalingControls.Add(new Resizing.Control("attBrwBtn", false));
            scalingControls.Add(new Resizing.Control("attDspBtn", false));
            scalingControls.Add(new Resizing.Control("attDelBtn", false));
            return scalingControls;
        }

        // Two standalone combo ids and per-matrix column lists, keyed by matrix id, are set to
        // description-only; the third matrix entry lists four columns.
        private void InitializeComboBoxControls(Form form)
        {
            List<string> comboBoxes = new List<string>(new string[] {"trsOprCmb", "frqRefTCmb"});

            Dictionary<string, List<string>> matrixComboBoxColumns = new Dictionary<string, List<string>>(1);
            matrixComboBoxColumns.Add("tprPrpMtx", new List<string>(1));
            matrixComboBoxColumns["tprPrpMtx"].Add("prpExpCol");
            matrixComboBoxColumns.Add("tprIPrMtx", new List<string>(1));
            matrixComboBoxColumns["tprIPrMtx"].Add("iprExpCol");
            matrixComboBoxColumns.Add("DORBEFEN_TCL9", new List<string>(1));
            matrixComboBoxColumns["DORBEFEN_TCL9"].Add("UseFor");
            matrixComboBoxColumns["DORBEFEN_TCL9"].Add("CtrType");
            matrixComboBoxColumns["DORBEFEN_TCL9"].Add("TrType");
            matrixComboBoxColumns["DORBEFEN_TCL9"].Add("UoMType");

            // The changes apply only when the form's TypeEx matches this initializer's FormTypeEx;
            // other forms are left untouched.
            if (form.TypeEx == FormTypeEx)
            {
                // Every COM wrapper fetched below is released in its own finally, innermost first,
                // so a throw on one control still releases what was already obtained.
                Items items = form.Items;
                try
                {
                    foreach (String cmbControl in comboBoxes)
                    {
                        Item cmbControlItem = items.Item(cmbControl);
                        ComboBox cmbControlBox = cmbControlItem.Specific as ComboBox;
                        try
                        {
                            cmbControlBox.ExpandType = BoExpandType.et_DescriptionOnly;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(cmbControlBox);
                            Memory.ReleaseComObject(cmbControlItem);
                        }
                    }

                    // If a matrix or column lookup throws, the loop ends and the outer finally
                    // still releases items before the exception reaches InitializeForm's catch.
                    foreach (var kvp in matrixComboBoxColumns)
                    {
                        Item matrixItem = items.Item(kvp.Key);
                        Matrix matrix = matrixItem.Specific as Matrix;
                        Columns matrixColumns = matrix.Columns;
                        try
                        {
                            foreach (string cmbColumn in kvp.Value)
                            {
                                Column matrixColumn = matrixColumns.Item(cmbColumn);
                                try
                                {
                                    matrixColumn.ExpandType = BoExpandType.et_DescriptionOnly;
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(matrixColumn);
                                }
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(matrixColumns);
                            Memory.ReleaseComObject(matrix);
                            Memory.ReleaseComObject(matrixItem);
                        }

                    }
                }
                finally
                {
                    Memory.ReleaseComObject(items);
                }

                (form.Items.Item("trsOprCmb").Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;
                (form.Items.Item("frqRefTCmb").Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;
                (form.Items.Item("tprPrpMtx").Specific as Matrix).Columns.Item("prpExpCol").ExpandType =
                    BoExpandType.et_DescriptionOnly;
                (form.Items.Item("tprIPrMtx").Specific as Matrix).Columns.Item("iprExpCol").ExpandType =
                    BoExpandType.et_DescriptionOnly;
            }
        }

        // Opens the form on the tprPrpTab folder.
        private void SelectDefaultFolder(Form form)
        {
            (form.Items.Item("tprPrpTab").Specific as Folder).Select();
        }

        // Builds three id lists and hands them to QualityControlTools for the frequency-tab and
        // transactions-tab enable rules; being static, it needs no instance of this class.
        internal static void SetControlsEnabled(Form form)
        {
            List<string> controls = new List<string>()
                {"frqIQFTbx", "frqIQTTbx", "frqRefTCmb"};
            List<string> linkedButtons = new List<string>()
                {"frqNoSTbx", "frqAcNoTbx", "frqReNoTbx", "frqARObCbx"};
            List<string> transactionsControls = new List<string>()
                {"trsBPCTbx", "trsMBPTbx", "trsOprCmb", "trsSnBtCbx"};

            QualityControlTools.SetFrequencyTabControlsEnabled(form, controls, linkedButtons);
            QualityControlTools.SetTransactionsTabControlsEnabled(form, transactionsControls);
        }

        // Static, so one flag is shared by every protocol form; within this class only the
        // property reads or writes it.
        private static bool isFileDialogDisplayed = false;

        public static bool IsFileDialogDisplayed
        {
            get { return isFileDialogDisplayed; }
            set { isFileDialogDisplayed = value; }
        }

        // Of these nested classes, only QcProperties and ItemProperties carry members; the rest
        // are empty.
        internal class Controls
        {
            internal class QcProperties
            {
                /// <summary>
                /// Column ids on which sorting is supported; sequencCol is the column sorted at
                /// load.
                /// </summary>
                public static List<string> SortSupportedColumns = new List<string> {"rowNoCol", "sequencCol", "prpCodCol"};

                internal class Columns
                {
                }
            }

            internal class ItemProperties
            {
                /// <summary>
                /// Sort-supported column ids for the second grid, which also include sequencCol.
                /// </summary>
                public static List<string> SortSupportedColumns = new List<string> { "rowNoCol", "sequencCol", "iprCodCol" };

                internal class Columns
                {
                }
            }

            internal class QcTestQcPoolParameters
            {
            }

            internal class Transactions
            {
            }

            internal class Resources
            {
                internal class Columns
                {
                }
            }

            internal class Items
            {
                internal class Columns
                {
                }
            }

            internal class Instructions
            {
            }

            internal class Attachments
            {
                internal class Columns
                {
                }
            }

            internal class Frequency
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class FrequencyRules
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            internal class Frequency
            {
            }
        }

        internal class ContextMenuItems
        {
        }
    }
}
