/*
 * Copies the record a user picked in a choose-from-list dialog on the test protocol form into the
 * form's header fields or into one line of a matrix, choosing the branch by the list's
 * ChooseFromListUID. Each branch uses the same round trip: it builds a fresh TestProtocol document
 * through UdoFactoryClass, fills it from the form with LoadFromForm, changes fields from the first
 * selected row, and writes it back with LoadToForm. Line branches first point the matching line
 * collection at the event's row through SetCurrentLine. Some branches also run database lookups
 * for names and dates, refill combo boxes or recolor a matrix row. Most branches then move a form
 * that is not in add mode into update mode.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Collections.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{



    partial class TestProtocolEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after a choose-from-list selection on the form. Every branch reads only row 0 of
        /// SelectedObjects, so extra selected rows are ignored. A list ID that matches no case
        /// falls through the switch and changes nothing.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Errors from any branch (the factory, queries, form access or an out-of-range
            // substring) end up in the catch at the bottom. They are registered there and not
            // rethrown, so fields already written by LoadToForm stay on the form, and a branch
            // that fails earlier leaves the form untouched.
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                // When nothing was selected, SelectedObjects is null or has no rows and the
                // handler does nothing. The null test must come first: the && short-circuits, so
                // Rows.Count is never read on null.
                if ((cflEvent.SelectedObjects != null) && (cflEvent.SelectedObjects.Rows.Count > 0))
                {
                    // The first group of cases sets header fields. The cases from CFL_PropertyCode
                    // onward edit one line of a matrix collection (Properties, ItemProperties,
                    // Resources, Items, FrequencyRules or QualityPlans), selected from
                    // itemEvent.Row.
                    switch (cflEvent.ChooseFromListUID)
                    {

                        case "CFL_ItemCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                // A new document object is created on every event and filled from
                                // the form. The form, not this object, holds the data between
                                // events, so each change must reach the form through LoadToForm.
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                // The item code is blanked and then reassigned, and the operation
                                // code is cleared. An operation chosen for the previous item
                                // therefore does not carry over to the new one.
                                doc.U_ItemCode = "";
                                doc.U_ItemCode = cflEvent.SelectedObjects.GetValue("ItemCode", 0);
                                doc.U_TrsOprCode = "";
                                doc.DS_ItemName = cflEvent.SelectedObjects.GetValue("ItemName", 0);
                                doc.DS_ItemUnitOfMeasure = cflEvent.SelectedObjects.GetValue("InvntryUom", 0);

                                // Both combo boxes are rebuilt for the newly chosen item before
                                // the document is written back. The operation list also takes the
                                // revision code already on the form, so it reflects the current
                                // item and revision pair.
                                QualityControlTools.SetOperationComboBox(actualform, "trsOprCmb", doc.U_ItemCode, doc.U_RevCode);
                                QualityControlTools.SetRefersToComboBox(actualform, "frqRefTCmb", doc.U_ItemCode, true);
                                doc.LoadToForm(actualform);
                                // A form in add mode stays in add mode. Any other mode is switched
                                // to update mode, so the edited existing record is marked as
                                // changed. The same rule ends most branches below.
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }

                        case "CFL_TemplateCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                doc.U_TemplateCode = "";
                                // Four values come from the selected template row: the template
                                // code, its table Code, its name and its group code. The group's
                                // own table Code and name are then looked up separately.
                                doc.U_TemplateCode = cflEvent.SelectedObjects.GetValue("U_TemplateCode", 0);
                                doc.DS_TestProtocolTemplateTableCode = cflEvent.SelectedObjects.GetValue("Code", 0);
                                doc.DS_TestProtocolTemplateName = cflEvent.SelectedObjects.GetValue("U_TemplateName", 0);
                                doc.U_GrpCode = cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                                // Both lookups query the same table with the same U_GrpCode key,
                                // one returning Code and the other U_GrpName. If the group code is
                                // empty or matches no row, these display fields get whatever
                                // ExecuteSimpleQuery returns for no match.
                                doc.DS_GroupTableCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "Code", "U_GrpCode", doc.U_GrpCode);
                                doc.DS_GroupName = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCG", "U_GrpName", "U_GrpCode", doc.U_GrpCode);
                                // Unlike the other header cases, this one leaves the form mode as
                                // it is after writing back.
                                doc.LoadToForm(actualform);
                                break;
                            }
                        case "CFL_WarehouseCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                try
                                {
                                    var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                    doc.LoadFromForm(actualform);
                                    // Redrawing is suspended only after the document has been read
                                    // from the form. The finally below still calls Freeze(false)
                                    // even if CreateDocument or LoadFromForm throws before
                                    // Freeze(true) is reached.
                                    actualform.Freeze(true);
                                    doc.U_WhsCode = cflEvent.SelectedObjects.GetValue("WhsCode", 0);
                                    doc.DS_WarehouseName = cflEvent.SelectedObjects.GetValue("WhsName", 0);
                                    // The bin code already on the form is kept only if that bin
                                    // exists in the newly chosen warehouse. Otherwise it is
                                    // blanked, so a bin from the old warehouse cannot stay paired
                                    // with the new one.
                                    if (!ItemUtils.BinLocationExists("", doc.U_WhsCode, doc.U_BinCode))
                                    {
                                        doc.U_BinCode = "";
                                    }
                                    doc.LoadToForm(actualform);
                                }
                                finally
                                {
                                    // Unfreezing in finally makes sure the form is redrawn again
                                    // even when assigning values or LoadToForm throws. The outer
                                    // catch then registers that exception.
                                    actualform.Freeze(false);
                                }
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFL_BinCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                // Only the bin code is set. No check is made here that it belongs
                                // to the warehouse currently on the form.
                                doc.U_BinCode = cflEvent.SelectedObjects.GetValue("BinCode", 0);
                                doc.LoadToForm(actualform);
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFL_ProjectCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                // The project code comes from the PrjCode column of the selected
                                // project row.
                                doc.U_Project = cflEvent.SelectedObjects.GetValue("PrjCode", 0);
                                doc.LoadToForm(actualform);
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFL_PurchasingBPCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                // Stores the selected business partner's CardCode as the
                                // purchasing goods receipt BP.
                                doc.U_TrsPurGdsRcptPoBp = cflEvent.SelectedObjects.GetValue("CardCode", 0);
                                doc.LoadToForm(actualform);
                                // Breaks out for both add and update mode and switches any other
                                // mode to update mode. Like the other header cases, the form ends
                                // in add or update mode.
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE || actualform.Mode == BoFormMode.fm_UPDATE_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFL_ManufacturingBPCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                // Same as the purchasing BP case, but the CardCode goes into the
                                // manufacturing pick receipt BP field.
                                doc.U_TrsMnfPickRcptBp = cflEvent.SelectedObjects.GetValue("CardCode", 0);
                                doc.LoadToForm(actualform);
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE || actualform.Mode == BoFormMode.fm_UPDATE_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFL_PropertyCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                // itemEvent.Row is reduced by one before being passed to
                                // SetCurrentLine. For example, an event on matrix row 3 makes line
                                // index 2 current. All matrix cases below follow the same
                                // conversion.
                                doc.Properties.SetCurrentLine(itemEvent.Row - 1);
                                if (doc.Properties.U_Sequence == 0)
                                {
                                    doc.Properties.U_Sequence = doc.Properties.Max(x => x.U_Sequence) + 10;
                                }
                                doc.Properties.U_PrpCode = cflEvent.SelectedObjects.GetValue("U_TestPrpCode", 0);
                                doc.Properties.DS_PropertyTableCode = cflEvent.SelectedObjects.GetValue("Code", 0);
                                doc.Properties.DS_PropertyName = cflEvent.SelectedObjects.GetValue("U_TestPrpName", 0);
                                // The creation date is copied only when its text is not empty and
                                // does not contain 1899. The first ten characters are kept, so the
                                // text must have at least ten characters or Substring throws.
                                string createDate = cflEvent.SelectedObjects.GetValue("CreateDate", 0).ToString();
                                if (!string.IsNullOrEmpty(createDate) && !createDate.Contains("1899"))
                                {
                                    doc.Properties.DS_CreateDate = createDate.Substring(0, 10);
                                }


                                // The update date is not taken from the selection. It is read from
                                // @DORBEFEN_OTPR by the property code just assigned, so that
                                // assignment has to come first.
                                DateTime dd = QueryManager.ExecuteSimpleQuery<DateTime>("", "@DORBEFEN_OTPR", "UpdateDate", "U_TestPrpCode", doc.Properties.U_PrpCode);
                                // ToShortDateString formats by the current culture, so the length
                                // of the text varies.
                                var row = dd.ToShortDateString();

                                if (!string.IsNullOrEmpty(row) && !row.Contains("1899"))
                                {
                                    // Math.Min caps the cut at the actual length. For example, a
                                    // short date text of 8 characters is kept whole, since
                                    // Math.Min(10, 8) is 8. Longer text is cut to its first ten
                                    // characters.
                                    doc.Properties.DS_UpdateDate = row.Substring(0, Math.Min(10, row.Length));
                                }

                                doc.LoadToForm(actualform);
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFL_ReferenceCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                doc.Properties.SetCurrentLine(itemEvent.Row - 1);
                                // Sets the reference code, its table Code and its name on the
                                // current property line from the selected word row.
                                doc.Properties.U_RefCode = cflEvent.SelectedObjects.GetValue("U_WordCode", 0);
                                doc.Properties.DS_ReferenceTableCode = cflEvent.SelectedObjects.GetValue("Code", 0);
                                doc.Properties.DS_ReferenceName = cflEvent.SelectedObjects.GetValue("U_WordName", 0);
                                doc.LoadToForm(actualform);
                                // Recoloring runs after LoadToForm, so it acts on the matrix row
                                // that already holds the new reference. It receives itemEvent.Row
                                // itself, not the index passed to SetCurrentLine.
                                FormTools.SetFontColorInMatrix(actualform, doc, FormTools.QCMatrixKind.Properties, itemEvent.Row);
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFL_ItemsItemPropertyCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                doc.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                                // Same sequence rule as the property case: a 0 sequence becomes
                                // the collection's highest sequence plus 10.
                                if (doc.ItemProperties.U_Sequence == 0)
                                {
                                    doc.ItemProperties.U_Sequence = doc.ItemProperties.Max(x => x.U_Sequence) + 10;
                                }
                                doc.ItemProperties.U_PrpCode = cflEvent.SelectedObjects.GetValue("U_PrpCode", 0);
                                // The selected property's description is copied into the line's
                                // remarks as text, replacing any remarks already on the line.
                                doc.ItemProperties.U_Remarks = cflEvent.SelectedObjects.GetValue("U_PrpDesc", 0).ToString();
                                doc.ItemProperties.DS_PropertyTableCode = cflEvent.SelectedObjects.GetValue("Code", 0);
                                doc.ItemProperties.DS_PropertyName = cflEvent.SelectedObjects.GetValue("U_PrpName", 0);

                                string createDate = cflEvent.SelectedObjects.GetValue("CreateDate", 0).ToString();
                                if (!string.IsNullOrEmpty(createDate) && !createDate.Contains("1899"))
                                {
                                    doc.ItemProperties.DS_CreateDate = createDate.Substring(0, 10);
                                }

                                // The update date is read from @DORBEFEN_OIPR by the property code
                                // just assigned.
                                DateTime dd = QueryManager.ExecuteSimpleQuery<DateTime>("", "@DORBEFEN_OIPR", "UpdateDate", "U_PrpCode", doc.ItemProperties.U_PrpCode);
                                // DateTime.ToString also includes the time, so the first ten
                                // characters keep the leading part of the text. Unlike the
                                // property case, this cut is not capped by the text length.
                                var row = dd.ToString();
                                if (!string.IsNullOrEmpty(row) && !row.Contains("1899"))
                                {
                                    doc.ItemProperties.DS_UpdateDate = row.Substring(0, 10);
                                }

                                doc.LoadToForm(actualform);
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFL_ItemsReferenceCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                doc.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                                // Sets the reference code, table Code and name on the current item
                                // property line, like CFL_ReferenceCode does for the properties
                                // matrix.
                                doc.ItemProperties.U_RefCode = cflEvent.SelectedObjects.GetValue("U_WordCode", 0);
                                doc.ItemProperties.DS_ReferenceTableCode = cflEvent.SelectedObjects.GetValue("Code", 0);
                                doc.ItemProperties.DS_ReferenceName = cflEvent.SelectedObjects.GetValue("U_WordName", 0);
                                doc.LoadToForm(actualform);
                                // Recolors the edited row of the item properties matrix after the
                                // write-back, passing the event's row unchanged.
                                FormTools.SetFontColorInMatrix(actualform, doc, FormTools.QCMatrixKind.ItemProperties, itemEvent.Row);
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFL_ResourceCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                doc.Resources.SetCurrentLine(itemEvent.Row - 1);
                                // The resource is chosen from an item list: its ItemCode, ItemName
                                // and inventory unit of measure fill the current resource line.
                                doc.Resources.U_RscCode = cflEvent.SelectedObjects.GetValue("ItemCode", 0);
                                doc.Resources.DS_ResourceName = cflEvent.SelectedObjects.GetValue("ItemName", 0);
                                doc.Resources.DS_ResourceUnitOfMeasure = cflEvent.SelectedObjects.GetValue("InvntryUom", 0);

                                string createDate = cflEvent.SelectedObjects.GetValue("CreateDate", 0).ToString();
                                if (!string.IsNullOrEmpty(createDate) && !createDate.Contains("1899"))
                                {
                                    doc.Resources.DS_CreateDate = createDate.Substring(0, 10);
                                }
                                // The update date is read from OITM by the resource's item code.
                                // The ToString text is then cut to ten characters under the same
                                // 1899 and emptiness test.
                                DateTime dd = QueryManager.ExecuteSimpleQuery<DateTime>("", "OITM", "UpdateDate", "ItemCode", doc.Resources.U_RscCode);
                                var row = dd.ToString();

                                if (!string.IsNullOrEmpty(row) && !row.Contains("1899"))
                                {
                                    doc.Resources.DS_UpdateDate = row.Substring(0, 10);
                                }

                                // A newly chosen resource starts with quantity 1 and the item's
                                // default warehouse. Both overwrite any values already on the
                                // line.
                                doc.Resources.U_Quantity = 1;
                                doc.Resources.U_WhsCode = ItemUtils.GetDefaultWarehouseForItem("", doc.Resources.U_RscCode);
                                // A missing default warehouse only shows a status bar message. The
                                // resource stays assigned and the line is still written back, with
                                // whatever GetDefaultWarehouseForItem returned.
                                if (!API.Tools.ItemUtils.CheckDefaultWarehouse(string.Empty, doc.Resources.U_RscCode))
                                {
                                    Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                                }

                                doc.LoadToForm(actualform);
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFL_ItemItemCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                doc.Items.SetCurrentLine(itemEvent.Row - 1);
                                // The item line takes the item code first, because the
                                // default-warehouse lookup and check below, and the OITM date
                                // query further down, all key on it.
                                doc.Items.U_ItemCode = cflEvent.SelectedObjects.GetValue("ItemCode", 0);
                                // As for resources, quantity starts at 1 and the warehouse is
                                // replaced by the item's default. A missing default triggers a
                                // message but does not stop the assignment.
                                doc.Items.U_Quantity = 1;
                                doc.Items.U_WhsCode = ItemUtils.GetDefaultWarehouseForItem("", doc.Items.U_ItemCode);

                                if (!API.Tools.ItemUtils.CheckDefaultWarehouse(string.Empty, doc.Items.U_ItemCode))
                                {
                                    Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                                }
                                doc.Items.DS_ItemName = cflEvent.SelectedObjects.GetValue("ItemName", 0);
                                doc.Items.DS_ItemUnitOfMeasure = cflEvent.SelectedObjects.GetValue("InvntryUom", 0);

                                string createDate = cflEvent.SelectedObjects.GetValue("CreateDate", 0).ToString();
                                if (!string.IsNullOrEmpty(createDate) && !createDate.Contains("1899"))
                                {
                                    doc.Items.DS_CreateDate = createDate.Substring(0, 10);
                                }
                                // The update date is read from OITM by the line's item code and
                                // cut to ten characters if its text is not empty and has no 1899.
                                DateTime dd = QueryManager.ExecuteSimpleQuery<DateTime>("", "OITM", "UpdateDate", "ItemCode", doc.Items.U_ItemCode);
                                var row = dd.ToString();

                                if (!string.IsNullOrEmpty(row) && !row.Contains("1899"))
                                {
                                    doc.Items.DS_UpdateDate = row.Substring(0, 10);
                                }

                                doc.LoadToForm(actualform);
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFL_ItemWarehouseCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                doc.Items.SetCurrentLine(itemEvent.Row - 1);
                                // Only the warehouse of the current item line changes. No bin or
                                // default-warehouse check runs here.
                                doc.Items.U_WhsCode = cflEvent.SelectedObjects.GetValue("WhsCode", 0);
                                doc.LoadToForm(actualform);
                                if (actualform.Mode == BoFormMode.fm_ADD_MODE) break;
                                actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                        case "CFL_CounterSchemeCode":
                            {
                                var actualform = itemEvent.CurrentForm;
                                try
                                {
                                    // In this branch and the four that follow, the freeze starts
                                    // before the document is built. Everything up to LoadToForm
                                    // happens inside the try that unfreezes the form.
                                    actualform.Freeze(true);
                                    API.Documents.QualityControl.TestProtocol.ITestProtocol doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                                    doc.LoadFromForm(actualform);
                                    doc.FrequencyRules.SetCurrentLine(itemEvent.Row - 1);
                                    // The selection object is held in a local so it can be
                                    // released in the inner finally, even when one of the GetValue
                                    // calls throws.
                                    var sboObject = cflEvent.SelectedObjects;
                                    try
                                    {
                                        doc.FrequencyRules.U_CounterSchemeCode = sboObject.GetValue("Code", 0);
                                        doc.FrequencyRules.DS_CounterSchemeName = sboObject.GetValue("Name", 0);
                                        doc.FrequencyRules.DS_CounterType = sboObject.GetValue("U_Type", 0);
                                        doc.FrequencyRules.DS_UoMType = sboObject.GetValue("U_UoMType", 0);
                                        // Counter value and both penalty fields come straight from
                                        // the selected counter scheme. They overwrite what the
                                        // rule line held before.
                                        doc.FrequencyRules.U_CounterValue = sboObject.GetValue("U_Value", 0);
                                        doc.FrequencyRules.U_PenaltyQcTest = sboObject.GetValue("U_PenaltyQcTest", 0);
                                        doc.FrequencyRules.U_PenaltyCounterVal = sboObject.GetValue("U_PenaltyCounterVal", 0);
                                        // The transaction type is derived, not copied: a
                                        // U_TransactionType of "Y" gives "GRP", and any other
                                        // value, empty included, gives "NDF".
                                        doc.FrequencyRules.DS_TransactionType = sboObject.GetValue("U_TransactionType", 0).ToString() == "Y" ? "GRP" : "NDF";
                                    }
                                    finally
                                    {
                                        // The selection object is released as soon as the values
                                        // are read. Later code must not touch sboObject or
                                        // cflEvent.SelectedObjects again.
                                        Memory.ReleaseComObject(sboObject);
                                    }
                                    doc.LoadToForm(actualform);
                                    // Any mode other than add becomes update mode, the same rule
                                    // as the header cases, written as a single condition.
                                    if (actualform.Mode != BoFormMode.fm_ADD_MODE)
                                        actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                finally
                                {
                                    // Freeze(false) runs before the form reference is released,
                                    // because the reference has to remain usable for that call.
                                    // The form is released on every path out of this branch,
                                    // including failures.
                                    actualform.Freeze(false);
                                    Memory.ReleaseComObject(actualform);
                                }
                                break;
                            }
                        case "CFL_BPQualCodeFrom":
                            {
                                var actualform = itemEvent.CurrentForm;
                                try
                                {
                                    actualform.Freeze(true);
                                    API.Documents.QualityControl.TestProtocol.ITestProtocol doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                                    doc.LoadFromForm(actualform);
                                    doc.FrequencyRules.SetCurrentLine(itemEvent.Row - 1);
                                    var sboObject = cflEvent.SelectedObjects;
                                    try
                                    {
                                        // The code and rating of the selected qualification become
                                        // the lower bound on the current frequency rule line.
                                        doc.FrequencyRules.U_BPQualCodeFrom = sboObject.GetValue("Code", 0);
                                        doc.FrequencyRules.U_BPQualRatingFrom = sboObject.GetValue("U_Rating", 0);
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(sboObject);
                                    }
                                    doc.LoadToForm(actualform);
                                    if (actualform.Mode != BoFormMode.fm_ADD_MODE)
                                        actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                finally
                                {
                                    actualform.Freeze(false);
                                    Memory.ReleaseComObject(actualform);
                                }
                                break;
                            }
                        case "CFL_BPQualCodeTo":
                            {
                                var actualform = itemEvent.CurrentForm;
                                try
                                {
                                    actualform.Freeze(true);
                                    API.Documents.QualityControl.TestProtocol.ITestProtocol doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                                    doc.LoadFromForm(actualform);
                                    doc.FrequencyRules.SetCurrentLine(itemEvent.Row - 1);
                                    var sboObject = cflEvent.SelectedObjects;
                                    try
                                    {
                                        // The code and rating become the upper bound on the
                                        // current frequency rule line, mirroring
                                        // CFL_BPQualCodeFrom.
                                        doc.FrequencyRules.U_BPQualCodeTo = sboObject.GetValue("Code", 0);
                                        doc.FrequencyRules.U_BPQualRatingTo = sboObject.GetValue("U_Rating", 0);
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(sboObject);
                                    }
                                    doc.LoadToForm(actualform);
                                    if (actualform.Mode != BoFormMode.fm_ADD_MODE)
                                        actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                finally
                                {
                                    actualform.Freeze(false);
                                    Memory.ReleaseComObject(actualform);
                                }
                                break;
                            }
                        case "CFL_QualityPlanCode":
                            {

                                var actualform = itemEvent.CurrentForm;
                                try
                                {
                                    actualform.Freeze(true);
                                    API.Documents.QualityControl.TestProtocol.ITestProtocol doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                                    doc.LoadFromForm(actualform);
                                    doc.QualityPlans.SetCurrentLine(itemEvent.Row - 1);
                                    var sboObject = cflEvent.SelectedObjects;
                                    try
                                    {
                                        // Sets the code and name of the selected quality plan on
                                        // the current QualityPlans line.
                                        doc.QualityPlans.U_QualityPlanCode = sboObject.GetValue("Code", 0);
                                        doc.QualityPlans.DS_QualityPlanName = sboObject.GetValue("Name", 0);
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(sboObject);
                                    }
                                    doc.LoadToForm(actualform);
                                    if (actualform.Mode != BoFormMode.fm_ADD_MODE)
                                        actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                finally
                                {
                                    actualform.Freeze(false);
                                    Memory.ReleaseComObject(actualform);
                                }
                                break;
                            }
                        case "CFL_QPBPQualCodeFrom":
                            {
                                var actualform = itemEvent.CurrentForm;
                                try
                                {
                                    actualform.Freeze(true);
                                    API.Documents.QualityControl.TestProtocol.ITestProtocol doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                                    doc.LoadFromForm(actualform);
                                    doc.QualityPlans.SetCurrentLine(itemEvent.Row - 1);
                                    var sboObject = cflEvent.SelectedObjects;
                                    try
                                    {
                                        // Sets the lower bound qualification code and rating on
                                        // the current quality plan line. It uses the same Code and
                                        // U_Rating columns as the frequency rule version.
                                        doc.QualityPlans.U_BPQualCodeFrom = sboObject.GetValue("Code", 0);
                                        doc.QualityPlans.U_BPQualRatingFrom = sboObject.GetValue("U_Rating", 0);
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(sboObject);
                                    }
                                    doc.LoadToForm(actualform);
                                    if (actualform.Mode != BoFormMode.fm_ADD_MODE)
                                        actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                finally
                                {
                                    actualform.Freeze(false);
                                    Memory.ReleaseComObject(actualform);
                                }
                                break;
                            }
                        case "CFL_QPBPQualCodeTo":
                            {
                                var actualform = itemEvent.CurrentForm;
                                try
                                {
                                    actualform.Freeze(true);
                                    API.Documents.QualityControl.TestProtocol.ITestProtocol doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol);
                                    doc.LoadFromForm(actualform);
                                    doc.QualityPlans.SetCurrentLine(itemEvent.Row - 1);
                                    var sboObject = cflEvent.SelectedObjects;
                                    try
                                    {
                                        // Sets the upper bound qualification code and rating on
                                        // the current quality plan line.
                                        doc.QualityPlans.U_BPQualCodeTo = sboObject.GetValue("Code", 0);
                                        doc.QualityPlans.U_BPQualRatingTo = sboObject.GetValue("U_Rating", 0);
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(sboObject);
                                    }
                                    doc.LoadToForm(actualform);
                                    if (actualform.Mode != BoFormMode.fm_ADD_MODE)
                                        actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                finally
                                {
                                    actualform.Freeze(false);
                                    Memory.ReleaseComObject(actualform);
                                }
                                break;
                            }
                        case "CFL_ResourceWarehouseCode":
                            {
                                SAPbouiCOM.Form actualform = itemEvent.CurrentForm;
                                var doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocol) as API.Documents.QualityControl.TestProtocol.ITestProtocol;
                                doc.LoadFromForm(actualform);
                                doc.Resources.SetCurrentLine(itemEvent.Row - 1);
                                // Only the warehouse of the current resource line changes. Unlike
                                // the freeze-and-release branches above, neither the form nor the
                                // selection object is passed to Memory.ReleaseComObject.
                                doc.Resources.U_WhsCode = cflEvent.SelectedObjects.GetValue("WhsCode", 0);
                                doc.LoadToForm(actualform);
                                if (actualform.Mode != BoFormMode.fm_ADD_MODE) actualform.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message and the exception are passed to ExceptionHandler.RegisterError with
                // a true flag, and the handler then returns normally, so the event is not
                // cancelled by the failure.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
