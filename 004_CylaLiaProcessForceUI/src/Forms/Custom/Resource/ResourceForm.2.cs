/*
 * Sets up the resource form when it loads. InitializeForm runs the setup steps in order: it
 * prepares user-defined fields, sets how combo boxes show values, hides the distribution-rule
 * controls for inactive dimensions, locks the cycle-capacity field and selects the first tab. It
 * then binds the activity option buttons, puts active dimension names on the labels, and starts a
 * short background thread that keeps the form from being smaller than its layout size. Any failure
 * during setup is caught, and the form is still made visible.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Locale;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Documents.ShiftPatterns;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Capacity.Configuration;
using CylaLia.ProcessForce.UI.Commands;
using CylaLia.ProcessForce.UI.Forms.Custom.Resource.Dialogs;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Resource

{
    [LoadForm("UI/Forms/Custom/Resource/DORBEFEN_ResourceForm.xml", new string[] { "DORBEFEN_12" }, RequiredLicenceType.Resources, RequiredLicenceType.Normal)]
    internal partial class ResourceForm : AbstractFormInitializer
    {
        // Passes the application object to the base initializer and does nothing else.
        public ResourceForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Any exception from these setup steps is swallowed, so later steps are skipped, but
            // the finally block still shows the form.
            try
            {
                // Initialize user fields.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as IResource, ref form);

                // Set expand type for all relevant combo boxes.
                form.SetExpandTypeToCombobox("rscQuRBox");
                form.SetExpandTypeToCombobox("rscSeRBox");
                form.SetExpandTypeToCombobox("rscRuRBox");
                form.SetExpandTypeToCombobox("rscStRBox");
                form.SetExpandTypeToCombobox("RscTpCbx");
                form.SetExpandTypeToCombobox("IssMtCbx");
                form.SetExpandTypeToCombobox("WrnTabCmb");
                // Combo-box columns in the property matrix and the RSC3 matrix show only their
                // descriptions.
                form.SetExpandTypeToCombobox("rscPrpMtx", new string[] { "conTypCol" }, BoExpandType.et_DescriptionOnly);
                form.SetExpandTypeToCombobox("DORBEFEN_RSC3", new string[] { "Table" }, BoExpandType.et_DescriptionOnly);

                // API - set the right values for hour distribution rule.
                SetDistributionRuleControls(form);

                // Set cyccap as read-only.
                SetItemEnabledState(form, "cyccap", false);

                // Select the main (first) folder.
                SelectDefaultFolder(form);

                // The Active button writes "A" to U_Activity when on and "U" when off. Selecting
                // it here makes Active the default choice.
                OptionBtn optRadio = form.Items.Item("ActivOpt").Specific;
                optRadio.ValOff = "U";
                optRadio.ValOn = "A";
                optRadio.DataBind.SetBound(true, "@DORBEFEN_ORSC", "U_Activity");
                optRadio.Selected = true;

                // The Inactive button uses the opposite values ("U" when on). It is grouped with
                // ActivOpt, so both buttons write the same field and only one can be selected.
                OptionBtn optRadio2 = form.Items.Item("InActivOpt").Specific;
                optRadio2.ValOff = "A";
                optRadio2.ValOn = "U";
                optRadio2.DataBind.SetBound(true, "@DORBEFEN_ORSC", "U_Activity");
                optRadio2.GroupWith("ActivOpt");

                (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                var dim1Item = form.Items.Item("Dim1Lbl");
                var dim2Item = form.Items.Item("Dim2Lbl");
                var dim3Item = form.Items.Item("Dim3Lbl");
                var dim4Item = form.Items.Item("Dim4Lbl");
                var dim5Item = form.Items.Item("Dim5Lbl");
                var dim1Label = dim1Item.Specific as StaticText;
                var dim2Label = dim2Item.Specific as StaticText;
                var dim3Label = dim3Item.Specific as StaticText;
                var dim4Label = dim4Item.Specific as StaticText;
                var dim5Label = dim5Item.Specific as StaticText;
                // Dimension indexes 1 to 5 match the Dim1 to Dim5 labels below.
                IDimensions dimensions = new Dimensions(string.Empty);

                // A label's caption is replaced only for an active dimension. Labels of inactive
                // dimensions keep their default caption, and SetDistributionRuleControls has
                // already hidden them.
                if (dimensions.DimensionsList[1].IsActive == BoYesNoEnum.tYES)
                {
                    dim1Label.Caption = dimensions.DimensionsList[1].Description;
                }
                if (dimensions.DimensionsList[2].IsActive == BoYesNoEnum.tYES)
                {
                    dim2Label.Caption = dimensions.DimensionsList[2].Description;
                }
                if (dimensions.DimensionsList[3].IsActive == BoYesNoEnum.tYES)
                {
                    dim3Label.Caption = dimensions.DimensionsList[3].Description;
                }
                if (dimensions.DimensionsList[4].IsActive == BoYesNoEnum.tYES)
                {
                    dim4Label.Caption = dimensions.DimensionsList[4].Description;
                }
                if (dimensions.DimensionsList[5].IsActive == BoYesNoEnum.tYES)
                {
                    dim5Label.Caption = dimensions.DimensionsList[5].Description;
                }

                (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

                // Waits 10 ms, then enlarges the form to at least its original XML size if it is
                // smaller. For example, a 300×900 form with an original size of 450×800 is resized
                // to 450×900.
                var resizeForm = new Thread(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        try
                        {
                            var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                            var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

                            form.Resize(width, height);
                        }
                        finally
                        {
                            // Unfreezes in finally so that a failed Resize does not leave the form
                            // frozen. The outer catch keeps any error inside this thread.
                            form.Freeze(false);
                        }
                    }
                    catch
                    {
                    }
                });

                // The thread is not joined, so InitializeForm returns and shows the form while the
                // resize may still be waiting.
                resizeForm.Start();
            }
            catch (Exception)
            {
            }
            finally
            {
                // The form is always made visible, whether setup succeeded or failed.
                form.Visible = true;
            }
        }

        #region Methods

        // Turns a single item on or off by its UID. Item throws if the UID does not exist on the
        // form.
        private void SetItemEnabledState(Form form, string itemUid, bool state)
        {
            var item = form.Items.Item(itemUid);

            item.Enabled = state;
        }

        // Each dimension code 1 to 5 maps to its label, link and text box. All three items are
        // shown only when ODIM lists that code as active. For example, if codes 1 and 2 are
        // active, the Dim1 and Dim2 items are visible and those for 3 to 5 are hidden.
        private void SetDistributionRuleControls(Form form)
        {
            var itemsVisibilityControl = new Dictionary<int, List<string>>
            {
                { 1, new List<string> { "Dim1Lbl", "Dim1Lnk", "Dim1Tbx" } },
                { 2, new List<string> { "Dim2Lbl", "Dim2Lnk", "Dim2Tbx" } },
                { 3, new List<string> { "Dim3Lbl", "Dim3Lnk", "Dim3Tbx" } },
                { 4, new List<string> { "Dim4Lbl", "Dim4Lnk", "Dim4Tbx" } },
                { 5, new List<string> { "Dim5Lbl", "Dim5Lnk", "Dim5Tbx" } }
            };

            var items = form.Items;
            var activeDimensions = new List<int>();

            #region Getting active dimensions from database

            // Builds a simple query on ODIM that returns DimCode for rows whose DimActive matches
            // the "Y" parameter.
            var qm = new QueryManager();
            qm.SimpleTableName = "ODIM";
            qm.SetSimpleResultFields(new string[] { "DimCode" });
            qm.SetSimpleWhereFields(new string[] { "DimActive" });

            using (var rs = qm.ExecuteSimpleParameters(string.Empty, new object[] { "Y" }))
            {
                // Reads each row by RecordCount and MoveNext. If no rows come back, the list stays
                // empty and every dimension item is hidden.
                for (var i = 0; i < rs.RecordCount; i++)
                {
                    // The field value is converted to int so that it can be compared with the
                    // dictionary keys.
                    int value = rs.Fields.Item("DimCode").Value;

                    activeDimensions.Add(value);

                    rs.MoveNext();
                }
            }

            #endregion Getting active dimensions from database

            try
            {
                foreach (var values in itemsVisibilityControl)
                {
                    //// Set HourlyDistributionRule itemn visibility.
                    items.Item(values.Value[0]).Visible = activeDimensions.Contains(values.Key);
                    items.Item(values.Value[1]).Visible = activeDimensions.Contains(values.Key);
                    items.Item(values.Value[2]).Visible = activeDimensions.Contains(values.Key);
                }
            }
            finally
            {
                // Releases the Items collection even if setting Visible throws.
                Memory.ReleaseComObject(items);
            }
        }

        // Opens the rscPrpTab folder so the form starts on that tab.
        private void SelectDefaultFolder(Form form)
        {
            (form.Items.Item("rscPrpTab").Specific as Folder).Select();
        }

        #endregion Methods

        #region Properties
        // This static property is shared by every ResourceForm instance and reads and writes the
        // isFileDialogDisplayed field.
        public static bool IsFileDialogDisplayed { get => isFileDialogDisplayed; set => isFileDialogDisplayed = value; }
        #endregion Properties

        // These nested classes group identifiers by area: controls, user data sources, data tables
        // and context menu.
        public class Controls
        {
            internal class Accounting
            {
            }
            internal class PlanningInformation
            {
                internal class Columns
                {
                }
            }
        }

        internal class UserDataSources
        {
            internal class PlanningInformation
            {
            }
        }

        internal class DataTables
        {
            internal class PlanningInformation
            {
                internal class Columns
                {
                }
            }
        }

        internal class ContextMenu
        {
        }
    }
}
