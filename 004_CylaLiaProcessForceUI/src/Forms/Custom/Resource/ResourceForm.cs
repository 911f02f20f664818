/*
 * Sets up the resource form when it loads. InitializeForm starts by adding user-defined fields
 * through a resource document object. It then sets several controls to combobox mode, shows or
 * hides the five dimension control groups, disables one field, opens the default tab, binds the
 * activity option pair and renames the dimension labels. Last, a background thread resizes the
 * form so it is at least its original size. SetDistributionRuleControls reads the active
 * dimensions from the database before the label captions are set, so labels for inactive
 * dimensions stay hidden.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.ErrorHandling;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.ItemsType;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Controls;
using SAPbobsCOM;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Resource
{
    /// <summary>
    /// The attribute links this class to the given form type id and XML layout, and lists two
    /// licence types for it.
    /// </summary>
    [LoadForm("DORBEFEN_Resource", @"UI/Forms/Custom/Resource/DORBEFEN_ResourceForm.xml", new[] { "DORBEFEN_12" }, RequiredLicenceType.ProductionResource, RequiredLicenceType.Standard)]
    internal class ResourceForm : AbstractFormInitializer
    {
        public ResourceForm(SAPbouiCOM.Application application)
           : base(application)
        {
        }

        // Does all setup on the form passed in and then makes it visible; any exception is passed
        // on to the caller.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Copied into a local because InitializeUserFields takes the form by ref and may
                // replace it, so every later step uses xmlForm and not form.
                var xmlForm = form;
                try
                {
                    // A document of type ProductionResource is created only to get its
                    // user-defined fields, which are then added to the form.
                    var udfs =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProductionResource) as IResource;
                    UDFInitializator.InitializeUserFields(udfs, form: ref xmlForm);
                    xmlForm.SetExpandTypeToCombobox("rscQuRBox");
                    xmlForm.SetExpandTypeToCombobox("rscSeRBox");
                    xmlForm.SetExpandTypeToCombobox("rscRuRBox");
                    xmlForm.SetExpandTypeToCombobox("rscStRBox");
                    xmlForm.SetExpandTypeToCombobox("RscTpCbx");
                    xmlForm.SetExpandTypeToCombobox("IssMtCbx");
                    xmlForm.SetExpandTypeToCombobox("WrnTabCmb");
                    // For matrix-style items, the array names the columns to switch, here shown as
                    // description only.
                    xmlForm.SetExpandTypeToCombobox("rscPrpMtx", new string[] { "conTypCol" }, expandType: BoExpandType.et_DescriptionOnly);
                    xmlForm.SetExpandTypeToCombobox("DORBEFEN_RSC3", new string[] { "Table" }, expandType: BoExpandType.et_DescriptionOnly);

                    // Runs before the label captions are set below, so a label can get a caption
                    // and still stay hidden.
                    SetDistributionRuleControls(xmlForm);
                    SetItemEnabledState(xmlForm, "cyccap", false);
                    SelectDefaultFolder(xmlForm);

                    #region Activity
                    // Both option buttons are bound to the same U_Activity field: selecting
                    // ActivOpt stores "A" and selecting InActivOpt stores "U", and GroupWith makes
                    // them mutually exclusive.
                    OptionBtn rb = xmlForm.Items.Item("ActivOpt").Specific;
                    rb.ValOff = "U";
                    rb.ValOn = "A";
                    rb.DataBind.SetBound(true, "@DORBEFEN_ORSC", "U_Activity");
                    // Selected before grouping, so a new record shows as active by default.
                    rb.Selected = true;
                    OptionBtn rb2 = xmlForm.Items.Item("InActivOpt").Specific;
                    rb2.ValOff = "A";
                    rb2.ValOn = "U";
                    rb2.DataBind.SetBound(true, "@DORBEFEN_ORSC", "U_Activity");
                    rb2.GroupWith("ActivOpt");
                    #endregion
                    (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(xmlForm);

                    #region Dimensions Setter
                    Item i5 = xmlForm.Items.Item("Dim1Lbl");
                    Item i6 = xmlForm.Items.Item("Dim2Lbl");
                    Item i7 = xmlForm.Items.Item("Dim3Lbl");
                    Item i8 = xmlForm.Items.Item("Dim4Lbl");
                    Item i9 = xmlForm.Items.Item("Dim5Lbl");
                    StaticText st5 = i5.Specific as StaticText;
                    StaticText st6 = i6.Specific as StaticText;
                    StaticText st7 = i7.Specific as StaticText;
                    StaticText st8 = i8.Specific as StaticText;
                    StaticText st9 = i9.Specific as StaticText;
                    // DimensionsList is indexed 1 through 5 to match the Dim1Lbl to Dim5Lbl items;
                    // a label whose dimension is not active keeps its caption from the XML.
                    IDimensions dims = new Dimensions(string.Empty);
                    if (dims.DimensionsList[1].IsActive == BoYesNoEnum.tYES)
                    {
                        st5.Caption = dims.DimensionsList[1].Description;
                    }
                    if (dims.DimensionsList[2].IsActive == BoYesNoEnum.tYES)
                    {
                        st6.Caption = dims.DimensionsList[2].Description;
                    }
                    if (dims.DimensionsList[3].IsActive == BoYesNoEnum.tYES)
                    {
                        st7.Caption = dims.DimensionsList[3].Description;
                    }
                    if (dims.DimensionsList[4].IsActive == BoYesNoEnum.tYES)
                    {
                        st8.Caption = dims.DimensionsList[4].Description;
                    }
                    if (dims.DimensionsList[5].IsActive == BoYesNoEnum.tYES)
                    {
                        st9.Caption = dims.DimensionsList[5].Description;
                    }
                    #endregion
                    (UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(xmlForm);

                    // Runs on a separate thread after a short sleep, so it starts only after the
                    // rest of InitializeForm has returned; the empty catch drops any error from
                    // the resize.
                    new System.Threading.Thread(delegate () {
                        try
                        {
                            System.Threading.Thread.Sleep(10);
                            // Freeze is set before the resize and cleared after it, also when
                            // Resize throws.
                            xmlForm.Freeze(true);
                            try
                            {
                                // Each size only grows and never shrinks. For example, a form 300
                                // high with originalXmlHeight 400 becomes 400 high, while one 500
                                // high stays at 500; width is handled the same way.
                                var hize = xmlForm.Height < originalXmlHeight ? originalXmlHeight : xmlForm.Height;
                                var newWidht = xmlForm.Width < originalXmlWidth ? originalXmlWidth : xmlForm.Width;
                                xmlForm.Resize(newWidht, hize);
                            }
                            finally
                            {
                                xmlForm.Freeze(false);
                            }

                        }
                        catch { }
                    }).Start();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // This runs even when setup fails partway, before the inner catch passes the
                    // exception on to the caller. The form is therefore always shown, but possibly
                    // half-initialised.
                    xmlForm.Visible = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        // Sets Enabled on the item with the given uid; the form calls it to turn off cyccap.
        private void SetItemEnabledState(SAPbouiCOM.Form form, string itemUid, bool state)
        {
            form.Items.Item(itemUid).Enabled = state;
        }
        private void SetDistributionRuleControls(SAPbouiCOM.Form form)
        {
            // Maps each dimension code 1 to 5 to its label, link and textbox item uids, in that
            // order.
            Dictionary<int, List<string>> dictionary = new Dictionary<int, List<string>>();
            dictionary.Add(1, new List<string> { "Dim1Lbl", "Dim1Lnk", "Dim1Tbx" });
            dictionary.Add(2, new List<string> { "Dim2Lbl", "Dim2Lnk", "Dim2Tbx" });
            dictionary.Add(3, new List<string> { "Dim3Lbl", "Dim3Lnk", "Dim3Tbx" });
            dictionary.Add(4, new List<string> { "Dim4Lbl", "Dim4Lnk", "Dim4Tbx" });
            dictionary.Add(5, new List<string> { "Dim5Lbl", "Dim5Lnk", "Dim5Tbx" });

            var items = form.Items;
            var dims = new List<int>();
            // Queries table ODIM for the DimCode of each row where DimActive matches "Y".
            var qm = new QueryManager();
            qm.SimpleTableName = "ODIM";
            qm.SetSimpleResultFields("DimCode");
            qm.SetSimpleWhereFields("DimActive");
            // The using block disposes the recordset once the codes are copied into dims.
            using (var rs = qm.ExecuteSimpleParameters(string.Empty, "Y"))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    // The field value is converted to int on assignment; a value that cannot be
                    // converted throws here.
                    int dim = (rs.Fields.Item("DimCode").Value);
                    dims.Add(dim);
                    rs.MoveNext();
                }
            }
            try
            {
                foreach (KeyValuePair<int, List<string>> pair in dictionary)
                {
                    // All three items of a group get the same visibility. For example, if ODIM
                    // returns codes 1 and 2, the Dim3, Dim4 and Dim5 groups are hidden and the
                    // first two are shown.
                    items.Item(pair.Value[0]).Visible = dims.Contains(pair.Key);
                    items.Item(pair.Value[1]).Visible = dims.Contains(pair.Key);
                    items.Item(pair.Value[2]).Visible = dims.Contains(pair.Key);
                }
            }
            finally
            {
                // The Items collection is released in the finally block, so this also happens when
                // an item lookup throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        // Selects the rscPrpTab folder, so the form opens on that tab.
        private void SelectDefaultFolder(SAPbouiCOM.Form form)
        {
            var folder = form.Items.Item("rscPrpTab").Specific as Folder;
            folder.Select();
        }

        // Static, so one value is shared by every ResourceForm instance; it is changed only
        // through IsFileDialogDisplayed.
        private static bool isFileDialogDisplayed = false;
        public static bool IsFileDialogDisplayed { get { return isFileDialogDisplayed; } set { isFileDialogDisplayed = value; } }

        public class Controls
        {
            public Controls()
            { }
            internal class Accounting
            {
                public Accounting()
                { }
            }
            internal class PlanningInformation
            {
                public PlanningInformation()
                { }
                internal class Columns
                {
                    public Columns()
                    { }


                }
            }
        }

        internal class UserDataSources
        {

            public UserDataSources()
            { }
            internal class PlanningInformation
            {
                public PlanningInformation()
                { }
            }
        }

        internal class DataTables
        {
            public DataTables()
            { }
            internal class PlanningInformation
            {
                public PlanningInformation()
                { }
                internal class Columns
                {
                    public Columns()
                    { }
                }
            }
        }
        internal class ContextMenu
        {
            public ContextMenu()
            { }
        }
    }
}
