/*
 * Sets up the item costing form from its XML layout and controls how that layout behaves at run
 * time. Before the form is built, ReplacePartOfXml swaps warehouse placeholder comments in the
 * layout for column definitions. Which definitions it uses depends on whether item cost warehouse
 * management is on. InitializeForm then fills user fields, adds price list columns to three
 * matrices and enlarges the form to at least its layout size. It finishes by setting combo display
 * and arrow-key navigation on the matrices. GetScalingData lists the items the resizing code
 * handles when the form changes size.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Disposable.Controls;
using CylaLia.Core.UI.Disposable.Form;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.ValueCollections;
using CylaLia.ProcessForce.API.Core.XML;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.Enumerators.ItemCosting;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using CylaLia.ProcessForce.UI.Tools.Matrix;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting
{
    [CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/Costing/ItemCosting/DORBEFEN_ItemCostingForm.xml", new[] { "DORBEFEN_CITC" }, RequiredLicenceType.ItemCosting)]
    internal class ItemCostingForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        // Static, so one dictionary is shared by every open instance of this form for the life of
        // the process. Entries are keyed by string and nothing in this class adds or clears them.
        internal static Dictionary<string, List<Cost>> CostHolder = new Dictionary<string, List<Cost>>();
        // Shared in the same way as CostHolder, holding a string-keyed map of named doubles for
        // each outer key.
        internal static Dictionary<string, Dictionary<string, double>> TotalCostHolder = new Dictionary<string, Dictionary<string, double>>();

        public ItemCostingForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Runs the setup in a fixed order inside one freeze. The price list columns exist before
        // the combo and matrix settings touch those matrices. If any step throws, the rest is
        // skipped, but the finally block still shows and unfreezes the form.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            using (var disposableForm = new DisposableForm(form))
            {
                try
                {
                    disposableForm.Freeze(true);

                    // Creates an item costing document with an empty key only so that its
                    // user-defined fields can be read and placed on the form.
                    IItemCosting udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting) as IItemCosting;
                    API.UI.Tools.UDFInitializator.InitializeUserFields(udo, disposableForm);

                    (disposableForm.Items.Item("CstDtsTab").Specific as DisposableFolder).Select();
                    // The price lists are read once and the same list is passed to all three
                    // matrices, so each gets the same set of "prLstCol" columns.
                    List<PriceList> priceLists = ItemCostingTools.GetPriceList();
                    ItemCostingTools.InitializePriceListColumns(disposableForm, "CstDtsMtx", "prLstCol", priceLists);
                    ItemCostingTools.InitializePriceListColumns(disposableForm, "CoprodMtx", "prLstCol", priceLists);
                    ItemCostingTools.InitializePriceListColumns(disposableForm, "ScrapMtx", "prLstCol", priceLists);

                    // Freezes the raw form again inside the outer freeze so the resize is drawn
                    // only once.
                    form.Freeze(true);
                    // Despite the names, these hold the larger of the current size and the layout
                    // size, not an increase. For example, a height of 400 against a layout height
                    // of 500 gives 500, so the form only grows.
                    int increaseInHeight = (form.Height < originalXmlHeight ? originalXmlHeight : form.Height);
                    int increaseInWidth = (form.Width < originalXmlWidth ? originalXmlWidth : form.Width);
                    form.Resize(increaseInWidth,increaseInHeight);
                    form.Freeze(false);

                    SetComboBoxes(disposableForm);
                    SetMatrixes(disposableForm);
                }
                catch (Exception ex)
                {
                    // Shows a translated init-error message on the status bar and then records the
                    // exception. The form is still made visible by the finally block.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs on success and on failure alike, so the user always gets a visible,
                    // unfrozen form with format search enabled.
                    disposableForm.VisibleEx = true;
                    disposableForm.EnableFormatSearch();
                    disposableForm.Freeze(false);
                }
            }
        }
        // Names the buttons "1", "2" and "UpdCstBtn" with the flag false, while the rectangle and
        // the four matrices get true for both flags. Each uid must match an item in the form
        // layout.
        public override List<Control> GetScalingData()
        {
            var controlToStretch = new List<Control>(1)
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

            return controlToStretch;
        }

        #region Form Initialization
        // Does nothing when called for a form of another type. Otherwise it sets the type and
        // price list combo columns to show descriptions rather than raw values. The scrap matrix
        // has only its price list column set here.
        private void SetComboBoxes(DisposableForm form)
        {
            if (form.TypeEx != FormTypeEx)
                return;

            DisposableMatrix matrixCostingDetails = form.Items.Item("CstDtsMtx").Specific;
            matrixCostingDetails.Columns.Item("typeCol").ExpandType = BoExpandType.et_DescriptionOnly;
            matrixCostingDetails.Columns.Item("prLstCol").ExpandType = BoExpandType.et_DescriptionOnly;

            DisposableMatrix matrixCoproducts = form.Items.Item("CoprodMtx").Specific;
            matrixCoproducts.Columns.Item("typeCol").ExpandType = BoExpandType.et_DescriptionOnly;
            matrixCoproducts.Columns.Item("prLstCol").ExpandType = BoExpandType.et_DescriptionOnly;

            DisposableMatrix matrixScrap = form.Items.Item("ScrapMtx").Specific;
            matrixScrap.Columns.Item("prLstCol").ExpandType = BoExpandType.et_DescriptionOnly;
            matrixScrap.Columns.Item("prLstCol").ExpandType = BoExpandType.et_DescriptionOnly;
        }
        // Turns on arrow-key movement between rows in all four matrices, and only for forms of
        // this form's type.
        private void SetMatrixes(DisposableForm form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                DisposableMatrix matrixCostingDetails = form.Items.Item("CstDtsMtx").Specific;
                matrixCostingDetails.CommonSetting.EnableArrowKey = true;
                DisposableMatrix matrixCoproducts = form.Items.Item("CoprodMtx").Specific;
                matrixCoproducts.CommonSetting.EnableArrowKey = true;
                DisposableMatrix matrixScrap = form.Items.Item("ScrapMtx").Specific;
                matrixScrap.CommonSetting.EnableArrowKey = true;
                DisposableMatrix matrixRolledCosts = form.Items.Item("RldCPrMtx").Specific;
                matrixRolledCosts.CommonSetting.EnableArrowKey = true;
            }
        }
        // Sets the warehouse column of every matrix, and the item code column of the coproduct and
        // scrap matrices, to open the matching business object through its linked button. The
        // casts use "as", so a column whose extended object is not a linked button would give null
        // here.
        private void SetMatrixLinkButtons(DisposableForm form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                DisposableMatrix matrixCostingDetails = form.Items.Item("CstDtsMtx").Specific;
                DisposableLinkedButton whsLinkedButtonCDM = matrixCostingDetails.Columns.Item("whsCol").ExtendedObject as DisposableLinkedButton;
                whsLinkedButtonCDM.LinkedObject = BoLinkedObject.lf_Warehouses;
                whsLinkedButtonCDM.LinkedObjectType = "64";

                DisposableMatrix matrixCoproducts = form.Items.Item("CoprodMtx").Specific;
                DisposableLinkedButton itmCodLinkedButtonCODM = matrixCoproducts.Columns.Item("itmCodCol").ExtendedObject as DisposableLinkedButton;
                itmCodLinkedButtonCODM.LinkedObject = BoLinkedObject.lf_Items;
                itmCodLinkedButtonCODM.LinkedObjectType = "4";
                DisposableLinkedButton whsLinkedButtonCODM = matrixCoproducts.Columns.Item("whsCol").ExtendedObject as DisposableLinkedButton;
                whsLinkedButtonCODM.LinkedObject = BoLinkedObject.lf_Warehouses;
                whsLinkedButtonCODM.LinkedObjectType = "64";

                DisposableMatrix matrixScrap = form.Items.Item("ScrapMtx").Specific;
                DisposableLinkedButton itmCodLinkedButtonScrapM = matrixScrap.Columns.Item("itmCodCol").ExtendedObject as DisposableLinkedButton;
                itmCodLinkedButtonScrapM.LinkedObject = BoLinkedObject.lf_Items;
                itmCodLinkedButtonScrapM.LinkedObjectType = "4";
                DisposableLinkedButton whsLinkedButtonScrapM = matrixScrap.Columns.Item("whsCol").ExtendedObject as DisposableLinkedButton;
                whsLinkedButtonScrapM.LinkedObject = BoLinkedObject.lf_Warehouses;
                whsLinkedButtonScrapM.LinkedObjectType = "64";

                DisposableMatrix matrixRolledCosts = form.Items.Item("RldCPrMtx").Specific;
                DisposableLinkedButton whsLinkedButtonRCM = matrixRolledCosts.Columns.Item("whsCol").ExtendedObject as DisposableLinkedButton;
                whsLinkedButtonRCM.LinkedObject = BoLinkedObject.lf_Warehouses;
                whsLinkedButtonRCM.LinkedObjectType = "64";
            }
        }
        // Edits the layout XML before the form is created from it. Each Replace re-parses the
        // whole InnerXml, and a marker missing from the layout is left as a silent no-op. All four
        // columns share the uid "whsCol" and bind "U_WhsCode", so each marker must sit in a
        // different matrix. Each binds to its own table.
        protected override void ReplacePartOfXml(ref XmlDocument xmlDoc)
        {
            // With warehouse management on, the warehouse column is read-only and opens the
            // warehouse through an extended-object link. With it off, the column is an editable
            // combo instead.
            if (ItemCostingTools.GetItemCostWarehouseManagementState())
            {
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS1-->", @"<column AffectsFormMode=""1"" backcolor=""-1"" description="""" disp_desc=""0"" editable=""0"" font_size=""0"" forecolor=""-1"" right_just=""0"" text_style=""0"" visible=""1"" val_on="""" val_off="""" title=""Warehouse"" uid=""whsCol"" width=""100"" type=""116""><databind alias=""U_WhsCode"" databound=""1"" table=""@DORBEFEN_ITC1"" /><ExtendedObject linkedObject=""64"" LinkedObjectType=""64"" /></column>");
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS2-->", @"<column AffectsFormMode=""1"" backcolor=""-1"" description="""" disp_desc=""0"" editable=""0"" font_size=""0"" forecolor=""-1"" right_just=""0"" text_style=""0"" visible=""1"" val_on="""" val_off="""" title=""Warehouse"" uid=""whsCol"" width=""100"" type=""116""><databind alias=""U_WhsCode"" databound=""1"" table=""@DORBEFEN_ITC2"" /><ExtendedObject linkedObject=""64"" LinkedObjectType=""64"" /></column>");
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS3-->", @"<column AffectsFormMode=""1"" backcolor=""-1"" description="""" disp_desc=""0"" editable=""0"" font_size=""0"" forecolor=""-1"" right_just=""0"" text_style=""0"" visible=""1"" val_on="""" val_off="""" title=""Warehouse"" uid=""whsCol"" width=""100"" type=""116""><databind alias=""U_WhsCode"" databound=""1"" table=""@DORBEFEN_ITC3"" /><ExtendedObject linkedObject=""64"" LinkedObjectType=""64"" /></column>");
                // The fourth marker binds to @DORBEFEN_ITC5, not ITC4. The table suffix does not
                // follow the marker number.
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS4-->", @"<column AffectsFormMode=""1"" backcolor=""-1"" description="""" disp_desc=""0"" editable=""0"" font_size=""0"" forecolor=""-1"" right_just=""0"" text_style=""0"" visible=""1"" val_on="""" val_off="""" title=""Warehouse"" uid=""whsCol"" width=""100"" type=""116""><databind alias=""U_WhsCode"" databound=""1"" table=""@DORBEFEN_ITC5"" /><ExtendedObject linkedObject=""64"" LinkedObjectType=""64"" /></column>");
            }
            else
            {
                // The combo offers a single "ALL" value whose description is the translated
                // all-warehouses text, read at the time the layout is built.
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS1-->", $"<column AffectsFormMode=\"1\" backcolor=\"-1\" description=\"\" disp_desc=\"1\" editable=\"1\" font_size=\"0\" forecolor=\"-1\" right_just=\"0\" text_style=\"0\" visible=\"1\" val_on=\"\" val_off=\"\" title=\"Warehouse\" uid=\"whsCol\" width=\"100\" type=\"113\"><databind alias=\"U_WhsCode\" databound=\"1\" table=\"@DORBEFEN_ITC1\" /><ValidValues><action type=\"add\"><ValidValue value=\"ALL\" description=\"{Translation.GetTranslatedMessage("DORBEFEN_Costing_AllWarehouses")}\" /></action></ValidValues></column>");
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS2-->", $"<column AffectsFormMode=\"1\" backcolor=\"-1\" description=\"\" disp_desc=\"1\" editable=\"1\" font_size=\"0\" forecolor=\"-1\" right_just=\"0\" text_style=\"0\" visible=\"1\" val_on=\"\" val_off=\"\" title=\"Warehouse\" uid=\"whsCol\" width=\"100\" type=\"113\"><databind alias=\"U_WhsCode\" databound=\"1\" table=\"@DORBEFEN_ITC2\" /><ValidValues><action type=\"add\"><ValidValue value=\"ALL\" description=\"{Translation.GetTranslatedMessage("DORBEFEN_Costing_AllWarehouses")}\" /></action></ValidValues></column>");
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS3-->", $"<column AffectsFormMode=\"1\" backcolor=\"-1\" description=\"\" disp_desc=\"1\" editable=\"1\" font_size=\"0\" forecolor=\"-1\" right_just=\"0\" text_style=\"0\" visible=\"1\" val_on=\"\" val_off=\"\" title=\"Warehouse\" uid=\"whsCol\" width=\"100\" type=\"113\"><databind alias=\"U_WhsCode\" databound=\"1\" table=\"@DORBEFEN_ITC3\" /><ValidValues><action type=\"add\"><ValidValue value=\"ALL\" description=\"{Translation.GetTranslatedMessage("DORBEFEN_Costing_AllWarehouses")}\" /></action></ValidValues></column>");
                xmlDoc.InnerXml = xmlDoc.InnerXml.Replace("<!--WHS4-->", $"<column AffectsFormMode=\"1\" backcolor=\"-1\" description=\"\" disp_desc=\"1\" editable=\"1\" font_size=\"0\" forecolor=\"-1\" right_just=\"0\" text_style=\"0\" visible=\"1\" val_on=\"\" val_off=\"\" title=\"Warehouse\" uid=\"whsCol\" width=\"100\" type=\"113\"><databind alias=\"U_WhsCode\" databound=\"1\" table=\"@DORBEFEN_ITC5\" /><ValidValues><action type=\"add\"><ValidValue value=\"ALL\" description=\"{Translation.GetTranslatedMessage("DORBEFEN_Costing_AllWarehouses")}\" /></action></ValidValues></column>");
            }
        }
        #endregion

        // Empty nested classes that group item uid constants by form area. They hold no members
        // here.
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

        // Mirrors the area grouping for user data source names, adding rolled-cost precision and
        // overhead costs. Every class is empty here.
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

        // Empty holder for context menu identifiers.
        internal class ContextMenus
        {
        }
    }
}
