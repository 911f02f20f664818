/*
 * Handles item events of the pick receipt form. Focus, key and deactivate events on a set of items
 * are sent to helpers that stop focus changes, set up the substitute checkbox and switch the row
 * edit button into MWS mode. The OK press builds a new row form. It reads selectedDocumentRow and
 * the required fields, then queries the open pick quantity and adjusts it for scrap, project,
 * temporary quantity and substitutes. Flags held in the form's user data sources (IsSuUsed, SuWhE,
 * MWSFlg, Check1) carry state between these events.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
	[EnableEvent("DORBEFEN_PickReceipt")]
	internal partial class PickReceiptEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only events from form type DORBEFEN_311 are acted on. The method always returns true, so
        /// every event is passed on to the item-pressed handlers whatever the branch did.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx == "DORBEFEN_311")
            {
                // Item "15" appears in both groups, so the "15" key-down check in the second
                // branch below is reached as well.
                if (itemEvent.ItemUID == "5" || itemEvent.ItemUID == "7" ||
                    itemEvent.ItemUID == "9" || itemEvent.ItemUID == "15")
                {
                    // SubstituteEnabler runs for every event type on items 5, 7, 9 and 15, before
                    // the bubble handling below.
                    SubstituteEnabler(itemEvent);
                }
                if (itemEvent.ItemUID == "81" ||
                        itemEvent.ItemUID == "15" ||
                        itemEvent.ItemUID == "1000001" ||
                        itemEvent.ItemUID == "1000003" ||
                        itemEvent.ItemUID == "2" ||
                        itemEvent.ItemUID == "1" ||
                        (itemEvent.BeforeAction == false && itemEvent.ItemUID == "1320002033" &&
                            itemEvent.EventType == BoEventTypes.et_FORM_DEACTIVATE)
                    )
                {
                    // BubbleEventUpdater reacts only to got-focus events, so the deactivate event
                    // listed above passes through it unchanged.
                    BubbleEventUpdater(itemEvent);

                    if (itemEvent.ItemUID == "15" && itemEvent.EventType == BoEventTypes.et_KEY_DOWN)
                    {
                        // Only a key-down on item 15 relabels the row edit button. Other events on
                        // item 15 stop after BubbleEventUpdater.
                        ChangeItemButtonTextIfNeeded(itemEvent);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Validates the chosen row and fills a new row form with the open quantity, warehouse and
        /// batch/serial flags before the OK press goes on. Any exception cancels the press, so a
        /// failing query does not let it bubble.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Everything in this block runs only for the OK button. Item "2" is handled
                // separately further down.
                if (itemEvent.ItemUID == MethodMessage.OK_BUTTON_STRING)
                {
                    string metBtnMessage;
                    string substituteCode;
                    string revisionCode;
                    string warehouseCode;
                    string comment;
                    string reason;
                    bool isBatchWarehouse;
                    bool isSerialWarehouse;
                    bool checked1;
                    bool isSubstituteUsed;

                    IForm iform = itemEvent.CurrentForm;

                    // With no selected row, the new row form is not built, but SuWhE is still
                    // reset to N and the press is allowed to bubble.
                    if (selectedDocumentRow != null) 
                    {                       
                        GetRequiredFields(FormUID, out metBtnMessage, out substituteCode, out revisionCode, out warehouseCode, out comment, out reason, out isBatchWarehouse, out isSerialWarehouse, out checked1, out isSubstituteUsed);

                        // Matches item code and revision case-insensitively. If no required item
                        // matches, item is null and the first member access throws, which the
                        // catch turns into a cancelled press.
                        IPickReceiptRequiredItems item = selectedDocumentRow.RequiredItems.Find(p => p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase) && p.U_RevisionCode.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase));

                        string socalledCoplanned = "";

                        // One recordset object is reused for every query below, so each GetValue
                        // reads the result of the most recent Query call.
                        DataTable dt = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as DataTable;

                        // The form's tag is read as a DataTable. Coplanned is taken from row 0
                        // only when the tag exists and has that column; otherwise it stays empty.
                        DataTable dtAppSug = (DataTable)FormUID.Tag();
                        if (dtAppSug != null)
                        {
                            if (dtAppSug["Coplanned"] != null)
                            {
                                socalledCoplanned = dtAppSug.GetValue("Coplanned", 0);
                            }
                        }

                        // When checked1 comes back true, the press is cancelled before any new
                        // form is created.
                        if (checked1)
                        {
                            this.SetBubbleEvent(false);//do not add row
                            return;
                        }
                        // For a batch or serial warehouse, a form of the same source type is
                        // opened instead, the pick receipt form is closed and the press is
                        // cancelled. This return also skips the final SuWhE reset.
                        if (isBatchWarehouse || isSerialWarehouse)//serial/batch warehouse - open serial/batch form
                        {
                            PForm pf = PForm.NewInstance(FormUID, (SourceForm)itemEvent.CurrentForm.TypeEx);
                            IForm f = pf.GetForm(SAPbouiCOM.BoFormMode.fm_ADD_MODE, -1);
                            iform.Close();//close Pick Receipt
                            this.SetBubbleEvent(false);
                            return;
                        }

                        PForm pf1 = PForm.NewInstance(FormUID, (SourceForm)itemEvent.CurrentForm.TypeEx);
                        IForm f1 = pf1.GetForm(SAPbouiCOM.BoFormMode.fm_ADD_MODE, -1);

                        // Focus is placed on item 4 of the new form.
                        f1.ActiveItem = "4";

                        DataTable dt1 = (DataTable)FormUID.Tag();
                        if (dt1 != null)
                        {
                            string socalledPickReceiptID = dt1.GetValue("PickReceiptID", 0);

                            // The tag is read again, and the PickReceiptID from row 0 is copied
                            // into CF16 of the new form.
                            f1.DataSources.UserDataSources.Item("CF16").ValueEx = socalledPickReceiptID;
                        }

                        // IsSuUsed starts as N on each OK press and becomes Y below only when the
                        // ingredient already has a used substitute. Cancel restores it to Y.
                        iform.DataSources.UserDataSources.Item("IsSuUsed").ValueEx = "N";

                        #region vraag 2629

                        string IPRIProcessingListnext = item.U_IPRIProcessingListnext;
                        string IPRIRelatedMaterial = item.U_IPRIRelatedMaterial;
                        string IPRIPRQuantityBatch = item.U_IPRIPRQuantityBatch;
                        int pickListDocEntry = 0;
                        // An empty processing list is shown as "Unassigned". That text does not
                        // parse, so pickListDocEntry stays 0 for all later queries. Example: ""
                        // becomes "Unassigned" and gives 0, while "57" gives 57.
                        if (string.IsNullOrEmpty(IPRIProcessingListnext))
                        {
                            IPRIProcessingListnext = "Unassigned";
                        }

                    int.TryParse(IPRIProcessingListnext,out pickListDocEntry);


                        f1.DataSources.UserDataSources.Item("Col1").ValueEx = IPRIProcessingListnext;
                        f1.DataSources.UserDataSources.Item("Col4").ValueEx = IPRIRelatedMaterial;

                        // TempQuantity comes from row 0 of a query keyed by pick receipt ID,
                        // processing list and substitute code. It is subtracted from the open
                        // quantity later.
                        dt.Query(ReceiptValidationQueries.GetQuantityToPickReceiptQueryByPickListID_PRID(selectedDocumentRow.PickReceiptID, IPRIProcessingListnext, substituteCode));
                        var TempQuantity = Convert.ToDouble(dt.GetValue("TempQuantity",0));
                        

                        IPickReceiptRow PRrow = new CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceiptRow();
                        PRrow.Code = selectedDocumentRow.PickReceiptID;

                        // PRrow only carries the pick receipt ID used to load the receipt
                        // parameters. Those parameters choose how the quantities below are worked
                        // out.
                        PickReceiptParameters pickReceiptParameters = PickReceiptParameters.GetPickReceiptParameters(PRrow.Code);//parametry dla receipta

                        double openPickQuantity;

                        

                        // The batch/pallet option uses the open quantity of the substitute code
                        // itself. Any other option asks for the quantity by substitute and falls
                        // back to a scrap-adjusted figure when that result is negative.
                        if (pickReceiptParameters.QuantityManagementonSubstitution == ConstantsReceipt.QuantityManagementonSubstitutionOption.Bach_Pallet_Of_Current_Ingredient)
                            openPickQuantity = ReceiptHelper.GetOpenPickQuantity(substituteCode, pickListDocEntry);
                        else
                        {
                            openPickQuantity = ReceiptHelper.GetOpenPickQuantityBySubstitute(substituteCode, pickListDocEntry, item.getRealsubstituteCode());

                            if (openPickQuantity < 0)
                            {
                                dt.Query(String.Format(@"select  T3.U_IPRIScrap from [@DORBEFEN_OIRI] as T2 
                                Inner Join [@DORBEFEN_IRI2] as T3  ON T2.DOCENTRY=T3.DOCENTRY and T3.U_ItemCode='{0}'  and T3.U_RevisionCode ='{1}'
                                where T2.DOCENTRY = {2} and T2.U_IPRIItemCode = '{3}'", EscapeSqlValue(item.getRealsubstituteCode()), EscapeSqlValue(item.getRealsubstituteRevision()), pickListDocEntry, EscapeSqlValue(item.U_ItemCode)));

                                // Scrap is a percentage turned into a factor. For example,
                                // U_IPRIScrap 5 gives 1.05, so an open quantity of 21 becomes 20.
                                double scrap = 1 + Convert.ToDouble(dt.GetValue("U_IPRIScrap", 0)) / 100;
                                // This fallback swaps the roles of the two codes compared with the
                                // call above.
                                openPickQuantity = ReceiptHelper.GetOpenPickQuantityBySubstitute(item.getRealsubstituteCode(), pickListDocEntry, substituteCode) / scrap;
                            }
                        }

                        if(!String.IsNullOrWhiteSpace(item.U_Project ))
                        {
                            // A required item with a project replaces whatever open quantity was
                            // worked out above with the project-specific figure for the warehouse.
                            openPickQuantity = ReceiptHelper.GetOpenPickQuantityWithProject(substituteCode, pickListDocEntry,warehouseCode, item.U_Project);
                        }

                        // Example: an open quantity of 10 with TempQuantity 3 gives 7. A zero or
                        // negative TempQuantity leaves the value unchanged.
                        if (TempQuantity > 0)
                            openPickQuantity -= TempQuantity;

                        // This Col5 value is overwritten further down when a substitute is used
                        // and not yet applied.
                        f1.DataSources.UserDataSources.Item("Col5").ValueEx = openPickQuantity.ToString();
                        #endregion



                        // The codes, warehouse, comment and reason from GetRequiredFields, plus
                        // the coplanned text from the tag, are copied into the new form.
                        f1.DataSources.UserDataSources.Item("itcd").Value = substituteCode;
                        f1.DataSources.UserDataSources.Item("rvcd").Value = revisionCode;
                        f1.DataSources.UserDataSources.Item("whscd").Value = warehouseCode;
                        f1.DataSources.UserDataSources.Item("comment").Value = comment;
                        f1.DataSources.UserDataSources.Item("resn").Value = reason;
                        f1.DataSources.UserDataSources.Item("cldco").Value = socalledCoplanned;

                        // The substitute code is quoted, with its own quotes doubled, before it
                        // goes into the query. manflg is set only when the Query call returns
                        // true.
                        if (dt.Query(ReceiptValidationQueries.GetSerialBatchExistenceOfNewRow_MWS(String.Format("'{0}'", EscapeSqlValue(substituteCode)), pickReceiptParameters) ))
                        {
                            f1.DataSources.UserDataSources.Item("manflg").Value = dt.GetValue("ManBtchNum", 0);
                        }

                        // SuWhE equal to Y marks a substitute as already applied, and that skips
                        // this recomputation of Col5.
                        if (isSubstituteUsed && iform.DataSources.UserDataSources.Item("SuWhE").ValueEx != "Y")//substitute but not subsituted/substitute a allready applied 
                        {
                            //for the case where 1 component can be substituted directly by multiple substitutes and no of them is the bach item -> the logic must stay as docQuantity
                            if (dt.Query(ReceiptValidationQueries.GetPickReceiptItemUsedSubstitutedQuery(selectedDocumentRow.PickReceiptID, item.U_ItemCode, item.U_RevisionCode)))
                            {
                                // A count above zero marks the substitute as used on both the new
                                // form and the pick receipt form.
                                if (int.Parse(dt.GetValue("cnt", 0)) > 0)//jezeli skladnik ma podstawe, ale jej nie uzyl to FALSE
                                {
                                    f1.DataSources.UserDataSources.Item("itusd").Value = "Y";
                                    iform.DataSources.UserDataSources.Item("IsSuUsed").ValueEx = "Y";
                                }
                            }

                            #region vraag 2629
                            

                                dt.Query(ReceiptValidationQueries.GetPickQuantityBySubstituteUsed(item.U_ItemCode, 
                                                                                                  item.U_RevisionCode, 
                                                                                                  pickListDocEntry, 
                                                                                                  IPRIProcessingListnext, 
                                                                                                  pickReceiptParameters
                                                                                                  ));                   

                                // The open quantity restarts at zero and stays zero when the
                                // substitute-used query returns no rows.
                                openPickQuantity = 0;
                                if (dt.RecordCount > 0)
                                    openPickQuantity = ReceiptHelper.GetOpenPickQuantity(dt.GetValue("U_IPRIItemCode", 0),pickListDocEntry, dt.GetValue("U_ItemCode", 0));

                                if (openPickQuantity < 0)
                                {
                                    // With no substitute-used row, the open quantity is the
                                    // printed substitute quantity minus the printed ingredient
                                    // quantity. That value is then adjusted by
                                    // the processing order quantity.
                                    if (dt.RecordCount == 0)
                                    {
                                        string pQuantity = "0", sQuantity = "0";

                                        string suBref = ReceiptHelper.GetSubstituteIngredientbySubstituteCode(substituteCode, pickListDocEntry);

                                        ReceiptHelper.GetPickAndReceiptQuantity(substituteCode, pickListDocEntry, item.U_ItemCode, out sQuantity, out pQuantity);

                                        openPickQuantity = Convert.ToDouble(sQuantity) - Convert.ToDouble(pQuantity);//wydrukowana ilosc do podstawienia - wydrukowana ilosc skladnika - ilosci niedodane/edytowane ( aktualna ilosc - ilosc w DS )

                                        openPickQuantity =  ReceiptHelper.GetQuantityWithProcessingOrderQtyAdd(item.U_ItemCode, openPickQuantity, dt, pickListDocEntry);
                                    }
                                    else
                                    {
                                        dt.Query(string.Format(@"select  T3.U_IPRIScrap from [@DORBEFEN_OIRI] as T2 
                                Inner Join [@DORBEFEN_IRI2] as T3  ON T2.DOCENTRY=T3.DOCENTRY and T3.U_ItemCode='{0}'  and T3.U_RevisionCode ='{1}'
                                where T2.DOCENTRY = {2} and T2.U_IPRIItemCode ='{3}'", EscapeSqlValue(item.getRealsubstituteCode()), EscapeSqlValue(item.getRealsubstituteRevision()), pickListDocEntry, EscapeSqlValue(item.U_ItemCode)));

                                        // Uses the same percentage-to-factor step as the earlier
                                        // scrap fallback.
                                        double scrap1 = 1 + Convert.ToDouble(dt.GetValue("U_IPRIScrap", 0)) / 100;

                                        openPickQuantity = ReceiptHelper.GetOpenPickQuantityBySubstitute(item.getRealsubstituteCode(), pickListDocEntry, dt.GetValue("U_ItemCode", 0)) / scrap1;
                                    }
                                }

                                // TempQuantity is subtracted from the open quantity worked out
                                // above.
                                if (TempQuantity > 0)
                                    openPickQuantity -= TempQuantity;

                                // Replaces the Col5 value written earlier in this method.
                                f1.DataSources.UserDataSources.Item("Col5").ValueEx = openPickQuantity.ToString();

                                #endregion
                        }
                    
                        // Col6 receives the required item's batch quantity whichever substitute
                        // branch ran.
                        f1.DataSources.UserDataSources.Item("Col6").ValueEx = IPRIPRQuantityBatch;

                        // Lock flags on the new form are set from the required item and the
                        // selected row once all its values are filled.
                        ReceiptValidationHelper.InitializeReceiptLocksFlagsOnMWSGrid(f1,item,selectedDocumentRow);
                    }


                    // SuWhE is cleared after every OK press that gets this far, including the case
                    // with no selected row.
                    iform.DataSources.UserDataSources.Item("SuWhE").ValueEx = "N";//clears substitute apply flag 
                }

                if (itemEvent.ItemUID == "2")
                {
                    IForm iform = itemEvent.CurrentForm;
                    // Cancel restores IsSuUsed to Y, undoing the N set at the start of an OK
                    // press.
                    iform.DataSources.UserDataSources.Item("IsSuUsed").ValueEx = "Y";//restores 
                }
            }
            catch
            {
                // Any exception in either branch cancels the press without showing a message.
                this.SetBubbleEvent(false);
            }
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles single quotes so the value stays inside its quoted SQL literal, and turns
            // null into an empty string. Example: A'B becomes A''B.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        #region METHODS FROM OTHER CLASSES

            private void ChangeItemButtonTextIfNeeded(PItemEvent itemEvent)
            {
                IForm iForm = itemEvent.CurrentForm;
                IItem item = iForm.Items.Item("5");

                item.AffectsFormMode = true;

                Button button = item.Specific;

                // The button is first labelled MWS and MWSFlg is set to Y. Check1FlagHandling
                // keeps both only while item 81 is enabled; otherwise it resets the caption and
                // the flag.
                button.Caption = "MWS";
                iForm.Refresh();

                iForm.DataSources.UserDataSources.Item("MWSFlg").ValueEx = "Y";//indicates a Menu Process reason
                Check1FlagHandling(itemEvent);//indicates as 311 with pre-loaded data from source list

            }
            private void BubbleEventUpdater(PItemEvent itemEvent)
            {
                if (itemEvent.EventType == BoEventTypes.et_GOT_FOCUS)
                {
                    // Any got-focus event routed here has its bubbling stopped.
                    SetBubbleEvent(false);
                }

                if (itemEvent.EventType == BoEventTypes.et_GOT_FOCUS && itemEvent.ItemUID == "15")
                {
                    // Item 15 also gets SubstituteCheckboxConfiguration on got-focus, after the
                    // event has already been stopped.
                    SubstituteCheckboxConfiguration(itemEvent);
                }
            }
            /// <summary>
            /// "resets" the row edit method buttonn and texbox at the end in case of exit without explicitly breaking MWS Editing mode
            /// </summary>
            /// <param name="itemEvent"></param>
            private void Check1FlagHandling(PItemEvent itemEvent)
            {
                IForm iForm = itemEvent.CurrentForm;

                // Check1 becomes Y only when item 81 is enabled and MWSFlg is Y. Otherwise Check1
                // and MWSFlg both become N and button 5's caption is replaced.
                if (iForm.Items.Item("81").Enabled && iForm.DataSources.UserDataSources.Item("MWSFlg").ValueEx == "Y")//"81"=RebuldMWS (no roll edit) button
                {
                    iForm.DataSources.UserDataSources.Item("Check1").ValueEx = "Y";
                }
                else
                {
                    iForm.DataSources.UserDataSources.Item("Check1").ValueEx = "N";
                    iForm.DataSources.UserDataSources.Item("MWSFlg").ValueEx = "N";

                    IItem item = iForm.Items.Item("5");
                    Button button = item.Specific;

                    button.Caption = "*********";
                }
            }
        #endregion
    }
}
