/*
 * Prepares the costed bill of materials form when it opens. While the form is frozen, it shows the
 * costing option labels, check boxes and calculation type combo, enables the batch size box, and
 * seeds the CalcType user data source with "D". It then grows the form to at least the size
 * recorded from its XML before unfreezing. Every COM object taken from the form is released in a
 * finally block, in reverse order of acquisition. GetScalingData hands only the DataMtx matrix to
 * the resizing logic.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterials
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.DataBinding;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Resizing;
    using CylaLia.ProcessForce.UI.Forms._Common.Controls;
    using CylaLia.ProcessForce.UI.Forms._Common.General;
    using SAPbouiCOM;
    using System.Collections.Generic;

    /// <summary>
    /// Binds this initializer to form type "DORBEFEN_CstdBlMts" loaded from the given XML; the form is
    /// only offered when both the advanced manufacturing and the costing licence are present.
    /// </summary>
    [LoadForm("DORBEFEN_CstdBlMts", "UI/Forms/Custom/Costing/CostedBillOfMaterials/DORBEFEN_CostedBillOfMaterialsForm.xml",
        new string[] { "CostedBom" }, RequiredLicenceType.AdvancedManufacturingLicense,
        RequiredLicenceType.CostingLicense)]
    internal class CostedBillOfMaterialsForm : AbstractFormInitializer
    {
        #region Constructors

        public CostedBillOfMaterialsForm(Application application) : base(application)
        {
        }

        #endregion Constructors

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suppresses repaints while controls and data sources change, so the user
                // sees only the finished layout.
                form.Freeze(true);
                SetControls(form);
                SetCalculationType(form);
                form.Freeze(true);
                // Clamps each dimension to the XML size, so the form can grow but never start
                // smaller; for example, a Height of 300 against an originalXmlHeight of 450 gives
                // h = 450, while 600 stays 600.
                int h = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int w = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(w, h);
                form.Freeze(false);
            }
            catch (System.Exception Exc)
            {
                // A failure in any step is reported to the user and logged, and the finally block
                // still shows and unfreezes the form.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Exc.Message, true, Exc);
            }
            finally
            {
                // Running in finally guarantees the form is made visible and unfrozen even when
                // initialization threw, so it is never left hidden or frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetControls(Form form)
        {
            var items = form.Items;
            // Each Item lookup returns a COM wrapper that must be released in the finally block
            // below.
            Item useRealLbl = items.Item("UseRealLbl");
            Item useRealCbx = items.Item("UseRealCbx");
            Item useFGBSLbl = items.Item("UseFGBSLbl");
            Item useFGBSCbx = items.Item("UseFGBSCbx");
            Item useOCPCLbl = items.Item("UseOCPCLbl");
            Item useOCPCCbx = items.Item("UseOCPCCbx");
            Item useOSCCLbl = items.Item("UseOSCCLbl");
            Item useOSCCCbx = items.Item("UseOSCCCbx");
            Item clcTypeLbl = items.Item("ClcTypeLbl");
            Item clcTypeCmb = items.Item("ClcTypeCmb");
            Item batchSizeTbx = items.Item("BatSizeTbx");
            try
            {
                // One flag drives every control; the batch size text box uses it for Enabled
                // rather than Visible.
                var visible = true;
                useRealLbl.Visible = visible;
                useRealCbx.Visible = visible;
                useFGBSLbl.Visible = visible;
                useFGBSCbx.Visible = visible;
                useOCPCLbl.Visible = visible;
                useOCPCCbx.Visible = visible;
                useOSCCLbl.Visible = visible;
                useOSCCCbx.Visible = visible;
                clcTypeLbl.Visible = visible;
                clcTypeCmb.Visible = visible;
                batchSizeTbx.Enabled = visible;
            }
            finally
            {
                // Releases run in reverse order, with the Items collection last because every item
                // was obtained through it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(batchSizeTbx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(clcTypeCmb);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(clcTypeLbl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useOSCCCbx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useOSCCLbl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useOCPCCbx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useOCPCLbl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useFGBSCbx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useFGBSLbl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useRealCbx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useRealLbl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        private void SetCalculationType(Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            // The chain DataSources, UserDataSources, Item yields three COM objects, all released
            // in the finally block.
            var calcType = userDataSources.Item("CalcType");
            try
            {
                // Sets the initial calculation type; the combo bound to this data source will show
                // this option when the form appears.
                calcType.ValueEx = "D";
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(calcType);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
            }
        }

        public override List<Control> GetScalingData()
        {
            // DataMtx is the only control listed for the resizing logic, so other controls keep
            // the positions given in the XML.
            return new List<Control>
            {
                new Control("DataMtx", true, true),
            };
        }

        // These nested classes are empty containers that mirror the form's control, data source
        // and context menu structure and declare no members here.
        internal class Controls
        {
            internal class Data
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class Data
                {
                    internal class Columns
                    {
                    }
                }
            }

            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
        }

        internal class ContextMenu
        {
        }
    }
}
