/*
 * Prepares the bill of materials form on load through the SAP Business One UI API form passed in.
 * InitializeForm builds an empty bill of materials document only as a template for the user fields
 * and distribution rule columns. It then sets up the combos, the picture, key movement between
 * matrices and sortable sequence columns. Last, it starts a background thread that grows the form
 * back to its XML size. The form stays frozen throughout, and a finally block makes it visible and
 * unfrozen even when a step throws.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Logging;
using CylaLia.Core.SBODataSource;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Data;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UDOInterfaces;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using static CylaLia.Core.DI.Tools.Memory;
using Translation = CylaLia.Core.Translations.Translation;
using CylaLia.Core.UI.Controls.Forms;
using CylaLia.ProcessForce.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BillOfMaterials
{
    using CylaLia.ProcessForce.API.Documents.DistributionRules;
    [LoadForm(@"UI/Forms/Custom/BillOfMaterials/DORBEFEN_BillOfMaterialsForm.xml", new string[] { "DORBEFEN_2", "lnkBOM", "DORBEFEN_2_FROM_ITEM_MASTER" }, RequiredLicenceType.ProcessForce)]
    internal partial class BillOfMaterialsForm : AbstractFormInitializer
    {
        public BillOfMaterialsForm(Application application) : base(application)
        {
        }

        // Static, so one flag is shared by every instance of this form class; it starts as false.
        public static bool IsFileDialogDisplayed { get; set; } = false;

        public override void InitializeForm(Form form)
        {
            // Freezing stops the client from redrawing after each of the many item changes below;
            // the finally block undoes it.
            form.Freeze(true);
            try
            {
                // Created with an empty key, this document is only a template for the field and
                // column setup on the next lines; it is not saved here.
                IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                UDFInitializator.InitializeUserFields(bom, ref form);
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(bom, ref form);

                // The U_OcrCode binding is made only when UseMultiDimensions returns exactly 1;
                // any other value leaves the field as the XML defines it.
                if (DistributionRules.UseMultiDimensions() == 1)
                {
                    SetDistributionRulesBind(form);
                }

                ButtonCombo btnCombo = form.Items.Item("act_bcb").Specific;
                btnCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                // With description-only expansion the user sees the translated caption, while
                // CopyToMOR is the stored key.
                btnCombo.ValidValues.Add("CopyToMOR", Translation.GetTranslatedMessage("DORBEFEN_COPY_TO_MOR"));
                form.DataSources.UserDataSources.Item("FolderDS").Value = "4";
                form.Settings.MatrixUID = ITEMS_MATRIX_UID;

                PictureBox pictureBox = (PictureBox)form.Items.Item("59").Specific;
                // The icon path is built from the process's current directory, so the picture
                // loads only when that directory holds UI\Images.
                string iconPath = Path.Combine(Environment.CurrentDirectory, @"UI\Images\CFLComboReleasedIcon.bmp");
                pictureBox.Picture = iconPath;

                UITools.SetKeyMoveToMatrix(form, new string[] { ITEMS_MATRIX_UID, CO_PRODUCTS_MATRIX_UID, SCRAPS_MATRIX_UID, PHANTOMS_MATRIX_UID });
                UITools.SetExpandTypeToCombobox(form, "13");
                UITools.SetExpandTypeToCombobox(form, "prodtype");
                UITools.SetExpandTypeToCombobox(form, ITEMS_MATRIX_UID, new string[] { "col_10", ISSUE_TYPE_COLUMN_ID }, BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(form, SCRAPS_MATRIX_UID, new string[] { "col_10", ISSUE_TYPE_COLUMN_ID }, BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(form, CO_PRODUCTS_MATRIX_UID, new string[] { ISSUE_TYPE_COLUMN_ID }, BoExpandType.et_DescriptionOnly);

                // Maps each matrix UID to the column whose title becomes sortable; the phantoms
                // matrix is not in this map.
                Dictionary<string, string> dictionary = new Dictionary<string, string>(1) {
                    { ITEMS_MATRIX_UID, "col_0" },
                    { CO_PRODUCTS_MATRIX_UID, "col_0" },
                    { SCRAPS_MATRIX_UID, "col_0" }
                };
                SetSequenceColumnsSorting(dictionary, form);

                (UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_OBOMCode") as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                // The resize runs on its own thread after a 10 ms wait; any exception there is
                // swallowed, so a failed resize leaves the form at its current size with no
                // message.
                System.Threading.Thread signalWorkerThread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        try
                        {
                            // Each side is raised to its XML value only when smaller: a form 600
                            // wide and 500 high with an XML size of 800 by 450 becomes 800 by 500.
                            int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                            int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                            form.Resize(width, height);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    catch { }
                });
                signalWorkerThread.Start();
            }
            finally
            {
                // Runs even when a step above throws, so the form is still shown and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Each iteration releases the COM objects it took in its own finally, and the Items
        // collection is released once after the loop. An exception in any iteration ends the loop,
        // so later matrices stay unsortable, and the exception is discarded.
        private void SetSequenceColumnsSorting(Dictionary<string, string> matrixIds, Form form)
        {
            var items = form.Items;
            try
            {
                foreach (string matrixId in matrixIds.Keys)
                {
                    var formItem = items.Item(matrixId);
                    var matrix = (Matrix)formItem.Specific;
                    var columns = matrix.Columns;
                    var column = columns.Item(matrixIds[matrixId]);
                    var title = column.TitleObject;
                    try
                    {
                        title.Sortable = true;
                    }
                    finally
                    {
                        ReleaseComObject(title);
                        ReleaseComObject(column);
                        ReleaseComObject(columns);
                        ReleaseComObject(matrix);
                        ReleaseComObject(formItem);
                    }
                }
            }
            catch { }
            finally
            {
                ReleaseComObject(items);
            }
        }

        // XORs the selection of tab_0 to tab_5 and compares the result with tab_6, so it returns
        // true when an even number of the seven folders are selected. With only tab_2 selected the
        // XOR is true and tab_6 is false, giving false; with none selected both sides are false,
        // giving true.
        private bool SelectDefaultFolder(Form form)
        {
            return (((Folder)form.Items.Item("tab_0").Specific).Selected ^
                   ((Folder)form.Items.Item("tab_1").Specific).Selected ^
                   ((Folder)form.Items.Item("tab_2").Specific).Selected ^
                   ((Folder)form.Items.Item("tab_3").Specific).Selected ^
                   ((Folder)form.Items.Item("tab_4").Specific).Selected ^
                   ((Folder)form.Items.Item("tab_5").Specific).Selected) ==
                   ((Folder)form.Items.Item("tab_6").Specific).Selected;
        }

        // SetBound ties the edit text to the U_OcrCode field of the BOM table, so its value goes
        // through that database data source, not a user data source.
        private void SetDistributionRulesBind(Form form)
        {
            var itm = (EditText)form.Items.Item(DISTRIBUTIONROLE_ITEM_UID).Specific;
            ((IDataBind)itm.DataBind).SetBound(true, BOM_DB_TABLE, "U_OcrCode");
        }

        // The nested classes below hold only constructors here and carry no state.
        internal class DataSources
        {
            public DataSources() { }
        }

        internal class Attachments
        {
            public Attachments() { }

            internal class Columns
            {
                public Columns() { }
            }
        }

        public struct Controls
        {
            public class Items
            {
                public Items() { }
                public class Columns
                {
                    public Columns() { }
                }
            }
            public class Scraps
            {
                public class Columns
                {
                    public Columns() { }
                }
                public Scraps() { }
            }
            public class Coproducts
            {
                public class Columns
                {
                    public Columns() { }
                }
                public Coproducts() { }
            }
            public class Phantoms
            {
                public class Columns
                {
                    public Columns() { }
                }
                public Phantoms() { }
            }
        }
    }
}
