/*
 * Handles choose-from-list, picker and data-selector events for the item details form. Before a
 * list opens, it loads the form's data into a new ItemDetails document. It then limits the list to
 * values taken from that document: country codes used in filled origin rows, or word codes for the
 * property on the clicked row. For the copy-from edit box it opens a data selector over stored
 * item details records instead and cancels the standard list. OnDataSelectionAfter receives that
 * pick under the type "CFL_ItemCodeC" and writes the chosen item code into the form's user data
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    internal partial class ItemDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var formm = itemEvent.CurrentForm;
                var cflE = itemEvent.CFL_Event;
                if (cflE.ChooseFromListUID == "DORBEFEN_DefCountryCode")
                {
                    var idI = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                    (idI as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(formm);
                    // Only filled origin rows count, and repeated codes are collapsed, so three
                    // rows using two countries give a condition list of two codes.
                    var distinctCountryCodes = idI.Origins.Where(x => (x as ItemDetailsOrigins).IsRowFilled()).Select(x => x.U_CountryCode).Distinct().ToList();
                    // With no filled origin row the list would be empty, so one placeholder code
                    // is added and the conditions are still built from a single value.
                    if (distinctCountryCodes.Count == 0) distinctCountryCodes.Add("-1.");
                    formm.ChooseFromLists.Item("DORBEFEN_DefCountryCode").SetConditions(SetCflConditions(distinctCountryCodes));
                }

                if (cflE.ChooseFromListUID == "CFL_WordCode")
                {
                    var idI = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                    (idI as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(formm);

                    idI.Properties.SetCurrentLine(itemEvent.Row - 1);
                    var prpCode = idI.Properties.U_PrpCode;
                    if (!string.IsNullOrEmpty(prpCode))
                    {
                        formm.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions(GetPropertyWordCodes(GetPropertyCode(prpCode))));
                    }
                    else
                    {
                        // Without a property code on that row there are no word codes to filter
                        // by, so bubbling is cancelled and the list does not open.
                        base.SetBubbleEvent(false);
                    }
                }

                if (cflE.ItemUID == "OgnCpyFEdt")
                {
                    var formItems = itemEvent.CurrentForm.Items;
                    var componentToCopyItem = formItems.Item("OgnCpyFEdt");
                    var componentEditBox = componentToCopyItem.Specific as EditText;
                    try
                    {
                        // The left join keeps every item details record, even when its item code
                        // has no match in OITM, in which case the item name comes back empty.
                        string dataTable = "select oidt.\"U_ItemCode\", oitm.\"ItemName\" from \"@DORBEFEN_OIDT\" oidt left join \"OITM\" oitm on oidt.\"U_ItemCode\" = oitm.\"ItemCode\"";

                        // The selector is configured through static members set just before
                        // OpenForm, and single selection suits OnDataSelectionAfter, which reads
                        // only the first returned row.
                        DataSelectorForm.AutoCallWhenOneResult = false;
                        DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsItemsList");
                        DataSelectorForm.DataTable = dataTable;
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = itemEvent.FormUID;
                        DataSelectorForm.GridCaptions = new string[]
                        {
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemCode"),
                            CylaLia.Core.Translations.Translation.
                                GetTranslatedMessage("DataSelectorRevisions_DataSelector_DescriptionColumn"),
                        };

                        // "CFL_ItemCodeC" comes back as the selection type that
                        // OnDataSelectionAfter checks to route the result to the copy-from field.
                        DataSelectorForm.OpenForm("CFL_ItemCodeC", itemEvent, true);
                        // Bubbling is cancelled so the standard choose-from-list does not open as
                        // well as the selector.
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        // The COM objects for the edit box, its item and the items collection are
                        // released in finally, even when opening the selector throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(componentEditBox, componentToCopyItem, formItems);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                if (evargs.Values != null)
                {
                    if (evargs.Values.Count == 0) return;
                    Form form;
                    try
                    {
                        // If the form cannot be fetched, for example because it was closed
                        // meanwhile, the selection is dropped without error.
                        form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                    }
                    catch
                    {
                        return;
                    }

                    try
                    {
                        // The form is frozen during the update and unfrozen in finally, so an
                        // exception cannot leave it frozen.
                        form.Freeze(true);
                        if (evargs.Type == "CFL_ItemCodeC")
                        {
                            var ds = form.DataSources.UserDataSources.Item("CpyFDs") as UserDataSource;
                            KeyValuePair<int, Dictionary<string, object>> rowData = evargs.Values.First();
                            // Only the first selected row's U_ItemCode is used; other columns of
                            // the row are ignored.
                            ds.ValueEx = rowData.Value["U_ItemCode"].ToString();
                            // Writing the data source does not change the form mode by itself, so
                            // a form in OK mode is moved to update mode to mark the change.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var formm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "idtPrpMtx" && itemEvent.ColUID == "prpCodCol")
                {
                    IItemDetails idI = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails);
                    (idI as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(formm);
                    var mtx = formm.Items.Item("idtPrpMtx").Specific as Matrix;
                    var column = mtx.Columns.Item("prpCodCol");
                    // Row numbers start at 1, so a row equal to the property count is the last
                    // row: with three properties, row 3 gets the multi list and rows 1 and 2 the
                    // single one.
                    if (itemEvent.Row == idI.Properties.Count)
                    {
                        column.ChooseFromListUID = "CFL_PrpCodeMulti";
                    }
                    else
                    {
                        column.ChooseFromListUID = "CFL_PrpCode";
                    }

                    // Both lists return their value through the same U_PrpCode alias.
                    column.ChooseFromListAlias = "U_PrpCode";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
