/*
 * Opens the costed manufacturing order form, which requires a DynamicCosting licence, and brings
 * the materials tab to the front. InitializeForm freezes the form and calls SelectDefaultFolder,
 * which finds the folder item by its MatTab ID and selects it. Its finally block always shows and
 * unfreezes the form, even if the selection failed. The nested Controls and DataSources classes
 * mirror the header, materials, summary and resources areas and their columns and data tables
 * across partial declarations. Apart from MatTab, they contain only constructors.
 */
using System;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data;
using CylaLia.Core.UI.Attributes;
using static CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison.CostsComparisonForm;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostRollUpSummary;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.UI.Forms.Costing.RollUp.CostedManufacturingOrder.ResourcesCosts;
using CylaLia.ProcessForce.UI.Forms.Costing.RollUp.CostedManufacturingOrder.MaterialsCosts;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Forms.Costing.RollUp.CostedManufacturingOrder.Summary;
using CylaLia.Core.UI.Resizing;
using static CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterials.CostedBillOfMaterialsForm;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedManufacturingOrder
{
    /// <summary>
    /// Links this initializer to its XML layout and the DORBEFEN_CostedMor form type.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/CostedManufacturingOrder/DORBEFEN_CostedManufacturingOrderForm.xml", new string[] { "DORBEFEN_CostedMor" }, RequiredLicenceType.DynamicCosting)]
    internal class CostedManufacturingOrderForm : AbstractFormInitializer
    {
        public CostedManufacturingOrderForm(Application application) : base(application) { }
        // The tab is selected while the form is frozen, so the form first appears already on the
        // materials tab. An error there is shown and registered but does not stop the form from
        // becoming visible.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                SelectDefaultFolder(form);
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

        // Uses the item's Specific object cast to Folder. The as cast yields null if MatTab is not
        // a folder, and the Select call would then throw into InitializeForm's handler.
        private void SelectDefaultFolder(Form form)
        {
            Items items = form.Items;
            Item item = items.Item(Controls.MatTab);
            Folder folder = (item.Specific as Folder);

            try
            {
                folder.Select();
            }
            finally
            {
                // The folder, its item and the Items collection are released in reverse order
                // inside a finally, so no COM reference outlives this call.
                Memory.ReleaseComObject(folder);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        #region Classes

        internal partial class Controls
        {
            /// <summary>
            /// ID of the materials folder item that is selected as the default tab.
            /// </summary>
            public const string MatTab = "MatTab";

            public Controls() { }
            internal partial class Header
            {
                public Header() { }
            }
            internal partial class Materials
            {
                public Materials() { }
            }
            internal partial class Summary
            {
                public Summary() { }
            }
            internal partial class Resources
            {
                public Resources() { }
            }
        }
        internal partial class DataSources
        {
            public DataSources() { }
            internal partial class DataTables
            {
                public DataTables() { }
            }
            /// <summary>
            /// Declared without partial, unlike DataTables, so no other partial part of DataSources
            /// can add members to UserDataSources.
            /// </summary>
            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }
        internal partial class Controls
        {
            internal partial class Materials
            {
                internal class Columns
                {
                    public Columns() { }
                }
            }
            internal partial class Summary
            {
                internal class Columns
                {
                    public Columns() { }
                }
            }
            internal partial class Resources
            {
                internal class Columns
                {
                    public Columns() { }
                }
            }
        }
        internal partial class DataSources
        {
            internal partial class DataTables
            {
                internal partial class Materials
                {
                    public Materials() { }
                }
                internal partial class Summary
                {
                    public Summary() { }
                }
                internal partial class Resources
                {
                    public Resources() { }
                }
                internal partial class Materials
                {
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
                internal partial class Summary
                {
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
                internal partial class Resources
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
