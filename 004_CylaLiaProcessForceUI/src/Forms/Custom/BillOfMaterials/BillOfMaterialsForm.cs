/*
 * Prepares the bill-of-materials form when it loads. An empty bill-of-materials document serves as
 * the template for user-defined fields and distribution-rule columns. The method then configures
 * the action combo, the start folder, the matrix comboboxes, the column sorting and the picture.
 * The form stays frozen while this runs, and the finally block makes it visible and unfrozen even
 * if a step throws. A background thread then enlarges the form to at least its XML size, after a
 * short delay so the setup can finish first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Core.Interfaces;
using CylaLia.ProcessForce.UI.Tools;
using BillOfMaterial = CylaLia.ProcessForce.API.Documents.BillOfMaterials.BillOfMaterial;
using IBillOfMaterial = CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.ProcessForce.API.Authorizations;
using CylaLia.ProcessForce.API.Core.Newtonsoft.Json;
using CylaLia.ProcessForce.API.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Translations;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.UDF;
using CylaLia.Core.UI.UDF.Columns;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UDF;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Editors.UDF;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.UI.Database;
using static CylaLia.ProcessForce.API.UI.Tools.SelectDistributionRuleColumnsInitializator;
using CylaLia.ProcessForce.API.Core.Builders;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BillOfMaterials
{
    [LoadForm("DORBEFEN_OBOMCode", "UI/Forms/Custom/BillOfMaterials/DORBEFEN_BillOfMaterialsForm.xml", new string[] {"DORBEFEN_2", "lnkBOM","DORBEFEN_2_FROM_ITEM_MASTER"}, RequiredLicenceType.ProcessForce, RequiredLicenceType.MultiLevelCosting)]
    partial class BillOfMaterialsForm : AbstractFormInitializer
    {
        public BillOfMaterialsForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        #region Accept Value From File Logic

        // Static, so one flag is shared by every instance of this form; the getter and setter pass
        // the value straight through.
        public static bool IsFileDialogDisplayed
        {
            get { return isFileDialogDisplayed; }
            set { isFileDialogDisplayed = value; }
        }
        #endregion
        #region struct DataSources
        internal class DataSources
        {
        }
        #endregion

        #region struct Attachments

        internal class Attachments
        {
            internal class Columns
            {
            }
        }

        #endregion
        #region struct Controls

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

        #endregion

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Freezing suppresses redraws during the many control changes below; the matching
            // Freeze(false) sits in the finally block so the form cannot stay frozen.
            form.Freeze(true);
            try
            {
                IBillOfMaterial billOfMaterial;
                // The empty key yields a blank document whose only use here is to describe which
                // user fields and distribution-rule columns the form must get.
                billOfMaterial = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                // The form is passed by ref, so the initializer may replace the reference this
                // method keeps using.
                UDFInitializator.InitializeUserFields(billOfMaterial, ref form);
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(billOfMaterial, ref form);

                // The extra binding happens only when UseMultiDimensions returns 1; any other
                // value leaves the distribution-rule field unbound.
                if (DistributionRules.UseMultiDimensions() == 1)
                {
                    SetDistributionRulesBind(form);
                }

                SAPbouiCOM.ButtonCombo actionCombo = ((SAPbouiCOM.ButtonCombo)(form.Items.Item("act_bcb").Specific));                
                // Description-only display shows the user the translated text, while selection
                // events still carry the value "CopyToMOR".
                actionCombo.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                actionCombo.ValidValues.Add("CopyToMOR", Translation.GetTranslatedMessage("DORBEFEN_COPY_TO_MOR"));


                // Presets the user data source FolderDS to "4" before the form is shown.
                form.DataSources.UserDataSources.Item("FolderDS").Value = "4";

                form.Settings.MatrixUID = ITEMS_MATRIX_UID;

                SAPbouiCOM.PictureBox pictureBoxControl = form.Items.Item("59").Specific as SAPbouiCOM.PictureBox;
                // The path is built from the process's current directory, so the icon is found
                // only when the process runs from the folder that holds UI\Images.
                var filepath = Path.Combine(Environment.CurrentDirectory, @"UI\Images\CFLComboReleasedIcon.bmp");
                pictureBoxControl.Picture = filepath;

                UITools.SetKeyMoveToMatrix(form, ITEMS_MATRIX_UID, CO_PRODUCTS_MATRIX_UID, SCRAPS_MATRIX_UID, PHANTOMS_MATRIX_UID);
                UITools.SetExpandTypeToCombobox(form, "13");
                UITools.SetExpandTypeToCombobox(form, "prodtype");
                // Each matrix gets its own list of combo columns; the phantoms matrix is not
                // configured here.
                UITools.SetExpandTypeToCombobox(form, ITEMS_MATRIX_UID, new string[] { "col_10", ISSUE_TYPE_COLUMN_ID }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(form, SCRAPS_MATRIX_UID, new string[] { "col_10", ISSUE_TYPE_COLUMN_ID, "CostType" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(form, CO_PRODUCTS_MATRIX_UID, new string[] { ISSUE_TYPE_COLUMN_ID, "CostType" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);

                // The 1 is only an initial capacity and the dictionary grows to hold three
                // entries. Keys must be unique, so adding the same matrix twice would throw.
                Dictionary<string, string> matrixIds = new Dictionary<string, string>(1);
                matrixIds.Add(ITEMS_MATRIX_UID, "col_0");
                matrixIds.Add(CO_PRODUCTS_MATRIX_UID, "col_0");
                matrixIds.Add(SCRAPS_MATRIX_UID, "col_0");
                // Sorting is enabled on col_0 of the items, co-products and scraps matrices only.
                SetSequenceColumnsSorting(matrixIds, form);

                var itemEvent = UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_OBOMCode") as CylaLia.Core.UI.Events.ApplicationItemEvent;
                // Gives the loaded form to the resizer held by the item event registered under the
                // same form type as this form.
                itemEvent.formresizer.UpdateFromOnLoad(form);

                // The short sleep lets InitializeForm usually finish and unfreeze first. The form
                // is then raised to at least its XML size. For example, a 600x400 form with a
                // 800x500 original becomes 800x500, and a 900x450 form becomes 900x500.
                Thread t = new Thread(delegate ()
                {
                    // Exceptions are swallowed here because an unhandled exception on a background
                    // thread would end the whole process.
                    try
                    {

                        Thread.Sleep(10);
                        form.Freeze(true);
                        try
                        {
                            var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                            var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                            form.Resize(width, height);
                        }
                        finally
                        {
                            // Unfreezing in finally keeps the form usable even if Resize throws.
                            form.Freeze(false);
                        }
                    }
                    catch
                    {
                    }
                });

                // Start thread execution.
                t.Start();
            }
            finally
            {
                // Runs even when setup throws, so the form is still shown and unfrozen before the
                // exception reaches the caller.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        #region matrix sort set
        // For each matrix key, marks the title of the mapped column as sortable. Every COM object
        // is released in reverse order of acquisition. The first failure stops the loop, leaving
        // the remaining matrices unsorted, and is swallowed; the Items collection is released last
        // in every case.
        private void SetSequenceColumnsSorting(Dictionary<string, string> matrixIds, SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items Items = form.Items;
            try
            {

                foreach (string matrixId in matrixIds.Keys)
                {
                    SAPbouiCOM.Item gridControl = Items.Item(matrixId);
                    SAPbouiCOM.Matrix gridControlEdit = gridControl.Specific as SAPbouiCOM.Matrix;
                    SAPbouiCOM.Columns gridControlColumnss = gridControlEdit.Columns;
                    SAPbouiCOM.Column gridControlColumn = gridControlColumnss.Item(matrixIds[matrixId]);
                    SAPbouiCOM.ColumnTitle gridControlTitle = gridControlColumn.TitleObject;
                    try
                    {
                        gridControlTitle.Sortable = true;

                    }
                    finally
                    {
                        Memory.ReleaseComObject(gridControlTitle);
                        Memory.ReleaseComObject(gridControlColumn);
                        Memory.ReleaseComObject(gridControlColumnss);
                        Memory.ReleaseComObject(gridControlEdit);
                        Memory.ReleaseComObject(gridControl);

                    }
                }
            }
            catch
            {
              
            }
            finally
            { 
              Memory.ReleaseComObject(Items);
            }
        }
            #endregion

        // Binds the distribution-rule edit text to the U_OcrCode field of the bill-of-materials
        // table, so the value is loaded and saved with the document.
        private void SetDistributionRulesBind(SAPbouiCOM.Form form)
        {
            ((SAPbouiCOM.EditText)form.Items.Item(DISTRIBUTIONROLE_ITEM_UID).Specific).DataBind.SetBound(true,BOM_DB_TABLE,"U_OcrCode");
        }
    }
}
