/*
 * Prepares a bill-of-materials form when it loads. An empty BOM document drives the setup of
 * user-field and distribution-rule columns. The code then sets up the combo boxes, the folder data
 * source, sortable sequence columns and the matrix that form settings use. InitializeForm keeps
 * the form frozen during setup and shows and unfreezes it in a finally block, so the form is still
 * shown if a step throws. A background thread later enlarges the form back to its XML dimensions
 * when it opens smaller. The file-dialog flag is static, so every instance of this form shares one
 * value.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Application;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BillOfMaterials
{
    [LoadForm("UI/Forms/Custom/BillOfMaterials/DORBEFEN_BillOfMaterialsForm.xml", new string[] { "DORBEFEN_2", "lnkBOM"
                                                                                             , "DORBEFEN_2_FROM_ITEM_MASTER"
    }
        , API.Core.License.LicenseVariant.Core
        , API.Core.License.LicenseModule.BasicModules
    )]
    partial class BillOfMaterialsForm : AbstractFormInitializer
    {
        // Static backing field, so one value is shared by all BillOfMaterialsForm instances and
        // not kept per form.
        static bool isFileDialogDisplayed = false;

        public static bool IsFileDialogDisplayed
        {
            get
            {
                return isFileDialogDisplayed;
            }

            set
            {
                isFileDialogDisplayed = value;
            }
        }

        internal class DataSources
        {
        }

        internal class Attachments
        {
            internal class Columns
            {
            }
        }

        public struct Controls
        {
            public class Items
            {
                public class Columns
                {
                }
            }

            public class Scraps
            {
                public class Columns
                {
                }
            }

            public class Coproducts
            {
                public class Columns
                {
                }
            }

            public class Phantoms
            {
                public class Columns
                {
                }
            }
        }

        public BillOfMaterialsForm(Application application) : base(application)
        {
        }

        // Runs the setup steps in order on a frozen form; the finally block below undoes the
        // freeze even when a step fails.
        public override void InitializeForm(Form form)
        {
            SAPbouiCOM.Form frm = form;
            frm.Freeze(true);
            try
            {
                // The document is created with an empty key and used only as the source object for
                // the two initializers that follow.
                IBillOfMaterial bom = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                frm.ReportType = ReportTypeTools.GetReportType(string.Empty, frm.TypeEx, "ProcessForce");
                UDFInitializator.InitializeUserFields(bom, ref frm);
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(bom, ref frm);
                // The distribution-rule field is bound only when UseMultiDimensions returns
                // exactly 1; any other value leaves it unbound.
                if (API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 1)
                    SetDistributionRulesBind(frm);

                SAPbouiCOM.ButtonCombo otherActionsButtom = frm.Items.Item("act_bcb").Specific;
                otherActionsButtom.ExpandType = BoExpandType.et_DescriptionOnly;
                // Because the expand type is description only, the user sees the translated text
                // while the code receives the value CopyToMOR.
                otherActionsButtom.ValidValues.Add("CopyToMOR", Translation.GetTranslatedMessage("DORBEFEN_COPY_TO_MOR"));

                frm.DataSources.UserDataSources.Item("FolderDS").Value = "4";
                // Form settings (column layout preferences) apply to the items matrix.
                frm.Settings.MatrixUID = ITEMS_MATRIX_UID;

                PictureBox folderSelectorPicture = frm.Items.Item("59").Specific as PictureBox;
                // The icon path is built from the process's current directory, so the image is
                // found only if the working directory is the add-on folder.
                folderSelectorPicture.Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI\\Images\\CFLComboReleasedIcon.bmp");

                UITools.SetKeyMoveToMatrix(frm, new string[] { ITEMS_MATRIX_UID, CO_PRODUCTS_MATRIX_UID, SCRAPS_MATRIX_UID, PHANTOMS_MATRIX_UID });

                UITools.SetExpandTypeToCombobox(frm, "13"); //App filter
                UITools.SetExpandTypeToCombobox(frm, "prodtype");  //Prod. type

                UITools.SetExpandTypeToCombobox(frm, ITEMS_MATRIX_UID, new string[] { "col_10", ISSUE_TYPE_COLUMN_ID }, BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(frm, SCRAPS_MATRIX_UID, new string[] { "col_10", ISSUE_TYPE_COLUMN_ID }, BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(frm, CO_PRODUCTS_MATRIX_UID, new string[] { ISSUE_TYPE_COLUMN_ID }, BoExpandType.et_DescriptionOnly);

                // The constructor argument is only an initial capacity; the dictionary grows to
                // hold the three entries. The phantoms matrix is not listed, so its sequence
                // column stays unsortable.
                Dictionary<string, string> matrixAndSequenceIdsToSort = new Dictionary<string, string>(1)
                {
                    {ITEMS_MATRIX_UID, "col_0" },
                    {CO_PRODUCTS_MATRIX_UID, "col_0" },
                    {SCRAPS_MATRIX_UID, "col_0" }
                };

                SetSequenceColumnsSorting(matrixAndSequenceIdsToSort, frm);
                ((ApplicationItemEvent)UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_OBOMCode")).formresizer.UpdateFromOnLoad(frm);
                // The resize runs on a separate thread after a 10 ms pause and its exceptions are
                // swallowed, so a failure there cannot affect the loading that continues below.
                new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        // Each dimension is clamped from below: with Height 300 and
                        // originalXmlHeight 450 the height becomes 450, while a Width of 800
                        // against 600 stays 800.
                        var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch { }
                }).Start();
            }
            finally
            {
                // Runs on success and failure alike, so setup errors never leave the form hidden
                // and frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Each dictionary key is a matrix UID and its value the column UID to make sortable. Any
        // exception is swallowed by the outer catch, which also stops processing of the remaining
        // matrices.
        private void SetSequenceColumnsSorting(Dictionary<string, string> matrixIds, Form form)
        {
            Items items = form.Items;
            try
            {
                foreach (string matrixId in matrixIds.Keys)
                {
                    Item item = items.Item(matrixId);
                    Matrix matrix = item.Specific as Matrix;
                    Columns columns = matrix.Columns;
                    Column column = columns.Item(matrixIds[matrixId]);
                    ColumnTitle title = column.TitleObject;
                    
                    try
                    { title.Sortable = true; }
                    finally
                    {
                        // COM wrappers are released from the innermost object outward on every
                        // iteration, even when setting Sortable throws.
                        Memory.ReleaseComObject(title);
                        Memory.ReleaseComObject(column);
                        Memory.ReleaseComObject(columns);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(item);
                    }
                }
            }
            catch { }
            finally
            {
                // The Items collection is released only after the loop, because every iteration
                // reads from it.
                Memory.ReleaseComObject(items);
            }
        }

        // Only reads the folders and selects nothing. The selected states of tab_0 to tab_5 are
        // XORed and the result is compared with tab_6. With no tab selected, false equals false
        // and the method returns true. With only tab_2 selected, true differs from false and it
        // returns false.
        private bool SelectDefaultFolder(Form form)
        {
            bool result = ((((SAPbouiCOM.Folder)form.Items.Item("tab_0").Specific).Selected)
               ^ (((SAPbouiCOM.Folder)form.Items.Item("tab_1").Specific).Selected)
               ^ (((SAPbouiCOM.Folder)form.Items.Item("tab_2").Specific).Selected)
               ^ (((SAPbouiCOM.Folder)form.Items.Item("tab_3").Specific).Selected)
               ^ (((SAPbouiCOM.Folder)form.Items.Item("tab_4").Specific).Selected)
               ^ (((SAPbouiCOM.Folder)form.Items.Item("tab_5").Specific).Selected))
               == (((SAPbouiCOM.Folder)form.Items.Item("tab_6").Specific).Selected);

            return result;
        }

        private void SetDistributionRulesBind(Form form)
        {
            // Binds the distribution-rule edit box to the U_OcrCode column of the BOM table, so
            // its value is loaded and saved with the document.
            SAPbouiCOM.IDataBind decisionLevelDataBind = ((SAPbouiCOM.EditText)form.Items.Item(DISTRIBUTIONROLE_ITEM_UID).Specific).DataBind;
            decisionLevelDataBind.SetBound(true, BOM_DB_TABLE, "U_OcrCode");
        }
    }
}
