/*
 * Sets up the costed bill of materials form when it loads. InitializeForm freezes the form, makes
 * the costing option labels, check boxes and calculation type combo visible, enables the batch
 * size box, and writes "D" into the CalcType user data source. It then grows the form to at least
 * its original XML size. The form is always shown and unfrozen afterwards, even if a step threw.
 * The nested Controls and DataSources classes hold the item and data source IDs these steps look
 * up, and GetScalingData names the matrix that scales with the form.
 */
using System;
using System.Collections.Generic;

using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Resizing;

using SAPbouiCOM;
using Tools = CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterials
{
    /// <summary>
    /// Binds this initializer to its form ID, XML layout and parent menu, and states the required
    /// licence and the accepted licence type.
    /// </summary>
    [LoadForm(formID: "DORBEFEN_CstdBlMts", path:"UI/Forms/Custom/Costing/CostedBillOfMaterials/DORBEFEN_CostedBillOfMaterialsForm.xml",
                    parentMenuUID: new string[] { "CostedBom" }, licence: RequiredLicenceType.CostAccounting, validLicences: RequiredLicenceType.ProcessOrderManagement)]
    internal class CostedBillOfMaterialsForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsForm(Application application) : base(application)
        {
        }

        // Controls and the default calculation type are set while the form is frozen, so the user
        // sees no partial redraws, and the resize happens last, after layout changes.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                SetControls(form);
                SetCalculationType(form);
                form.Freeze(true);
                // Height and width are clamped on their own, so the form never ends up smaller
                // than the XML. For example, a 700 wide by 300 high form with an original 600 by
                // 400 becomes 700 by 400.
                var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(width, height);

                form.Freeze(false);
            }
            catch (Exception e)
            {
                // The error is registered and shown instead of rethrown, so opening the form does
                // not fail outright and the finally block still runs.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs on both success and failure, so the form is never left hidden or frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Every item is fetched up front so that one finally block can release them all, whichever
        // property assignment throws.
        private void SetControls(Form form)
        {
            var items = form.Items;
            var useRealLbl = items.Item(Controls.Data.UseRealLbl);
            var useRealCbx = items.Item(Controls.Data.UseRealCbx);
            var useFGBSLbl = items.Item(Controls.Data.UseFGBSLbl);
            var useFGBSCbx = items.Item(Controls.Data.UseFGBSCbx);
            var useOCPCLbl = items.Item(Controls.Data.UseOCPCLbl);
            var useOCPCCbx = items.Item(Controls.Data.UseOCPCCbx);
            var useOSCCLbl = items.Item(Controls.Data.UseOSCCLbl);
            var useOSCCCbx = items.Item(Controls.Data.UseOSCCCbx);
            var calcTypeLbl = items.Item(Controls.Data.CalcTypeLbl);
            var calcTypeCmb = items.Item(Controls.Data.CalcTypeCmb);

            var batSizeTbx = items.Item(Controls.Data.BatSizeTbx);

            try
            {
                var t = true;

                useRealLbl.Visible = t;
                useRealCbx.Visible = t;

                useFGBSLbl.Visible = t;
                useFGBSCbx.Visible = t;

                useOCPCLbl.Visible = t;
                useOCPCCbx.Visible = t;

                useOSCCLbl.Visible = t;
                useOSCCCbx.Visible = t;

                calcTypeLbl.Visible = t;
                calcTypeCmb.Visible = t;

                batSizeTbx.Enabled = t;
            }
            finally
            {
                // Releases each COM wrapper in reverse order of retrieval, ending with the Items
                // collection, so no reference is held past this method.
                Tools.Memory.ReleaseComObject(batSizeTbx);

                Tools.Memory.ReleaseComObject(calcTypeCmb);
                Tools.Memory.ReleaseComObject(calcTypeLbl);
                Tools.Memory.ReleaseComObject(useOSCCCbx);
                Tools.Memory.ReleaseComObject(useOSCCLbl);
                Tools.Memory.ReleaseComObject(useOCPCCbx);
                Tools.Memory.ReleaseComObject(useOCPCLbl);
                Tools.Memory.ReleaseComObject(useFGBSCbx);
                Tools.Memory.ReleaseComObject(useFGBSLbl);
                Tools.Memory.ReleaseComObject(useRealCbx);
                Tools.Memory.ReleaseComObject(useRealLbl);
                Tools.Memory.ReleaseComObject(items);
            }
        }

        // Walks from DataSources to UserDataSources to the CalcType entry, and keeps each COM
        // reference so it can be released afterwards.
        private void SetCalculationType(Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var calcDataSource = userDataSources.Item(DataSources.UserDataSources.Header.CalcType);

            try
            {
                // ValueEx sets the calculation type default that the form starts with.
                calcDataSource.ValueEx = "D";
            }
            finally
            {
                // Released in reverse order of acquisition, even if the assignment throws.
                Tools.Memory.ReleaseComObject(calcDataSource);
                Tools.Memory.ReleaseComObject(userDataSources);
                Tools.Memory.ReleaseComObject(dataSources);
            }
        }

        // Returns a single entry, the data matrix, so it is the only control handed out for
        // scaling. The list capacity of 1 matches that entry.
        public override List<Control> GetScalingData()
        {
            var controlsList = new List<Control>(1) {
                    new Control(Controls.Data.DataMtx, true, true)
                };

            return controlsList;
        }

        internal class Controls
        {
            internal class Data
            {
                internal const string UseRealLbl = "UseRealLbl";
                internal const string UseRealCbx = "UseRealCbx";
                internal const string UseFGBSLbl = "UseFGBSLbl";
                internal const string UseFGBSCbx = "UseFGBSCbx";
                internal const string UseOCPCLbl = "UseOCPCLbl";
                internal const string UseOCPCCbx = "UseOCPCCbx";
                internal const string UseOSCCLbl = "UseOSCCLbl";
                internal const string UseOSCCCbx = "UseOSCCCbx";
                /// <summary>
                /// The constant names say CalcType, but the form item IDs are ClcTypeLbl and
                /// ClcTypeCmb. Lookups use these values, not the names.
                /// </summary>
                internal const string CalcTypeLbl = "ClcTypeLbl";
                internal const string CalcTypeCmb = "ClcTypeCmb";
                internal const string BatSizeTbx = "BatSizeTbx";
                internal const string DataMtx = "DataMtx";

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
                    /// <summary>
                    /// The user data source key that SetCalculationType writes to.
                    /// </summary>
                    internal const string CalcType = "CalcType";
                }
            }
        }

        internal class ContextMenu
        {
        }
    }
}
