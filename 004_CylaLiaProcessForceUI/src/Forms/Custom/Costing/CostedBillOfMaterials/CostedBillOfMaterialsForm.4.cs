/*
 * Prepares the costed bill of materials form when it opens. InitializeForm first runs SetControls,
 * which shows or hides the roll-up option labels, check boxes and calculation type combo, and
 * enables or disables the batch size field, depending on one dynamic costing check. It then runs
 * SetCalculationType, which presets the calculation type user data source to "D". Last, it grows
 * the form to at least its original XML width and height. GetScalingData registers the data matrix
 * with the resizing framework, and the nested Controls and DataSources classes, spread over
 * several partial declarations, hold the item and data source IDs these methods look up.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using Matrix = SAPbouiCOM.Matrix;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.DI.Database.SystemTables;
using CylaLia.Core.ActionHandling;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterials
{
    /// <summary>
    /// Links this initializer to its XML layout and the CostedBom form type, and requires a
    /// DynamicCosting licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/CostedBillOfMaterials/DORBEFEN_CostedBillOfMaterialsForm.xml", new string[] { "CostedBom" }, RequiredLicenceType.DynamicCosting)]
    internal class CostedBillOfMaterialsForm : AbstractFormInitializer
    {
        /// <summary>
        /// Creates new instance of the form
        /// </summary>
        /// <param name="application">SAP Application Instance</param>
        public CostedBillOfMaterialsForm(Application application) : base(application) { }

        #region Base

        // The try block runs control visibility, then the calculation type default, then the size
        // clamp. An exception in any step is shown to the user and skips the steps after it, while
        // the finally still shows and unfreezes the form.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                this.SetControls(form);
                this.SetCalculationType(form);

                #region Resizing Height
                form.Freeze(true);

                // Clamps each dimension so it is never smaller than the XML size. A form opened
                // 600 wide with an original width of 800 is resized to 800, while one opened 900
                // wide stays at 900; height follows the same rule.
                int currentMinVerticalHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int currentMinHorizontalWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(currentMinHorizontalWidth, currentMinVerticalHeight);
                form.Freeze(false);

                #endregion
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Fetches every affected item first, then sets all of them from a single dynamic costing
        // check, so every option shares the same on or off state.
        private void SetControls(SAPbouiCOM.Form form)
        {
            Items items = form.Items;
            Item usedRealCostsLabel = items.Item(Controls.UseRealLbl);
            Item usedRealCostsCheckBox = items.Item(Controls.UseRealCbx);
            Item usedFGCostsLabel = items.Item(Controls.UseFGBSLbl);
            Item usedFGCostsCheckBox = items.Item(Controls.UseFGBSCbx);
            Item usedOwnCoproductsCostButtonLabel = items.Item(Controls.UseOCPCLbl);
            Item usedOwnCoproductsCostButtonCheckBox = items.Item(Controls.UseOCPCCbx);
            Item usedOwnScrapCostButtonLabel = items.Item(Controls.UseOSCCLbl);
            Item usedOwnScrapCostButtonCheckBox = items.Item(Controls.UseOSCCCbx);
            Item calculationTypeButtonLabel = items.Item(Controls.ClcTypeLbl);
            Item calculationTypeButtonComboBox = items.Item(Controls.ClcTypeCmb);
            Item batchSizeTextBox = items.Item(Controls.BatSizeTbx);

            try
            {
                // One lookup drives every setting below. When it returns false, the four label and
                // check box pairs and the calculation type pair are hidden, while the batch size
                // text box is only disabled, not hidden.
                bool isEnabled = DynamicCostingDataManager.IsDynamicCostingEnabled("");
                usedRealCostsLabel.Visible = isEnabled;

                usedRealCostsCheckBox.Visible = isEnabled;

                usedFGCostsLabel.Visible = isEnabled;

                usedFGCostsCheckBox.Visible = isEnabled;

                usedOwnCoproductsCostButtonLabel.Visible = isEnabled;
                usedOwnCoproductsCostButtonCheckBox.Visible = isEnabled;

                usedOwnScrapCostButtonLabel.Visible = isEnabled;
                usedOwnScrapCostButtonCheckBox.Visible = isEnabled;
                calculationTypeButtonLabel.Visible = isEnabled;
                calculationTypeButtonComboBox.Visible = isEnabled;
                batchSizeTextBox.Enabled = isEnabled;
            }
            finally
            {
                // All twelve COM wrappers, Items included, are released in reverse order of lookup
                // inside the finally, so none stays held if a property set throws.
                Memory.ReleaseComObject(batchSizeTextBox);
                Memory.ReleaseComObject(calculationTypeButtonComboBox);
                Memory.ReleaseComObject(calculationTypeButtonLabel);
                Memory.ReleaseComObject(usedOwnScrapCostButtonCheckBox);
                Memory.ReleaseComObject(usedOwnScrapCostButtonLabel);
                Memory.ReleaseComObject(usedOwnCoproductsCostButtonCheckBox);
                Memory.ReleaseComObject(usedOwnCoproductsCostButtonLabel);
                Memory.ReleaseComObject(usedFGCostsCheckBox);
                Memory.ReleaseComObject(usedFGCostsLabel);
                Memory.ReleaseComObject(usedRealCostsCheckBox);
                Memory.ReleaseComObject(usedRealCostsLabel);
                Memory.ReleaseComObject(items);
            }
        }
        // Writes "D" into the CalcType user data source on every open, so the form starts from
        // that calculation type no matter what was chosen before.
        private void SetCalculationType(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSources dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            // The ID comes from the nested Header class, whose CalculationType and CalcType
            // constants both hold "CalcType".
            UserDataSource calculationTypeUDS = userDataSources.Item(DataSources.UserDataSources.Header.CalculationType);
            try
            {
                calculationTypeUDS.ValueEx = "D";
            }
            finally
            {
                Memory.ReleaseComObject(calculationTypeUDS);
                Memory.ReleaseComObject(userDataSources);
                // The data source chain is released from the innermost object outward, in the
                // reverse order it was obtained.
                Memory.ReleaseComObject(dataSource);
            }
        }

        // Returns a new list on each call. The data matrix is the only control registered with the
        // resizing framework.
        public override List<Control> GetScalingData()
        {
            List<Control> ctrls = new List<Control>() {
                new Control(Controls.Data.DataMtx, true, true),
            };
            return ctrls;
        }

        #endregion

        #region Classes

        internal partial class Controls
        {
            /// <summary>
            /// IDs that SetControls uses to find the option items; each label and its check box are
            /// toggled together.
            /// </summary>
            public const string UseRealLbl = "UseRealLbl";
            public const string UseRealCbx = "UseRealCbx";
            public const string UseFGBSLbl = "UseFGBSLbl";
            public const string UseFGBSCbx = "UseFGBSCbx";
            public const string UseOCPCLbl = "UseOCPCLbl";
            public const string UseOCPCCbx = "UseOCPCCbx";
            public const string UseOSCCLbl = "UseOSCCLbl";
            public const string UseOSCCCbx = "UseOSCCCbx";
            public const string ClcTypeLbl = "ClcTypeLbl";
            public const string ClcTypeCmb = "ClcTypeCmb";
            public const string BatSizeTbx = "BatSizeTbx";

            public Controls() { }
        }
        internal partial class DataSources
        {
            public DataSources() { }
        }
        internal class ContextMenu
        {
            public ContextMenu() { }
        }
        internal partial class Controls
        {
            internal partial class Data
            {
                /// <summary>
                /// ID of the matrix that GetScalingData registers for scaling.
                /// </summary>
                public const string DataMtx = "DataMtx";

                public Data() { }
            }
        }
        internal partial class DataSources
        {
            internal partial class DataTables
            {
                public DataTables() { }
            }
            internal partial class UserDataSources
            {
                public UserDataSources() { }
            }
        }
        internal partial class Controls
        {
            internal partial class Data
            {
                internal class Columns
                {
                    public Columns() { }
                }

                /// <summary>
                /// Controls.Data repeats the option IDs with the same string values, so either path
                /// resolves to the same form item.
                /// </summary>
                internal const string UseRealLbl = "UseRealLbl";

                internal const string UseRealCbx = "UseRealCbx";

                internal const string UseFGBSLbl = "UseFGBSLbl";

                internal const string UseFGBSCbx = "UseFGBSCbx";

                internal const string UseOCPCLbl = "UseOCPCLbl";

                internal const string UseOCPCCbx = "UseOCPCCbx";

                internal const string UseOSCCLbl = "UseOSCCLbl";

                internal const string UseOSCCCbx = "UseOSCCCbx";

                internal const string BatSizeTbx = "BatSizeTbx";
            }
        }
        internal partial class DataSources
        {
            internal partial class DataTables
            {
                internal partial class Data
                {
                    public Data() { }
                }
            }
            internal partial class UserDataSources
            {
                internal class Header
                {
                    /// <summary>
                    /// Holds the user data source ID that SetCalculationType reads. CalculationType
                    /// and CalcType carry the same value, so either name reaches the same source.
                    /// </summary>
                    public const string CalculationType = "CalcType";

                    public Header() { }

                    internal const string CalcType = "CalcType";
                }
            }
            internal partial class DataTables
            {
                internal partial class Data
                {
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
            }
        }
        #endregion
    }
}
