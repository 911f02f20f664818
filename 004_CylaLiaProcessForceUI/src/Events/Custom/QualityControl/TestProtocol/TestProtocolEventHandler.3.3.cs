/*
 * Fills the test protocol form after a value is picked from one of its choose-from-list pop-ups. A
 * single handler looks at which list fired and reads the first selected row. It builds a temporary
 * test protocol document and copies the form's current contents into it. It then changes either
 * the header or the current line of one collection (properties, item properties, resources, items
 * or frequency rules) and writes the document back to the form. Some values come from lookups
 * through QueryManager or ItemUtils rather than from the selection, such as group details, update
 * dates, default warehouses and bin checks.
 */
using System;
using System.Linq;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using ItemEvent = CylaLia.Core.UI.Events.ItemEvent;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.Core.Helpers;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    /// <summary>
    /// Handles events only for forms of type DORBEFEN_TestPrcl, the test protocol form.
    /// </summary>
    [EnableEvent("DORBEFEN_TestPrcl")]
    class TestProtocolEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after a choose-from-list selection on the form and dispatches on ChooseFromListUID.
        /// Every branch follows the same round trip: LoadFromForm copies the form into a new
        /// document, a few fields are set, and LoadToForm copies everything back. The form is
        /// therefore the only state kept between events, and the header object is discarded
        /// afterwards. Each branch fetches the form from itemEvent itself.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The selection details come from the event's CFL_Event, viewed as a
                // ChooseFromListEvent.
                var activity = itemEvent.CFL_Event as ChooseFromListEvent;

                // If nothing was selected, no branch runs and the form is left as it was. Every
                // branch reads only row 0 of SelectedObjects, so with several rows selected only
                // the first is used.
                if (activity.SelectedObjects != null && activity.SelectedObjects.Rows.Count > 0)
                {
                    // The branches up to the properties section change header fields. The later
                    // branches change one line of a child collection.
                    if (activity.ChooseFromListUID == "CFL_ItemCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        // The document is created empty and then filled from the form. LoadToForm
                        // further down writes back all of its fields, not only the ones changed
                        // here.
                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        header.U_ItemCode = "";
                        header.U_ItemCode = activity.SelectedObjects.GetValue("ItemCode", 0);

                        // The operation code is cleared before the operation combo box is refilled
                        // below for the newly chosen item. The item name and unit of measure shown
                        // on the form come from the same selected row.
                        header.U_TrsOprCode = "";
                        header.DS_ItemName = activity.SelectedObjects.GetValue("ItemName", 0);
                        header.DS_ItemUnitOfMeasure = activity.SelectedObjects.GetValue("InvntryUom", 0);
                        
                        // Both combo boxes are rebuilt from the new item code. The operation list
                        // also uses the revision code already on the form, and the refers-to list
                        // is built with the flag set to true.
                        QualityControlTools.SetOperationComboBox((Form)form, "trsOprCmb", header.U_ItemCode, header.U_RevCode);
                        QualityControlTools.SetRefersToComboBox((Form)form, "frqRefTCmb", header.U_ItemCode, true);

                        (header as UIUDOBean).LoadToForm(form);
                        // After the header change, a form that is not in add mode is put into
                        // update mode. A form in add mode stays in add mode.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (activity.ChooseFromListUID == "CFL_TemplateCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        header.U_TemplateCode = "";
                        header.U_TemplateCode = activity.SelectedObjects.GetValue("U_TemplateCode", 0);
                        // Three different columns of the selected template row fill three fields:
                        // U_TemplateCode, the table Code and U_TemplateName.
                        header.DS_TestProtocolTemplateTableCode = activity.SelectedObjects.GetValue("Code", 0);
                        header.DS_TestProtocolTemplateName = activity.SelectedObjects.GetValue("U_TemplateName", 0);
                        // The group code from the template row is the key for the two group
                        // lookups below.
                        header.U_GrpCode = activity.SelectedObjects.GetValue("U_GrpCode", 0);

                        // The group's table code and name are looked up by U_GrpCode in
                        // @DORBEFEN_OTCG. This takes two separate queries on the same key. This
                        // branch leaves the form mode unchanged.
                        header.DS_GroupTableCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", header.U_GrpCode);
                        header.DS_GroupName = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "U_GrpName", "U_GrpCode", header.U_GrpCode);

                        (header as UIUDOBean).LoadToForm(form);
                    }
                    else if (activity.ChooseFromListUID == "CFL_WarehouseCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        // The form is unfrozen in the finally block, so it does not stay frozen if
                        // loading, the bin check or writing back throws.
                        try
                        {
                            var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                            (header as UIUDOBean).LoadFromForm(form);

                            // Freezing happens after the form is read and before it is written, so
                            // the warehouse, name and possibly cleared bin all appear on screen
                            // together.
                            form.Freeze(true);
                            header.U_WhsCode = activity.SelectedObjects.GetValue("WhsCode", 0);
                            header.DS_WarehouseName = activity.SelectedObjects.GetValue("WhsName", 0);

                            // A bin already on the form is kept only if it exists in the newly
                            // chosen warehouse; otherwise it is blanked. For example, switching to
                            // a warehouse that does not contain the current bin clears the bin
                            // field.
                            if (!CylaLia.Core.DI.Tools.ItemUtils.BinLocationExists(string.Empty, header.U_WhsCode, header.U_BinCode))
                                header.U_BinCode = string.Empty;

                            (header as UIUDOBean).LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }

                        // The mode is switched only after the form has been unfrozen, outside the
                        // try block.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (activity.ChooseFromListUID == "CFL_BinCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        // The bin is set directly from the selection, with no check against the
                        // warehouse on the form.
                        header.U_BinCode = activity.SelectedObjects.GetValue("BinCode", 0);

                        (header as UIUDOBean).LoadToForm(form);
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (activity.ChooseFromListUID == "CFL_ProjectCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        // Only the project code is set here; the rest of the header is written
                        // back unchanged.
                        header.U_Project = activity.SelectedObjects.GetValue("PrjCode", 0);

                        (header as UIUDOBean).LoadToForm(form);
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (activity.ChooseFromListUID == "CFL_PurchasingBPCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        // Only the purchasing business partner code changes, using the CardCode
                        // column of the selection.
                        header.U_TrsPurGdsRcptPoBp = activity.SelectedObjects.GetValue("CardCode", 0);

                        (header as UIUDOBean).LoadToForm(form);
                        // Unlike most branches, this one sets update mode only when the form is in
                        // neither add nor update mode, so a form already in update mode is not
                        // assigned again.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (activity.ChooseFromListUID == "CFL_ManufacturingBPCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        // The manufacturing business partner code also comes from CardCode and
                        // follows the same mode rule as the purchasing branch.
                        header.U_TrsMnfPickRcptBp = activity.SelectedObjects.GetValue("CardCode", 0);

                        (header as UIUDOBean).LoadToForm(form);
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    //START PROPERTIES
                    else if (activity.ChooseFromListUID == "CFL_PropertyCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        // Grid row numbers are converted to the collection's zero-based line index
                        // by subtracting one; row 3 selects line index 2. All later property
                        // fields in this branch are written to that line.
                        header.Properties.SetCurrentLine(itemEvent.Row - 1);

                        // The new sequence is ten more than the largest sequence across all
                        // property lines, including the current one. For lines with sequences 10,
                        // 20 and 0 (the current line), the current line gets 30.
                        header.Properties.U_Sequence = header.Properties.Max(x => x.U_Sequence) + 10;

                        // The property code, table code and name come from U_TestPrpCode, Code and
                        // U_TestPrpName of the selected row.
                        header.Properties.U_PrpCode = activity.SelectedObjects.GetValue("U_TestPrpCode", 0);
                        header.Properties.DS_PropertyTableCode = activity.SelectedObjects.GetValue("Code", 0);
                        header.Properties.DS_PropertyName = activity.SelectedObjects.GetValue("U_TestPrpName", 0);

                        // CreateDate is turned into text with ToString, so its format follows the
                        // current culture.
                        string date = activity.SelectedObjects.GetValue("CreateDate", 0).ToString();

                        // An empty value, or text containing 1899, is treated as having no date,
                        // and DS_CreateDate is then left as it was. Otherwise the first ten
                        // characters are kept and anything after them is dropped.
                        if (!String.IsNullOrEmpty(date) && !date.Contains("1899"))
                        {
                            header.Properties.DS_CreateDate = date.Substring(0, 10);
                        }

                        // The update date is not read from the selection. It is queried from
                        // @DORBEFEN_OTPR by the property code just assigned, and the same 1899 and
                        // 10-character rules apply.
                        string date1 = QueryManager.ExecuteSimpleQuery<DateTime>("", "@DORBEFEN_OTPR", "UpdateDate", "U_TestPrpCode", header.Properties.U_PrpCode).ToShortDateString();

                        if (!String.IsNullOrEmpty(date1) && !date1.Contains("1899"))
                        {
                            // Math.Min keeps the whole string when it is shorter than ten
                            // characters; for example, an eight-character short date is kept in
                            // full.
                            header.Properties.DS_UpdateDate = date1.Substring(0, Math.Min(10, date1.Length));
                        }

                        (header as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if(activity.ChooseFromListUID == "CFL_ReferenceCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        // This branch changes only reference fields on the chosen property line
                        // and leaves its sequence alone.
                        header.Properties.SetCurrentLine(itemEvent.Row - 1);

                        // The reference code, table code and name come from U_WordCode, Code and
                        // U_WordName of the selection.
                        header.Properties.U_RefCode = activity.SelectedObjects.GetValue("U_WordCode", 0);
                        header.Properties.DS_ReferenceTableCode = activity.SelectedObjects.GetValue("Code", 0);
                        header.Properties.DS_ReferenceName = activity.SelectedObjects.GetValue("U_WordName", 0);

                        (header as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    //END PROPERTIES

                    //START ITEM PROPERTIES
                    else if (activity.ChooseFromListUID == "CFL_ItemsItemPropertyCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        // Row-to-index conversion works as for properties: the grid row minus one.
                        header.ItemProperties.SetCurrentLine(itemEvent.Row - 1);

                        // The sequence rule is the same as for properties: the largest
                        // item-property sequence plus ten.
                        header.ItemProperties.U_Sequence = header.ItemProperties.Max(x => x.U_Sequence) + 10;
                        header.ItemProperties.U_PrpCode = activity.SelectedObjects.GetValue("U_PrpCode", 0);
                        // The item property's description column is copied into the line's remarks
                        // as text.
                        header.ItemProperties.U_Remarks = activity.SelectedObjects.GetValue("U_PrpDesc", 0).ToString();
                        header.ItemProperties.DS_PropertyTableCode = activity.SelectedObjects.GetValue("Code", 0);
                        header.ItemProperties.DS_PropertyName = activity.SelectedObjects.GetValue("U_PrpName", 0);

                        // Create-date handling matches the properties branch: the value is skipped
                        // if empty or containing 1899, otherwise its first ten characters are
                        // kept.
                        string date = activity.SelectedObjects.GetValue("CreateDate", 0).ToString();

                        if (!String.IsNullOrEmpty(date) && !date.Contains("1899"))
                        {
                            header.ItemProperties.DS_CreateDate = date.Substring(0, 10);
                        }

                        // The update date is queried from @DORBEFEN_OIPR by the item property code
                        // just assigned.
                        string date1 = QueryManager.ExecuteSimpleQuery<DateTime>("", "@DORBEFEN_OIPR", "UpdateDate", "U_PrpCode", header.ItemProperties.U_PrpCode).ToString();

                        if (!String.IsNullOrEmpty(date1) && !date1.Contains("1899"))
                        {
                            header.ItemProperties.DS_UpdateDate = date1.Substring(0, 10);
                        }

                        (header as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (activity.ChooseFromListUID == "CFL_ItemsReferenceCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        // The chosen item-property line receives the same three reference fields
                        // as in the properties grid.
                        header.ItemProperties.SetCurrentLine(itemEvent.Row - 1);

                        header.ItemProperties.U_RefCode = activity.SelectedObjects.GetValue("U_WordCode", 0);
                        header.ItemProperties.DS_ReferenceTableCode = activity.SelectedObjects.GetValue("Code", 0);
                        header.ItemProperties.DS_ReferenceName = activity.SelectedObjects.GetValue("U_WordName", 0);

                        (header as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    //END ITEM PROPERTIES

                    //START RESOURCES
                    else if (activity.ChooseFromListUID == "CFL_ResourceCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        // Resource fields are written to the line for the grid row the selection
                        // was made on.
                        header.Resources.SetCurrentLine(itemEvent.Row - 1);

                        // A resource code, name and unit of measure are read from the ItemCode,
                        // ItemName and InvntryUom columns of the selected row.
                        header.Resources.U_RscCode = activity.SelectedObjects.GetValue("ItemCode", 0);
                        header.Resources.DS_ResourceName = activity.SelectedObjects.GetValue("ItemName", 0);
                        header.Resources.DS_ResourceUnitOfMeasure = activity.SelectedObjects.GetValue("InvntryUom", 0);

                        string date = activity.SelectedObjects.GetValue("CreateDate", 0).ToString();

                        if (!String.IsNullOrEmpty(date) && !date.Contains("1899"))
                        {
                            header.Resources.DS_CreateDate = date.Substring(0, 10);
                        }

                        // The update date is looked up in OITM, keyed by the resource code just
                        // assigned.
                        string date1 = QueryManager.ExecuteSimpleQuery<DateTime>("", "OITM", "UpdateDate", "ItemCode", header.Resources.U_RscCode).ToString();

                        if (!String.IsNullOrEmpty(date1) && !date1.Contains("1899"))
                        {
                            header.Resources.DS_UpdateDate = date1.Substring(0, 10);
                        }

                        // A newly chosen resource starts with quantity 1 and the item's default
                        // warehouse.
                        header.Resources.U_Quantity = 1;
                        header.Resources.U_WhsCode = CylaLia.Core.DI.Tools.ItemUtils.GetDefaultWarehouseForItem(string.Empty, header.Resources.U_RscCode);

                        // If the default-warehouse check fails, only a status bar message is
                        // shown. The line is still filled and written to the form.
                        if (!CylaLia.ProcessForce.API.Tools.ItemUtils.CheckDefaultWarehouse(string.Empty, header.Resources.U_RscCode))
                            StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");

                        (header as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    //END RESOURCES

                    //START ITEMS
                    else if (activity.ChooseFromListUID == "CFL_ItemItemCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        // Item lines follow the resource pattern: quantity 1, default warehouse
                        // and the same status bar message when the check fails.
                        header.Items.SetCurrentLine(itemEvent.Row - 1);

                        header.Items.U_ItemCode = activity.SelectedObjects.GetValue("ItemCode", 0);
                        header.Items.U_Quantity = 1;
                        // The warehouse is taken from the item just assigned, so this has to come
                        // after U_ItemCode is set.
                        header.Items.U_WhsCode = CylaLia.Core.DI.Tools.ItemUtils.GetDefaultWarehouseForItem(string.Empty, header.Items.U_ItemCode);

                        if (!CylaLia.ProcessForce.API.Tools.ItemUtils.CheckDefaultWarehouse(string.Empty, header.Items.U_ItemCode))
                            StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");

                        header.Items.DS_ItemName = activity.SelectedObjects.GetValue("ItemName", 0);
                        header.Items.DS_ItemUnitOfMeasure = activity.SelectedObjects.GetValue("InvntryUom", 0);

                        string date = activity.SelectedObjects.GetValue("CreateDate", 0).ToString();

                        if (!String.IsNullOrEmpty(date) && !date.Contains("1899"))
                        {
                            header.Items.DS_CreateDate = date.Substring(0, 10);
                        }

                        // The update date is looked up in OITM by the line's item code, and the
                        // same 1899 and ten-character rules apply.
                        string date1 = QueryManager.ExecuteSimpleQuery<DateTime>("", "OITM", "UpdateDate", "ItemCode", header.Items.U_ItemCode).ToString();

                        if (!String.IsNullOrEmpty(date1) && !date1.Contains("1899"))
                        {
                            header.Items.DS_UpdateDate = date1.Substring(0, 10);
                        }

                        (header as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (activity.ChooseFromListUID == "CFL_ItemWarehouseCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        header.Items.SetCurrentLine(itemEvent.Row - 1);

                        // Only the chosen item line's warehouse is replaced; no default-warehouse
                        // check is made here.
                        header.Items.U_WhsCode = activity.SelectedObjects.GetValue("WhsCode", 0);

                        (header as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    //END ITEMS

                    //START FREQUENCY RULE CALCULATION
                    else if (activity.ChooseFromListUID == "CFL_CounterSchemeCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        // The outer finally unfreezes the form and then passes it to
                        // Memory.ReleaseComObject, whether or not the branch succeeded.
                        try
                        {
                            // In the frequency-rule branches, the form is frozen before it is
                            // read, which is unlike the header warehouse branch.
                            form.Freeze(true);

                            var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                            (header as UIUDOBean).LoadFromForm(form);

                            header.FrequencyRules.SetCurrentLine(itemEvent.Row - 1);

                            // The selection table is held in a local variable so that the inner
                            // finally can hand it to Memory.ReleaseComObject even if one of the
                            // reads throws.
                            DataTable dt = activity.SelectedObjects;
                            try
                            {
                                // A counter scheme row supplies the code, name, counter type,
                                // unit-of-measure type, counter value and both penalty fields for
                                // the current frequency rule line.
                                header.FrequencyRules.U_CounterSchemeCode = dt.GetValue("Code", 0);
                                header.FrequencyRules.DS_CounterSchemeName = dt.GetValue("Name", 0);
                                header.FrequencyRules.DS_CounterType = dt.GetValue("U_Type", 0);
                                header.FrequencyRules.DS_UoMType = dt.GetValue("U_UoMType", 0);
                                header.FrequencyRules.U_CounterValue = dt.GetValue("U_Value", 0);
                                header.FrequencyRules.U_PenaltyQcTest = dt.GetValue("U_PenaltyQcTest", 0);
                                header.FrequencyRules.U_PenaltyCounterVal = dt.GetValue("U_PenaltyCounterVal", 0);
                                // A U_TransactionType of Y becomes GRP; any other value, including
                                // empty, becomes NDF.
                                header.FrequencyRules.DS_TransactionType = dt.GetValue("U_TransactionType", 0).ToString() == "Y" ? "GRP" : "NDF";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dt);
                            }

                            (header as UIUDOBean).LoadToForm(form);

                            // The mode is switched inside the try block, before the finally
                            // unfreezes and releases the form.
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            form.Freeze(false);
                            Memory.ReleaseComObject(form);
                        }
                    }

                    else if (activity.ChooseFromListUID == "CFL_BPQualCodeFrom")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);

                            var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                            (header as UIUDOBean).LoadFromForm(form);

                            header.FrequencyRules.SetCurrentLine(itemEvent.Row - 1);

                            DataTable dt = activity.SelectedObjects;
                            try
                            {
                                // The from side of the rule takes the selected row's Code and
                                // U_Rating.
                                header.FrequencyRules.U_BPQualCodeFrom = dt.GetValue("Code", 0);
                                header.FrequencyRules.U_BPQualRatingFrom = dt.GetValue("U_Rating", 0);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dt);
                            }

                            (header as UIUDOBean).LoadToForm(form);

                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            form.Freeze(false);
                            Memory.ReleaseComObject(form);
                        }
                    }

                    else if (activity.ChooseFromListUID == "CFL_BPQualCodeTo")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);

                            var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                            (header as UIUDOBean).LoadFromForm(form);

                            header.FrequencyRules.SetCurrentLine(itemEvent.Row - 1);

                            DataTable dt = activity.SelectedObjects;
                            try
                            {
                                // The to side is filled the same way as the from side, from Code
                                // and U_Rating.
                                header.FrequencyRules.U_BPQualCodeTo = dt.GetValue("Code", 0);
                                header.FrequencyRules.U_BPQualRatingTo = dt.GetValue("U_Rating", 0);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dt);
                            }

                            (header as UIUDOBean).LoadToForm(form);

                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            form.Freeze(false);
                            Memory.ReleaseComObject(form);
                        }
                    }
                    //END FREQUENCY RULE CALCULATION

                    if (activity.ChooseFromListUID == "CFL_ResourceWarehouseCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        var header = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                        (header as UIUDOBean).LoadFromForm(form);

                        header.Resources.SetCurrentLine(itemEvent.Row - 1);

                        // Only the resource line's warehouse is replaced, with no
                        // default-warehouse check.
                        header.Resources.U_WhsCode = activity.SelectedObjects.GetValue("WhsCode", 0);

                        (header as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception from any branch is passed to ExceptionHandler.RegisterError and
                // does not reach the caller.
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }
    }
}
