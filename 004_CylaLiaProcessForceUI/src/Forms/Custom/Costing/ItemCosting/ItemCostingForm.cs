/*
 * Sets up a costing form loaded from an XML definition. The form has a costing-details tab and
 * four matrices: costing details, coproducts, scrap and rolled cost. Before the XML is loaded,
 * ReplacePartOfXml fills four warehouse-column placeholders with one of two column layouts, picked
 * by a warehouse-management setting. InitializeForm then prepares user fields, price-list columns,
 * the minimum size, combo display, arrow-key navigation and sortable sequence columns. Two static
 * dictionaries hold cost data keyed by string, and every instance of this class shares them.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Disposable.Controls;
using CylaLia.Core.UI.Disposable.Form;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting
{
    /// <summary>
    /// The attribute ties the form type id to its XML file and to a string array, and gives the two
    /// licence types the form is registered with.
    /// </summary>
    [LoadForm("DORBEFEN_ItmCst", @"UI/Forms/Custom/Costing/ItemCosting/DORBEFEN_ItemCostingForm.xml", new[] {"DORBEFEN_CITC"},
        RequiredLicenceType.MaterialPlanning, RequiredLicenceType.ProductionPlanning)]
    class ItemCostingForm : AbstractFormInitializer
    {
        // Does nothing of its own; the application is passed to the base initializer.
        public ItemCostingForm(Application application) : base(application)
        {
        }
        //tymczasowe data kalkulacji
        public static Dictionary<string, List<Cost>> CostHolder = new Dictionary<string, List<Cost>>();
        // Keyed by string, each entry maps names to totals; because it is static, all instances of
        // this class share it.
        public static Dictionary<string, Dictionary<string, double>> TotalCostHolder = new Dictionary<string, Dictionary<string, double>>();

        // Runs the setup steps in order and catches any failure so that it is reported rather than
        // thrown. The finally block still makes the form visible, enables format search and
        // unfreezes it, so the user sees the form even when a step fails partway.
        public override void InitializeForm(Form form)
        {
            var frm = new DisposableForm(form);
            try
            {
                frm.Freeze(true);
                // Turns off the menu entry with id "1283" for this form only.
                form.EnableMenu("1283", false);
                // Builds an empty item-costing document through the UDO factory and passes it with
                // the form to the user-field initializer.
                UDFInitializator.InitializeUserFields((IUDOBean)(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting), frm);
                (frm.Items.Item("CstDtsTab").Specific as DisposableFolder).Select();

                // Reads the price list once and reuses it for the "prLstCol" column of all three
                // matrices below.
                var priceList = ItemCostingTools.GetPriceList();
                ItemCostingTools.InitializePriceListColumns(frm, "CstDtsMtx", "prLstCol", priceList);
                ItemCostingTools.InitializePriceListColumns(frm, "CoprodMtx", "prLstCol", priceList);
                ItemCostingTools.InitializePriceListColumns(frm, "ScrapMtx", "prLstCol", priceList);

                form.Freeze(true);
                // Never shrinks the form below its XML size. For example, a form 500 high with an
                // XML height of 600 is resized to 600, while a form 700 wide stays 700 wide.
                int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(width, height);
                form.Freeze(false);
                SetComboBoxes(frm);
                SetMatrixes(frm);
                // Maps each matrix uid to the uid of the column that is made sortable: "col_f" for
                // costing details and "rowNoCol" for the other three.
                var matrixIds = new Dictionary<string, string>(1)
                {
                    { "CstDtsMtx", "col_f" },
                    { "CoprodMtx", "rowNoCol" },
                    { "ScrapMtx", "rowNoCol" },
                    { "RldCPrMtx", "rowNoCol" }
                };
                SetSequenceColumnsSorting(matrixIds,form);
            }
            catch (Exception ex)
            {
                // Shows a translated form-initialisation error in the status bar, then registers
                // the exception with the handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                frm.VisibleEx = true;
                frm.EnableFormatSearch();
                frm.Freeze(false);
            }
        }

        // For each matrix, marks the title of the mapped column as sortable. The COM objects are
        // released in reverse order of acquisition, even when setting Sortable throws. The catch
        // sits outside the loop, so if any matrix or column uid is not found, the remaining
        // matrices are skipped without an error being shown.
        private void SetSequenceColumnsSorting(Dictionary<string, string> matrixIds, Form form)
        {
            var items = form.Items;
            try
            {
                foreach (var matrixId in matrixIds.Keys)
                {
                    var item = items.Item(matrixId);
                    var matrix = item.Specific as Matrix;
                    var columns = matrix.Columns;
                    var column = columns.Item(matrixIds[matrixId]);
                    var title = column.TitleObject;
                    try
                    {
                        title.Sortable = true;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(title);
                        Memory.ReleaseComObject(column);
                        Memory.ReleaseComObject(columns);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(item);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // The Items collection is fetched once before the loop, so it is released only
                // here, after every matrix is done.
                Memory.ReleaseComObject(items);
            }

        }

        // Lists the item uids for the resizing logic. The two standard buttons and the update-cost
        // button get one false flag. The rectangle and the four matrices get two true flags.
        public override List<Control> GetScalingData()
        {
            return new List<Control>(1)
            {
                new Control("1", false),
                new Control("2", false),
                new Control("UpdCstBtn", false),
                new Control("Rectangle", true, true),
                new Control("CstDtsMtx", true, true),
                new Control("CoprodMtx", true, true),
                new Control("ScrapMtx", true, true),
                new Control("RldCPrMtx", true, true)
            };
        }

        // Runs only when the form's type matches this initializer's FormTypeEx. It sets the type
        // and price-list combo columns to show only descriptions, not stored values. The scrap
        // matrix is given only the price-list column.
        private void SetComboBoxes(DisposableForm form)
        {
            if (form.TypeEx != FormTypeEx)
            {
                return;
            }

            // The same variable is reassigned to each matrix in turn; a uid that does not exist
            // makes this method throw into InitializeForm's catch.
            var matrix = (DisposableMatrix)form.Items.Item("CstDtsMtx").Specific;
            matrix.Columns.Item("typeCol").ExpandType = BoExpandType.et_DescriptionOnly;
            matrix.Columns.Item("prLstCol").ExpandType = BoExpandType.et_DescriptionOnly;
            matrix = (DisposableMatrix)form.Items.Item("CoprodMtx").Specific;
            matrix.Columns.Item("typeCol").ExpandType = BoExpandType.et_DescriptionOnly;
            matrix.Columns.Item("prLstCol").ExpandType = BoExpandType.et_DescriptionOnly;
            matrix = (DisposableMatrix)form.Items.Item("ScrapMtx").Specific;
            matrix.Columns.Item("prLstCol").ExpandType = BoExpandType.et_DescriptionOnly;
            matrix.Columns.Item("prLstCol").ExpandType = BoExpandType.et_DescriptionOnly;
        }

        // Guarded by the same form-type check as SetComboBoxes. It lets the arrow keys move
        // between cells in all four matrices.
        private void SetMatrixes(DisposableForm form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                var mtxCst = (DisposableMatrix)form.Items.Item("CstDtsMtx").Specific;
                var mtxCoprod = (DisposableMatrix)form.Items.Item("CoprodMtx").Specific;
                var mtxScrap = (DisposableMatrix)form.Items.Item("ScrapMtx").Specific;
                var mtxRldc = (DisposableMatrix)form.Items.Item("RldCPrMtx").Specific;

                mtxCst.CommonSetting.EnableArrowKey = true;
                mtxCoprod.CommonSetting.EnableArrowKey = true;
                mtxScrap.CommonSetting.EnableArrowKey = true;
                mtxRldc.CommonSetting.EnableArrowKey = true;
            }
        }

        // Edits the form XML before it is loaded by swapping the comments <!--WHS1--> to
        // <!--WHS4--> for a "whsCol" column bound to U_WhsCode. The four placeholders are bound in
        // order to tables ITC1, ITC2, ITC3 and ITC5. Each Replace reads the whole InnerXml and
        // parses it again. A placeholder that is absent leaves the XML unchanged.
        protected override void ReplacePartOfXml(ref System.Xml.XmlDocument xmlDoc)
        {
            // When the warehouse-management state is on, the column is not editable and carries a
            // linked-object reference.
            if (ItemCostingTools.GetItemCostWarehouseManagementState())
            {
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS1-->", "<column AffectsFormMode=\"1\" backcolor=\"-1\" description=\"\" disp_desc=\"0\" editable=\"0\" font_size=\"0\" forecolor=\"-1\" right_just=\"0\" text_style=\"0\" visible=\"1\" val_on=\"\" val_off=\"\" title=\"Warehouse\" uid=\"whsCol\" width=\"100\" type=\"116\"><databind alias=\"U_WhsCode\" databound=\"1\" table=\"@DORBEFEN_ITC1\" /><ExtendedObject linkedObject=\"64\" LinkedObjectType=\"64\" /></column>");
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS2-->", "<column AffectsFormMode=\"1\" backcolor=\"-1\" description=\"\" disp_desc=\"0\" editable=\"0\" font_size=\"0\" forecolor=\"-1\" right_just=\"0\" text_style=\"0\" visible=\"1\" val_on=\"\" val_off=\"\" title=\"Warehouse\" uid=\"whsCol\" width=\"100\" type=\"116\"><databind alias=\"U_WhsCode\" databound=\"1\" table=\"@DORBEFEN_ITC2\" /><ExtendedObject linkedObject=\"64\" LinkedObjectType=\"64\" /></column>");
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS3-->", "<column AffectsFormMode=\"1\" backcolor=\"-1\" description=\"\" disp_desc=\"0\" editable=\"0\" font_size=\"0\" forecolor=\"-1\" right_just=\"0\" text_style=\"0\" visible=\"1\" val_on=\"\" val_off=\"\" title=\"Warehouse\" uid=\"whsCol\" width=\"100\" type=\"116\"><databind alias=\"U_WhsCode\" databound=\"1\" table=\"@DORBEFEN_ITC3\" /><ExtendedObject linkedObject=\"64\" LinkedObjectType=\"64\" /></column>");
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS4-->", "<column AffectsFormMode=\"1\" backcolor=\"-1\" description=\"\" disp_desc=\"0\" editable=\"0\" font_size=\"0\" forecolor=\"-1\" right_just=\"0\" text_style=\"0\" visible=\"1\" val_on=\"\" val_off=\"\" title=\"Warehouse\" uid=\"whsCol\" width=\"100\" type=\"116\"><databind alias=\"U_WhsCode\" databound=\"1\" table=\"@DORBEFEN_ITC5\" /><ExtendedObject linkedObject=\"64\" LinkedObjectType=\"64\" /></column>");
            }
            else
            {
                // Otherwise the column is an editable combo with a single valid value "ALL". Its
                // description is the translated "all warehouses" text, read once per placeholder.
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS1-->", string.Format("<column AffectsFormMode=\"1\" backcolor=\"-1\" description=\"\" disp_desc=\"1\" editable=\"1\" font_size=\"0\" forecolor=\"-1\" right_just=\"0\" text_style=\"0\" visible=\"1\" val_on=\"\" val_off=\"\" title=\"Warehouse\" uid=\"whsCol\" width=\"100\" type=\"113\"><databind alias=\"U_WhsCode\" databound=\"1\" table=\"@DORBEFEN_ITC1\" /><ValidValues><action type=\"add\"><ValidValue value=\"ALL\" description=\"{0}\" /></action></ValidValues></column>", Translation.GetTranslatedMessage("DORBEFEN_Costing_AllWarehouses")));
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS2-->", string.Format("<column AffectsFormMode=\"1\" backcolor=\"-1\" description=\"\" disp_desc=\"1\" editable=\"1\" font_size=\"0\" forecolor=\"-1\" right_just=\"0\" text_style=\"0\" visible=\"1\" val_on=\"\" val_off=\"\" title=\"Warehouse\" uid=\"whsCol\" width=\"100\" type=\"113\"><databind alias=\"U_WhsCode\" databound=\"1\" table=\"@DORBEFEN_ITC2\" /><ValidValues><action type=\"add\"><ValidValue value=\"ALL\" description=\"{0}\" /></action></ValidValues></column>", Translation.GetTranslatedMessage("DORBEFEN_Costing_AllWarehouses")));
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS3-->", string.Format("<column AffectsFormMode=\"1\" backcolor=\"-1\" description=\"\" disp_desc=\"1\" editable=\"1\" font_size=\"0\" forecolor=\"-1\" right_just=\"0\" text_style=\"0\" visible=\"1\" val_on=\"\" val_off=\"\" title=\"Warehouse\" uid=\"whsCol\" width=\"100\" type=\"113\"><databind alias=\"U_WhsCode\" databound=\"1\" table=\"@DORBEFEN_ITC3\" /><ValidValues><action type=\"add\"><ValidValue value=\"ALL\" description=\"{0}\" /></action></ValidValues></column>", Translation.GetTranslatedMessage("DORBEFEN_Costing_AllWarehouses")));
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS4-->", string.Format("<column AffectsFormMode=\"1\" backcolor=\"-1\" description=\"\" disp_desc=\"1\" editable=\"1\" font_size=\"0\" forecolor=\"-1\" right_just=\"0\" text_style=\"0\" visible=\"1\" val_on=\"\" val_off=\"\" title=\"Warehouse\" uid=\"whsCol\" width=\"100\" type=\"113\"><databind alias=\"U_WhsCode\" databound=\"1\" table=\"@DORBEFEN_ITC5\" /><ValidValues><action type=\"add\"><ValidValue value=\"ALL\" description=\"{0}\" /></action></ValidValues></column>", Translation.GetTranslatedMessage("DORBEFEN_Costing_AllWarehouses")));
            }
        }

        // Nested classes that group constants for item uids and column uids by matrix; none of
        // them has members here.
        internal class Controls
        {
            internal class Header
            {
            }

            internal class CostingDetails
            {
                internal class Columns
                {
                }
            }
            internal class Coproducts
            {
                internal class Columns
                {
                }
            }
            internal class Scrap
            {
                internal class Columns
                {
                }
            }
            internal class RolledCost
            {
                internal class Columns
                {
                }
            }
            internal class CostedBomLines
            {
                internal class Columns
                {
                }
            }


        }
        // Groups user-data-source names by area of the form in the same way; every nested class is
        // empty here.
        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }
                internal class CostingDetails
                {
                }
                internal class Coproducts
                {
                }
                internal class Scrap
                {
                }
                internal class RolledCost
                {
                }
                internal class RolledCostPrecision
                {
                }
                internal class OverheadCosts
                {
                }
                internal class CostedBomLines
                {
                }
            }
        }
        // Placeholder for context-menu identifiers; it holds no members.
        internal class ContextMenus
        {
        }

    }
}
