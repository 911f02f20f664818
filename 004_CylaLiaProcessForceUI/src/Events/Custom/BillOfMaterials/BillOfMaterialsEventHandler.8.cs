/*
 * Handles item events on the bill of materials form registered under "DORBEFEN_OBOMCode". When a
 * link is pressed in column "col_2" of one of four line matrices, it loads the form into a
 * bill-of-materials document and reads the item code of the clicked line. It then opens the form
 * behind menu "3073" and runs a find there for that code. Before validation, it rejects a zero
 * yield and, in add or update mode, warns when the revision field "7" is filled but combo box "13"
 * offers no usable revision. Both handlers rethrow any exception unchanged.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom.BillOfMaterials;
using CylaLia.Core.UI.Events.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.Application.Events.BillOfMaterials;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string ItemUID = itemEvent.ItemUID;
                int row = itemEvent.Row;
                // Only these four matrices are handled; a link press in any other item or column
                // does nothing.
                if (ItemUID.Equals("Items") || ItemUID.Equals("CoProducts") || ItemUID.Equals("Scraps") || ItemUID.Equals("Phantoms"))
                {
                    if (itemEvent.ColUID.Equals("col_2"))
                    {
                        var form = itemEvent.CurrentForm;
                        // A document is created with an empty key and filled from the open form,
                        // so the item code is read from the form's lines as they stand.
                        IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials) as IBillOfMaterial;
                        (bom as UIUDOBean).LoadFromForm(form);
                        string linkItemCode = string.Empty;
                        if (ItemUID.Equals("Items"))
                        {
                            // The event row is reduced by one before the line is selected, so
                            // clicking row 3 selects index 2 of the Items collection; the other
                            // three branches follow the same rule.
                            bom.Items.SetCurrentLine(row - 1);
                            linkItemCode = bom.Items.U_ItemCode;
                        }
                        else if (ItemUID.Equals("CoProducts"))
                        {
                            bom.CoProducts.SetCurrentLine(row - 1);
                            linkItemCode = bom.CoProducts.U_ItemCode;
                        }
                        else if (ItemUID.Equals("Scraps"))
                        {
                            bom.Scraps.SetCurrentLine(row - 1);
                            linkItemCode = bom.Scraps.U_ItemCode;
                        }
                        else if (ItemUID.Equals("Phantoms"))
                        {
                            bom.Phantoms.SetCurrentLine(row - 1);
                            linkItemCode = bom.Phantoms.U_ItemCode;
                        }
                        // The form opened by this menu is taken to be the active form on the next
                        // line, so the find below runs against whichever form is active at that
                        // moment.
                        ConnectionHolder.Application.Menus.Item("3073").Activate();
                        Form BOFRMform = ConnectionHolder.Application.Forms.ActiveForm;
                        // Freezing hides the switch to find mode and the code entry. The form is
                        // always unfrozen afterwards, even when an exception is rethrown.
                        BOFRMform.Freeze(true);
                        try
                        {
                            // Find mode is set before the value is entered, so item "5" is filled
                            // as a search criterion and clicking item "1" then runs the search for
                            // linkItemCode.
                            BOFRMform.Mode = BoFormMode.fm_FIND_MODE;
                            EditText ItemCodeEdit = BOFRMform.Items.Item("5").Specific as EditText;
                            ItemCodeEdit.Value = linkItemCode;
                            BOFRMform.Items.Item("1").Click();
                        }
                        finally
                        {
                            BOFRMform.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace; this catch
                // does nothing else.
                throw;
            }
        }
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "yield")
                {
                    EditText edtYield = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as EditText;
                    // The field text is converted from its UI number format, and only a value of
                    // exactly zero is rejected, so negative yields pass this check.
                    if (CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.ConvertFromUI(edtYield.Value) == 0)
                    {
                        string msg = Translation.GetTranslatedMessage("DORBEFEN_YieldCannotBeZero");
                        ConnectionHolder.Application.StatusBar.SetText(msg, BoMessageTime.bmt_Short,BoStatusBarMessageType.smt_Error);
                        // Setting the bubble event to false stops the validation from going ahead.
                        SetBubbleEvent(false);
                    }
                }
                else
                {
                    // The revision check applies only to item "7", and only in add or update mode;
                    // find and other modes skip it.
                    if((itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE || itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE) && itemEvent.ItemUID == "7")
                    {
                        IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials);
                        (bom as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                        (bom as BillOfMaterial).FillAllUserDataSource(itemEvent.CurrentForm);
                        var revisionItem = itemEvent.CurrentForm.Items.Item("7");
                        EditText revisionEdit = revisionItem.Specific;
                        // An empty revision field is not checked at all.
                        if (!string.IsNullOrEmpty(revisionEdit.Value))
                        {
                            ComboBox revisionComboBox = itemEvent.CurrentForm.Items.Item("13").Specific;
                            
                            // With no revisions, the error is shown and the method returns, but
                            // unlike the yield case the bubble event is left unchanged.
                            if (revisionComboBox.ValidValues.Count == 0)
                            {
                                string msg = Translation.GetTranslatedMessage("DORBEFEN_BOMThereIsNoRevision");
                                ConnectionHolder.Application.StatusBar.SetText(msg, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                return;
                            }
                            else if(revisionComboBox.ValidValues.Count == 1)
                            {
                                // A single entry whose value or description is empty counts as no
                                // revision, while two or more entries pass without any message.
                                if(string.IsNullOrEmpty(revisionComboBox.ValidValues.Item(0).Value) || string.IsNullOrEmpty(revisionComboBox.ValidValues.Item(0).Description))
                                {
                                    string msg = Translation.GetTranslatedMessage("DORBEFEN_BOMThereIsNoRevision");
                                    ConnectionHolder.Application.StatusBar.SetText(msg, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                }
                            }
                        }

                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
