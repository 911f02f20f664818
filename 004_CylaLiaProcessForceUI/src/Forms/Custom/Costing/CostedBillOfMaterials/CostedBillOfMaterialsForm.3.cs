/*
 * Sets up the costed bill of materials form when it opens. Controls that belong to dynamic costing
 * are shown or hidden according to DynamicCostingDataManager.IsDynamicCostingEnabled. The CalcType
 * user data source is then preset to "D", and the form is enlarged to at least originalXmlWidth by
 * originalXmlHeight. GetScalingData names DataMtx as the one control listed for resizing. Errors
 * are registered and displayed, and the form is still shown and unfrozen afterwards.
 */
using CylaLia.Core.DataBinding;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.CommonUIMethods;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Events;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Data;
using CylaLia.ProcessForce.Data.Production;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterials
{
    [LoadForm(@"UI/Forms/Custom/Costing/CostedBillOfMaterials/DORBEFEN_CostedBillOfMaterialsForm.xml", new[] { "CostedBom" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Costing)]
    internal class CostedBillOfMaterialsForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        // The steps run in this order: SetControls, then SetCalculationType, then the size check.
        // A failure in either of the first two skips the resize, and the form keeps the size it
        // opened with.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                SetControls(form);
                SetCalculationType(form);

                #region ResizeFormSize

                // To make sure the first displayed form contains all the controls, it's size will be set to the default size yet bigger than minimal
                // Form size value has to be handled separately to avoid it controls out of form size limit
                form.Freeze(true);
                // Each dimension is raised to its original value but never lowered. A form 350
                // high with originalXmlHeight 450 becomes 450 high, while one 600 high stays at
                // 600. Width is handled the same way against originalXmlWidth.
                int formHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int formWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

                // Resize receives both values at once, so a form that is already large enough is
                // resized to its current size and stays unchanged.
                form.Resize(formWidth, formHeight);
                form.Freeze(false);

                #endregion

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // One flag drives every item here. The four label/checkbox pairs and the calculation-type
        // label and combo box are shown or hidden. The batch size text box stays visible and is
        // only enabled or disabled.
        private void SetControls(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;

            SAPbouiCOM.Item lRealLabel = items.Item("UseRealLbl");
            SAPbouiCOM.Item cRealCheckBox = items.Item("UseRealCbx");

            SAPbouiCOM.Item lFgbsLabel = items.Item("UseFGBSLbl");
            SAPbouiCOM.Item cFgbsCheckBox = items.Item("UseFGBSCbx");

            SAPbouiCOM.Item lOcpcLabel = items.Item("UseOCPCLbl");
            SAPbouiCOM.Item cOcpcCheckBox = items.Item("UseOCPCCbx");

            SAPbouiCOM.Item lOsccLabel = items.Item("UseOSCCLbl");
            SAPbouiCOM.Item cOsccCheckBox = items.Item("UseOSCCCbx");

            SAPbouiCOM.Item lCalcTypeLabel = items.Item("ClcTypeLbl");
            SAPbouiCOM.Item cCalcTypeComboBox = items.Item("ClcTypeCmb");

            SAPbouiCOM.Item tCCBatchSizeTextBox = items.Item("BatSizeTbx");

            try
            {
                // The flag is read once per call, so switching dynamic costing on or off affects
                // this form the next time it is initialized.
                bool isEnabled = DynamicCostingDataManager.IsDynamicCostingEnabled("");

                lRealLabel.Visible = isEnabled;
                cRealCheckBox.Visible = isEnabled;

                lFgbsLabel.Visible = isEnabled;
                cFgbsCheckBox.Visible = isEnabled;

                lOcpcLabel.Visible = isEnabled;
                cOcpcCheckBox.Visible = isEnabled;

                lOsccLabel.Visible = isEnabled;
                cOsccCheckBox.Visible = isEnabled;

                lCalcTypeLabel.Visible = isEnabled;
                cCalcTypeComboBox.Visible = isEnabled;

                tCCBatchSizeTextBox.Enabled = isEnabled;

            }
            finally
            {

                // The wrappers are released in reverse order of lookup, with items last. This
                // happens even when setting a Visible or Enabled property throws.
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tCCBatchSizeTextBox);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cCalcTypeComboBox);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lCalcTypeLabel);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cOsccCheckBox);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lOsccLabel);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cOcpcCheckBox);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lOcpcLabel);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cFgbsCheckBox);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lFgbsLabel);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cRealCheckBox);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lRealLabel);

                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);

            }
        }

        // The value is written on every initialization and overwrites whatever CalcType held
        // before.
        private void SetCalculationType(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource UCalcTyp = userDataSources.Item("CalcType");

            try
            {

                UCalcTyp.ValueEx = "D";
            }
            finally
            {
                // Release runs from the single data source up to the form's DataSources wrapper,
                // also when setting the value fails.
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UCalcTyp);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);

            }

        }

        // DataMtx is the only entry, which matches the list's capacity of 1. Both flags are passed
        // to Control as true.
        public override List<Control> GetScalingData()
        {
            List<Control> controls = new List<Control>(1);

            controls.Add(new Control("DataMtx", true, true));

            return controls;
        }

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
