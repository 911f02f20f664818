/*
 * Handles item events for message boxes of form type "0". It turns one kind of them into an input
 * dialog for the settings held on AdjustDocumentDetails, and can veto confirmations on others.
 * OnFormLoadBefore stores the form in the form field and, when a static caption matches the
 * translated series prompt, adds series combos, date fields and memo fields. OnFormLoadAfter
 * clears stored series choices and fills defaults. A press on item "1" copies combo values into
 * seriesForDocuments before the click and copies dates and memos after it. The same press can
 * cancel the box when a code read from another stored form is found by a database function, and a
 * press on item "2" can clear the BOM description update flag.
 */
using CylaLia.Core.Application;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventHandler;
using CylaLia.Core.UI.EventsArguments;
using CylaLia.ProcessForce.Forms.ProjectForm;
using CylaLia.ProcessForce.UI.Events.SAP.ItemMasterData;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment;
using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.UI.Events.SAP.Journal;
using CylaLia.ProcessForce.UI.Events.SAP.Production;
using SAPbobsCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using System.Collections.Generic;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI;

namespace CylaLia.ProcessForce.UI.Events.SAP.MessageBox
{
    /// <summary>
    /// Registered for form type "0", the same type that HandleEvent accepts.
    /// </summary>
    [EnableEvent("0")]
    internal class MessageBoxEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The message box most recently loaded with type "0", set in OnFormLoadBefore and read by
        /// the click and load-after handlers and the layout helpers; it stays null until such a
        /// load, and OnFormLoadAfter and CreateFormForChoosingSeries use it without a null check,
        /// so the load-before step must have run first.
        /// </summary>
        private SAPbouiCOM.Form form;

        public MessageBoxEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs after a click: on item "1" it copies the dialog's memos and dates into the static
        /// AdjustDocumentDetails fields, and on item "2" it checks for the BOM description
        /// question; nothing happens until OnFormLoadBefore has stored a form.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (form != null)
                {
                    if (itemEvent.ItemUID == "1" && FormHasItems(form))
                    {
                        foreach (Item item in form.Items)
                        {
                            if (item.Type == BoFormItemTypes.it_EXTEDIT)
                            {
                                if (item.UniqueID == "DocRef")
                                {
                                    // Item DocRef is prefilled from AdjustDocumentDetails.DocMemo
                                    // through the DocRef data source in SelectDefaultVaule, so the
                                    // edited text returns to the same field.
                                    AdjustDocumentDetails.DocMemo = (item.Specific as EditText).Value.ToString();
                                }
                                if (item.UniqueID == "JrnlRef")
                                {
                                    // Item JrnlRef is bound to the DocMemo data source, which
                                    // SelectDefaultVaule fills from JrnlMemo, so the value read
                                    // here goes back to JrnlMemo.
                                    AdjustDocumentDetails.JrnlMemo = (item.Specific as EditText).Value.ToString();
                                }
                            }
                            if (item.Type == BoFormItemTypes.it_EDIT)
                            {
                                if (item.UniqueID == "edDate")
                                {
                                    string date = (item.Specific as EditText).Value.ToString();
                                    // An empty date skips only this item, so any items later in
                                    // the loop are still read on this click.
                                    if (string.IsNullOrEmpty(date))
                                        continue;
                                    // The value is read as yyyyMMdd, the format SelectDefaultVaule
                                    // writes: characters 0-3 give the year, 4-5 the month and 6-7
                                    // the day; a value shorter than eight characters makes
                                    // Substring throw, a non-numeric part makes Convert throw, an
                                    // impossible month or day makes the DateTime constructor
                                    // throw, and each of these leaves through the outer catch.
                                    int year = Convert.ToInt32(date.Substring(0, 4));
                                    int month = Convert.ToInt32(date.Substring(4, 2));
                                    int day = Convert.ToInt32(date.Substring(6, 2));
                                    AdjustDocumentDetails.documentsDate = new DateTime(year, month, day);
                                }
                                if (item.UniqueID == "TaxDate")
                                {
                                    string date = (item.Specific as EditText).Value.ToString();
                                    // As with edDate, an empty tax date skips only this item and
                                    // leaves the TaxDate already held in AdjustDocumentDetails
                                    // unchanged.
                                    if (string.IsNullOrEmpty(date))
                                        continue;
                                    int year = Convert.ToInt32(date.Substring(0, 4));
                                    int month = Convert.ToInt32(date.Substring(4, 2));
                                    int day = Convert.ToInt32(date.Substring(6, 2));
                                    AdjustDocumentDetails.TaxDate = new DateTime(year, month, day);
                                }
                            }
                        }
                    }

                    if (itemEvent.ItemUID == "2")
                    {
                        // This runs for a press on item "2" of any message box of this type; the
                        // helper decides from the captions whether anything changes.
                        SetUpdateDescriptionOnRelatedBOM();
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets ItemMasterDataDataEventHandler.CanUpdateBillOfMaterialDescription to false when
        /// item "2" is a button and some static text reads exactly the translated BOM-description
        /// question; it only ever clears the flag, and an exception during the scan is swallowed
        /// and leaves the flag as it was.
        /// </summary>
        private void SetUpdateDescriptionOnRelatedBOM()
        {
            // The translation is fetched once before the scan, so every caption is compared
            // against the same string.
            var resourceString = Translation.GetTranslatedMessage("DORBEFEN_ItemMasterDataMsgBoxUpdateBillOfMaterialDescriptionQuestionText");
            bool showQuestion = false;
            try
            {
                if (FormHasItems(form))
                {
                    // Any error from this lookup or the scan below is caught by the empty catch,
                    // which leaves showQuestion false.
                    if (form.Items.Item("2").Type == BoFormItemTypes.it_BUTTON)
                    {
                        foreach (Item item in form.Items)
                        {
                            if (item.Type == BoFormItemTypes.it_STATIC)
                            {
                                if (((item.Specific as StaticText).Caption == resourceString))
                                {
                                    showQuestion = true;
                                    // The first matching caption is enough.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            if (showQuestion)
            {
                ItemMasterDataDataEventHandler.CanUpdateBillOfMaterialDescription = false;
            }
        }

        /// <summary>
        /// Runs before item "1" takes effect: it records the chosen series and, depending on
        /// markers left in FormDataHolder, can veto the click with SetBubbleEvent(false) and close
        /// the message box.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (form != null)
                {
                    if (itemEvent.ItemUID == "1")
                    {
                        if (FormHasItems(form))
                        {
                            foreach (Item item in form.Items)
                            {
                                // Each combo value is a series number added as a ValidValue in
                                // CreateFormForChoosingSeries, so Convert.ToInt32 turns it back
                                // into that number; the keys "59", "60" and "30" are the same
                                // document codes used to load the series.
                                if (item.Type == BoFormItemTypes.it_COMBO_BOX)
                                {
                                    if (item.UniqueID == "cmbOIGN")
                                    {
                                        // If seriesForDocuments is a dictionary, Add throws on a
                                        // key that is already present. It is cleared in
                                        // OnFormLoadAfter each time the series dialog opens. An
                                        // empty combo value adds no entry.
                                        if (!string.IsNullOrEmpty((item.Specific as ComboBox).Value))
                                            AdjustDocumentDetails.seriesForDocuments.Add("59", Convert.ToInt32((item.Specific as ComboBox).Value.ToString()));
                                    }
                                    else if (item.UniqueID == "cmbOIGE")
                                    {
                                        if (!string.IsNullOrEmpty((item.Specific as ComboBox).Value))
                                            AdjustDocumentDetails.seriesForDocuments.Add("60", Convert.ToInt32((item.Specific as ComboBox).Value.ToString()));
                                    }
                                    else if (item.UniqueID == "cmbOJDT")
                                    {
                                        if (!string.IsNullOrEmpty((item.Specific as ComboBox).Value))
                                            AdjustDocumentDetails.seriesForDocuments.Add("30", Convert.ToInt32((item.Specific as ComboBox).Value.ToString()));
                                    }
                                }
                            }
                        }

                        // These checks run for any type-"0" message box confirmed with item "1",
                        // whether or not it has series combos; the "711" entry is checked first,
                        // and the "811" entry is only looked at when "711" has no FormTypeEx.
                        if (FormDataHolder.GetResource("711", "FormTypeEx") != null)
                        {
                            if (FormDataHolder.GetResource("711", "MenuClicked") != null)
                            {
                                // Only a MenuClicked value of "1283" triggers the lookup; any
                                // other value leaves both markers in place.
                                if (((string)FormDataHolder.GetResource("711", "MenuClicked")).Equals("1283"))
                                {
                                    // The stored form and row index let the code read PrjCode from
                                    // matrix "3" at the stored row; a missing RowClicked resource
                                    // makes the unboxing cast to int throw.
                                    SAPbouiCOM.Form projectForm = (SAPbouiCOM.Form)FormDataHolder.GetResource("711", "Form");
                                    var RowNum = (int)FormDataHolder.GetResource("711", "RowClicked");
                                    var prjCode = (projectForm.Items.Item("3").Specific as SAPbouiCOM.Matrix).Columns.Item("PrjCode").Cells.Item(RowNum).Specific as SAPbouiCOM.EditText;
                                    string projectCode = prjCode.Value;
                                    var hasLink = false;
                                    // The recordset is disposed in the finally block whether or
                                    // not the query throws; only whether any row came back is
                                    // kept.
                                    var recordSet = QueryManager.CreateRecordset("");
                                    try
                                    {
                                        // Single quotes in the code are doubled before the value
                                        // is placed in the SQL string literal passed to the
                                        // DORBEFEN_ProjectInBOM function.
                                        recordSet.DoQuery($"SELECT * FROM \"DORBEFEN_ProjectInBOM\"('{projectCode?.Replace("'", "''")}')");
                                        if (recordSet.RecordCount > 0)
                                        {
                                            hasLink = true;
                                        }
                                    }
                                    finally
                                    {
                                        if (recordSet != null) recordSet.Dispose();
                                    }
                                    // A match shows the translated error in the status bar,
                                    // cancels the item "1" click and closes the message box.
                                    if (hasLink)
                                    {
                                        string Text = Translation.GetTranslatedMessage("DORBEFEN_ProjectCodeCantDelete");
                                        ConnectionHolder.Application.StatusBar.SetText(Text, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                        form.Close();
                                    }
                                    // Both markers are cleared whether or not a match was found,
                                    // so the next message box does not run this check again for
                                    // the same menu action.
                                    FormDataHolder.SetResource("711", "FormTypeEx", null);
                                    FormDataHolder.SetResource("711", "MenuClicked", null);
                                }
                            }
                        }
                        else if (FormDataHolder.GetResource("811", "FormTypeEx") != null && FormDataHolder.GetResource("811", "MenuClicked") != null)
                        {
                            // Same check as the "711" branch, using the code in item "5" of the
                            // stored form and the DORBEFEN_DistributionRuleInBOM function.
                            if (((string)FormDataHolder.GetResource("811", "MenuClicked")).Equals("1283"))
                            {
                                SAPbouiCOM.Form ruleForm = (SAPbouiCOM.Form)FormDataHolder.GetResource("811", "Form");
                                string distRuleCode = (ruleForm.Items.Item("5").Specific as SAPbouiCOM.EditText).Value;
                                var hasLink = false;
                                var recordSet = QueryManager.CreateRecordset("");
                                try
                                {
                                    recordSet.DoQuery($"SELECT * FROM \"DORBEFEN_DistributionRuleInBOM\"('{distRuleCode?.Replace("'", "''")}')");
                                    if (recordSet.RecordCount > 0)
                                    {
                                        hasLink = true;
                                    }
                                }
                                finally
                                {
                                    if (recordSet != null) recordSet.Dispose();
                                }
                                if (hasLink)
                                {
                                    string Text = Translation.GetTranslatedMessage("DORBEFEN_DistributionRuleCodeCantDelete");
                                    ConnectionHolder.Application.StatusBar.SetText(Text, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                    SetBubbleEvent(false);
                                    form.Close();
                                }
                                // As in the "711" branch, the markers are cleared after one check.
                                FormDataHolder.SetResource("811", "FormTypeEx", null);
                                FormDataHolder.SetResource("811", "MenuClicked", null);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the form and its Items collection are non-null and Count is above
        /// zero; any exception while reading them counts as no items, so callers can use it as a
        /// guard before looping.
        /// </summary>
        private bool FormHasItems(SAPbouiCOM.Form form)
        {
            int count = 0;
            try
            {
                if (form != null)
                {
                    if (form.Items != null)
                    {
                        count = form.Items.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                count = 0;
            }
            return (count > 0);
        }

        /// <summary>
        /// After a type-"0" form loads: when the goodsIssueAutoSelectAllGuard resource holds true
        /// it presses item "1" of the current form from code, otherwise it shows the stored form
        /// and, for the series dialog, resets the series choices and fills defaults again.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (FormDataHolder.GetResource("goodsIssueAutoSelectAllGuard", "guard") != null && FormDataHolder.GetResource("goodsIssueAutoSelectAllGuard", "guard") == true)
                {
                    itemEvent.CurrentForm.Items.Item("1").Click();
                }
                else if (itemEvent.CurrentForm.TypeEx == "0")
                {
                    // Uses the form field stored in OnFormLoadBefore for this load.
                    form.Visible = true;
                    if (FormHasItems(form))
                    {
                        foreach (Item item in form.Items)
                        {
                            if (item.Type == BoFormItemTypes.it_STATIC)
                            {
                                if (((item.Specific as StaticText).Caption == Translation.GetTranslatedMessage("DORBEFEN_CHOOSESERIESFORDOCUMNTS")))
                                {
                                    try
                                    {
                                        AdjustDocumentDetails.seriesForDocuments.Clear();
                                        // SelectDefaultVaule also ends
                                        // CreateFormForChoosingSeries, so this second run writes
                                        // defaults and dates again once the form has loaded.
                                        SelectDefaultVaule();
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure is passed to SetBubbleEvent with the exception
                                        // message instead of being thrown, so the loop goes on to
                                        // the remaining items.
                                        SetBubbleEvent(false, ex.Message);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds an item of the given type, looks it up by uid and sets its top, left and
        /// visibility; the caption is applied only to buttons, and width and height keep their
        /// defaults.
        /// </summary>
        private Item AddItemToForm(SAPbouiCOM.Form form, BoFormItemTypes boFormItemTypes, string uid, string caption, int top, int left, bool visible)
        {
            form.Items.Add(uid, boFormItemTypes);
            Item item = form.Items.Item(uid);
            item.Top = top;
            item.Left = left;
            item.Visible = visible;
            if (boFormItemTypes.Equals(BoFormItemTypes.it_BUTTON))
            {
                ((Button)item.Specific).Caption = caption;
            }
            return item;
        }

        /// <summary>
        /// Builds ChooseFromList creation params through the application object and registers them
        /// on the form under uniqueID for the given object type and selection mode.
        /// </summary>
        private void CreateChooseFromList(SAPbouiCOM.Form form, string uniqueID, string objectType, bool isMultiSelect)
        {
            ChooseFromListCreationParams oChooseFromListCreationParams = (ChooseFromListCreationParams)GetApplication().CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams);
            oChooseFromListCreationParams.UniqueID = uniqueID;
            oChooseFromListCreationParams.ObjectType = objectType;
            oChooseFromListCreationParams.MultiSelection = isMultiSelect;
            form.ChooseFromLists.Add(oChooseFromListCreationParams);
        }

        /// <summary>
        /// Stores each type-"0" form in the form field before it loads, then adds the series layout
        /// if a static caption equals the translated series prompt; the form is frozen during the
        /// build and unfrozen in finally even when the build fails, and a build error reaches
        /// SetBubbleEvent with its message.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CurrentForm.TypeEx == "0")
                {
                    form = itemEvent.CurrentForm;
                    if (FormHasItems(form))
                    {
                        foreach (Item item in form.Items)
                        {
                            if (item.Type == BoFormItemTypes.it_STATIC)
                            {
                                if (((item.Specific as StaticText).Caption == Translation.GetTranslatedMessage("DORBEFEN_CHOOSESERIESFORDOCUMNTS")))
                                {
                                    try
                                    {
                                        form.Freeze(true);
                                        CreateFormForChoosingSeries();
                                    }
                                    catch (Exception ex)
                                    {
                                        SetBubbleEvent(false, ex.Message);
                                    }
                                    finally
                                    {
                                        form.Freeze(false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Accepts an event only when its form type is "0"; an exception from reading FormTypeEx is
        /// rethrown unchanged.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool Result = false;
            try
            {
                Result = itemEvent.FormTypeEx.Equals("0");
            }
            catch (Exception exception)
            {
                throw;
            }
            return Result;
        }

        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
        }

        /// <summary>
        /// Sets Enabled on the item with this uid on the stored form.
        /// </summary>
        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            
            form.Items.Item(itemUID).Enabled = enable;
        }

        /// <summary>
        /// Turns the stored message box into the series dialog: a label and combo for each series
        /// kind flagged on AdjustDocumentDetails, two date fields, two memo fields, the company's
        /// series as combo choices, a closing label and items "1" and "2" moved below them.
        /// </summary>
        private void CreateFormForChoosingSeries()
        {
            

            // Items "1" and "2" are hidden while rows are added and shown again at the bottom once
            // the final height is known.
            var buttonOk = form.Items.Item("1");
            buttonOk.Visible = false;
            var buttonCancel = form.Items.Item("2");
            buttonCancel.Visible = false;
            form.Width = 600;
            form.Top = 100;
            int fontExtension = 0;
            // Larger UI fonts enlarge each row: fontExtension is twice the font height above 10,
            // so FontHeight 12 gives 4, itemHeight becomes 18 and each row step becomes 17 + 4 =
            // 21.
            if (ConnectionHolder.Application.FontHeight > 10)
            {
                fontExtension = (ConnectionHolder.Application.FontHeight - 10) * 2;
            }
            // Top is the running y position; with fontExtension 0 and all three flags set, the
            // combos sit at 50, 67 and 84, the dates at 101 and 118, DocRef at 135, JrnlRef at
            // 175, the closing label at 223, items "1" and "2" at 248, and the form height becomes
            // 278.
            int Top = 50;            
            int itemHeight = 14 + fontExtension;

            Item OigeItem=null;
            // A series row is created only when its flag is set; otherwise its combo variable
            // stays null, and that null later skips loading series for it.
            if (AdjustDocumentDetails.seriesForReceiptFromProduction)
            {
                // The combo is bound to a user data source, so SelectDefaultVaule can preset it by
                // writing ValueEx to the source.
                form.DataSources.UserDataSources.Add("OIGNSeries", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 11);
                Item stxOigeItem = form.Items.Add("stxOIGN", BoFormItemTypes.it_STATIC);
                stxOigeItem.Top = Top;
                stxOigeItem.Left = 10;
                stxOigeItem.Width = 140;
                stxOigeItem.LinkTo = "cmbOIGN";
                stxOigeItem.Height = itemHeight;
                (stxOigeItem.Specific as StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_ReceiptFromProduction");
                OigeItem = form.Items.Add("cmbOIGN", BoFormItemTypes.it_COMBO_BOX);
                OigeItem.Top = Top;
                OigeItem.Left = 150;
                OigeItem.Height = itemHeight;
                OigeItem.Width = 100;
                OigeItem.DisplayDesc = true;
                OigeItem.LinkTo = "stxOIGN";
                (OigeItem.Specific as ComboBox).DataBind.SetBound(true, "", "OIGNSeries");
                Top += 17 + fontExtension;
            }

            Item OigenItem = null;
            if (AdjustDocumentDetails.seriesForIssueForProduction)
            {
                form.DataSources.UserDataSources.Add("OIGESeries", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 11);
                Item stxOigenItem = form.Items.Add("stxOIGE", BoFormItemTypes.it_STATIC);
                stxOigenItem.Top = Top;
                stxOigenItem.Left = 10;
                stxOigenItem.Width = 140;
                stxOigenItem.Height = itemHeight;
                stxOigenItem.LinkTo = "cmbOIGE";
                (stxOigenItem.Specific as StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_IssueForProduction");
                OigenItem = form.Items.Add("cmbOIGE", BoFormItemTypes.it_COMBO_BOX);
                OigenItem.Top = Top;
                OigenItem.Left = 150;
                OigenItem.Width = 100;
                OigenItem.Height = itemHeight;
                OigenItem.DisplayDesc = true;
                OigenItem.LinkTo = "stxOIGE";
                (OigenItem.Specific as ComboBox).DataBind.SetBound(true, "", "OIGESeries");
                Top += 17 + fontExtension;
            }

            Item OigoItem = null;
            if (AdjustDocumentDetails.seriesForJournalEntries)
            {
                form.DataSources.UserDataSources.Add("OJDTSeries", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 11);                              
                Item stxOigoItem = form.Items.Add("stxOJDT", BoFormItemTypes.it_STATIC);
                stxOigoItem.Top = Top;
                stxOigoItem.Left= 10;
                stxOigoItem.Width = 140;
                stxOigoItem.LinkTo = "cmbOJDT";
                stxOigoItem.Height= itemHeight;
                (stxOigoItem.Specific as StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_JournalEntries");
                OigoItem = form.Items.Add("cmbOJDT", BoFormItemTypes.it_COMBO_BOX);
                OigoItem.Top = Top;
                OigoItem.Left = 150;
                OigoItem.Width = 100;
                OigoItem.DisplayDesc = true;
                OigoItem.Height = itemHeight;
                OigoItem.LinkTo = "stxOJDT";                
                (OigoItem.Specific as ComboBox).DataBind.SetBound(true, "","OJDTSeries");
                Top += 17 + fontExtension;
            }

            // The date rows are always added; their dt_DATE data sources are what
            // SelectDefaultVaule fills with the company date.
            form.DataSources.UserDataSources.Add("DocsDate", SAPbouiCOM.BoDataType.dt_DATE, 10);
            Item stxDate = form.Items.Add("stxDate", BoFormItemTypes.it_STATIC);            
            stxDate.Top = Top;            
            stxDate.Left = 10;
            stxDate.Width = 140;            
            stxDate.Height = itemHeight;
            stxDate.LinkTo = "edDate";
            (stxDate.Specific as StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_ADJUSTMENTDOCUMENTSDATE");
            Item edDate = form.Items.Add("edDate", BoFormItemTypes.it_EDIT);
            edDate.Top = Top;
            edDate.Left = 150;
            edDate.Width = 100;
            edDate.Height = itemHeight;
            edDate.LinkTo = "stxDate";            
            (edDate.Specific as EditText).DataBind.SetBound(true,"","DocsDate");
            Top += 17 + fontExtension;

            form.DataSources.UserDataSources.Add("TaxDate", SAPbouiCOM.BoDataType.dt_DATE, 10);
            Item stxTaxDate = form.Items.Add("sTaxDate", BoFormItemTypes.it_STATIC);            
            stxTaxDate.Top= Top;
            stxTaxDate.Left=10;
            stxTaxDate.Width = 140;
            stxTaxDate.LinkTo = "TaxDate";            
            stxTaxDate.Height = itemHeight;
            (stxTaxDate.Specific as StaticText).Caption= Translation.GetTranslatedMessage("DORBEFEN_ADJUSTMENTDOCUMENTSTAXDATE");
            Item TaxDate = form.Items.Add("TaxDate", BoFormItemTypes.it_EDIT);
            TaxDate.Top = Top;
            TaxDate.Left = 150;
            TaxDate.Width = 100;
            TaxDate.Height = itemHeight;
            TaxDate.LinkTo = "stxDate";
            (TaxDate.Specific as EditText).DataBind.SetBound(true, "", "TaxDate");
            Top += 17 + fontExtension;

            // Item DocRef is bound to the DocRef source and item JrnlRef to the DocMemo source;
            // OnClickAfter reads the items by UID, so these source names matter only for the
            // prefill in SelectDefaultVaule.
            form.DataSources.UserDataSources.Add("DocRef", SAPbouiCOM.BoDataType.dt_SHORT_TEXT,254);
            form.DataSources.UserDataSources.Add("DocMemo", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 254);

            Item stxDocRefa = form.Items.Add("sDocRef", BoFormItemTypes.it_STATIC);            
            stxDocRefa.Top = Top;
            stxDocRefa.Left = 10;
            stxDocRefa.Width = 140;
            stxDocRefa.Height = 40;
            stxDocRefa.LinkTo = "DocRef";
            (stxDocRefa.Specific as StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_ADJUSTMENDocMemo");
            Item DocRef = form.Items.Add("DocRef", BoFormItemTypes.it_EXTEDIT);
            DocRef.Top = Top;
            DocRef.Left = 150;
            DocRef.Width = 180;
            DocRef.Height = 40;
            (DocRef.Specific as EditText).DataBind.SetBound(true, "", "DocRef");
            // The memo rows are 40 high, so the step here is 40 instead of 17.
            Top += 40 +  fontExtension;

            Item stxJrnRef = form.Items.Add("sJrnRef", BoFormItemTypes.it_STATIC);
            stxJrnRef.Top = Top;
            stxJrnRef.Left = 10;
            stxJrnRef.Width = 140;
            stxJrnRef.LinkTo = "JrnlRef";
            (stxJrnRef.Specific as StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_ADJUSTMENJrnMemo");
            Item JrnRef = form.Items.Add("JrnlRef", BoFormItemTypes.it_EXTEDIT);
            JrnRef.Top = Top;
            JrnRef.Left = 150;
            JrnRef.Width = 180;
            JrnRef.Height = 40;
            (JrnRef.Specific as EditText).DataBind.SetBound(true, "", "DocMemo");
            Top += 43 + fontExtension;


            // Series lists come from the company's SeriesService; one DocumentTypeParams object is
            // reused, with Document switched to each code before its GetDocumentSeries call.
            SAPbobsCOM.CompanyService companyService = ConnectionHolder.Company.GetCompanyService();
            SeriesService sService = companyService.GetBusinessService(ServiceTypes.SeriesService);
            DocumentTypeParams categories = sService.GetDataInterface(SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
                       

            if (OigenItem != null)
            {
                categories.Document = "60"; //Issue
                // Each series becomes a ValidValue whose value is the series number as text and
                // whose description is its name; with DisplayDesc set, the combo shows the name.
                foreach (SAPbobsCOM.Series daSeries in sService.GetDocumentSeries(categories))
                {
                    (OigenItem.Specific as ComboBox).ValidValues.Add(daSeries.Series.ToString(), daSeries.Name);
                }
            }

            if (OigeItem != null)
            {
                categories.Document = "59"; // Receipt from Production
                foreach (SAPbobsCOM.Series daSeries in sService.GetDocumentSeries(categories))
                {
                    (OigeItem.Specific as ComboBox).ValidValues.Add(daSeries.Series.ToString(), daSeries.Name);
                }
            }

            if (OigoItem != null)
            {
                categories.Document = "30"; // Journal Entry
                foreach (SAPbobsCOM.Series daSeries in sService.GetDocumentSeries(categories))
                {
                    (OigoItem.Specific as ComboBox).ValidValues.Add(daSeries.Series.ToString(), daSeries.Name);
                }
            }
            
            // The closing label sits 5 below the last row, and the buttons go 30 further down.
            Item item2 = form.Items.Add("question", BoFormItemTypes.it_STATIC);
            item2.Top = Top + 5;
            item2.Left = 5;
            item2.Width = 200;
            item2.Height = itemHeight;
            item2.LinkTo = "cmbOIGN";
            (item2.Specific as StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_ToContinue");            
            Top += 30 + fontExtension;


            buttonOk.Top = Top;
            buttonOk.Left = 15;
            buttonCancel.Top = Top;
            buttonCancel.Left = buttonOk.Left + buttonOk.Width + 5;
            buttonOk.Visible = true;
            buttonCancel.Visible = true;

            // Height and ClientHeight both get Top + 30, leaving room below the buttons placed at
            // Top.
            form.Height = Top + 30;
            form.ClientHeight = Top + 30;

            // Defaults are written only after the combos have their choices.
            SelectDefaultVaule();
        }

        /// <summary>
        /// Looks up the series for a user and object code in NNM2 and falls back to DfltSeries in
        /// ONNM for the object code; returns -1 when neither query returns a row or anything
        /// throws, and callers apply only values above 0.
        /// </summary>
        private int GetDefaultSeries(int userSign, string objectType)
        {
            int result = -1;
            try
            {
                QueryManager q = new QueryManager();
                q.SimpleTableName = "NNM2";
                q.SetSimpleResultFields("Series");
                q.SetSimpleWhereFields("UserSign", "ObjectCode");
                using (var recordSet = q.ExecuteSimpleParameters("", userSign.ToString(), objectType))
                {

                    if (recordSet.RecordCount > 0)
                    {
                        // Only the first row is read when several match.
                        result = Convert.ToInt32(recordSet.Fields.Item("Series").Value);
                    }
                    else
                    {
                        QueryManager q2 = new QueryManager();
                        q2.SimpleTableName = "ONNM";
                        q2.SetSimpleResultFields("DfltSeries");
                        q2.SetSimpleWhereFields("ObjectCode");
                        using (var recordSet2 = q2.ExecuteSimpleParameters("", objectType))
                        {
                            if (recordSet2.RecordCount > 0)
                            {
                                result = Convert.ToInt32(recordSet2.Fields.Item("DfltSeries").Value);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Prefills the dialog: the memo sources from AdjustDocumentDetails, each series combo
        /// present with its default series, and both dates with the company date as yyyyMMdd; each
        /// run overwrites whatever the fields held.
        /// </summary>
        private void SelectDefaultVaule()
        {
            int userSign = ConnectionHolder.Company.UserSignature;
            // These two data sources exist only on the series dialog, so this must run after
            // CreateFormForChoosingSeries has added them.
            form.DataSources.UserDataSources.Item("DocMemo").ValueEx = AdjustDocumentDetails.JrnlMemo;
            form.DataSources.UserDataSources.Item("DocRef").ValueEx = AdjustDocumentDetails.DocMemo;

            if (FormHasItems(form))
            {
                int defaultSeries = 0;
                foreach (Item item in form.Items)
                {
                    if (item.Type == BoFormItemTypes.it_COMBO_BOX)
                    {
                        if (item.UniqueID == "cmbOIGN")
                        {
                            defaultSeries = GetDefaultSeries(userSign, "59");
                            // A result of -1, meaning nothing found or an error, leaves the combo
                            // at its current value.
                            if (defaultSeries > 0)
                            {
                                form.DataSources.UserDataSources.Item("OIGNSeries").ValueEx = defaultSeries.ToString();
                            }
                        }

                        else if (item.UniqueID == "cmbOIGE")
                        {
                            defaultSeries = GetDefaultSeries(userSign, "60");
                            if (defaultSeries > 0)
                            {
                                form.DataSources.UserDataSources.Item("OIGESeries").ValueEx = defaultSeries.ToString();
                            }
                        }

                        else if (item.UniqueID == "cmbOJDT")
                        {
                            defaultSeries = GetDefaultSeries(userSign, "30");
                            if (defaultSeries > 0)
                            {
                                form.DataSources.UserDataSources.Item("OJDTSeries").ValueEx = defaultSeries.ToString();
                            }
                        }
                        
                    }
                    else if(item.Type == BoFormItemTypes.it_EDIT)
                    {
                        if(item.UniqueID=="edDate")
                        {
                            // The date is written in the same yyyyMMdd form that OnClickAfter
                            // splits back into a DateTime.
                            form.DataSources.UserDataSources.Item("DocsDate").ValueEx = ConnectionHolder.GetCompanyDateTime("").ToString("yyyyMMdd");
                        }
                        if (item.UniqueID == "TaxDate")
                        {
                            form.DataSources.UserDataSources.Item("TaxDate").ValueEx = ConnectionHolder.GetCompanyDateTime("").ToString("yyyyMMdd");
                        }
                    }
                }
            }
        }
    }
}
