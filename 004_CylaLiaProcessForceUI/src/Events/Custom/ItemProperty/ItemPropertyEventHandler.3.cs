/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_ItemPrp, which edit an item
 * property record and its matrix of words. Most handlers follow one pattern: create an
 * IItemProperty document with an empty key, fill it from the form with LoadFromForm, change it,
 * and write it back with LoadToForm. SetBubbleEvent(false) stops the default processing of a
 * before-event once a handler has dealt with it. The constructor fills controlsToValidate and
 * loads the resize layout. A "Load" user data source on the form serves as a counter that
 * suppresses matrix loads.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    [global::PostSharp.Patterns.Diagnostics.Log]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the two pieces of state the handlers read later: the item UIDs whose edits
        /// trigger a refresh in OnValidateAfter, and the layout loaded from the form XML.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");

            InitializeFormResizeInfo();
        }
        #region OnItemPressedBefore
        /// <summary>
        /// Acts only on the two link buttons. It opens the DORBEFEN_30 master data form for the
        /// group code that is currently on the form. When the group code is empty, nothing is
        /// opened and the default link action proceeds.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
            #region fields
            Form form;
            IItemProperty header;
            #endregion  

            try
            {
                #region grpCodLnk or subLNoLnk
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    form = itemEvent.CurrentForm;
                    // The empty key means no stored record is selected here. The document only
                    // serves as a holder for the form's current values, which LoadFromForm copies
                    // in.
                    header = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemProperty) as IItemProperty;
                    (header as UIUDOBean).LoadFromForm(form);

                    if (!string.IsNullOrEmpty(header.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", header.U_GrpCode, true);
                        // Cancels the default link action so that only the form opened above
                        // appears.
                        SetBubbleEvent(false);  
                    }
                 
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnMatrixLinkPressedBefore
        /// <summary>
        /// Acts only on the word code column of the words matrix. It translates the stored word
        /// code into the record Code and opens the DORBEFEN_34 master data form for it.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region fields
            Form form;
            IItemProperty header;
            string wordId;
            #endregion

            try
            {
                #region Words matrix, link => word
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        form = itemEvent.CurrentForm;
                        header = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemProperty) as IItemProperty;
                        (header as UIUDOBean).LoadFromForm(form);
                        header.Words.SetCurrentLine(itemEvent.Row - 1);

                        // The matrix holds U_WordCode. The master data form is opened by Code, so
                        // a lookup is needed first. An unknown or empty word code gives an empty
                        // string, and in that case no form opens.
                        wordId = GetWordCode(header.Words.U_WordCode);
                        if (!string.IsNullOrEmpty(wordId))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordId, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // Placed in finally so the default link action stays suppressed in every
                        // case: when a form opens, when no code is found, and when loading or
                        // lookup throws.
                        SetBubbleEvent(false);
                    }
                }
                #endregion

 
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion
        #region OnMatrixLoadBefore
        /// <summary>
        /// The "Load" user data source works as a countdown. While it is positive, each matrix load
        /// event lowers it by one and is cancelled. For example, a value of "2" blocks the next two
        /// loads and then leaves "0", so later loads go through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region fields
            Form form;
            #endregion
            try
            {
                #region load matrix

                form = itemEvent.CurrentForm;
                try
                {
                    // If the data source is missing or its value is not an integer, the empty
                    // catch below leaves the event to bubble and the matrix loads normally.
                    int intValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (intValue > 0)
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = (intValue - 1).ToString();
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception) { }

                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnChooseFromListBefore
        /// <summary>
        /// Before the word choose-from-list opens, its conditions are replaced with a fresh set.
        /// The list then shows only words flagged for item properties.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region fields
            Form form;
            #endregion

            try
            {
                #region CFL_WordCode
                form = itemEvent.CurrentForm;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnComboSelectAfter
        /// <summary>
        /// After a group is picked, the subgroup combo's valid values are rebuilt for that group,
        /// and the subgroup line number is reset.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region fields
            Form form;
            ComboBox grpCodCmb, subLNoCmb;     
            #endregion

            try
            {
                #region grpCod
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    form = itemEvent.CurrentForm;

                    try
                    {
                        // Freezing keeps the form from redrawing during the refill. The finally
                        // block unfreezes it even when an exception escapes.
                        form.Freeze(true);
                        grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;


                        subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (!string.IsNullOrEmpty(grpCodCmb.Selected.Value))
                        {
                            ItemPropertyTools.SetSubgroupValidValues(grpCodCmb.Selected.Value, subLNoCmb);
                            IItemProperty header = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemProperty) as IItemProperty;
                            (header as UIUDOBean).LoadFromForm(form);
                            // Setting the value to 0 clears the earlier subgroup choice, which may
                            // not be among the new group's values. LoadToForm then shows the
                            // cleared value.
                            header.U_SubGrpLineNo = 0;
                            (header as UIUDOBean).LoadToForm(form);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnValidateAfter
        /// <summary>
        /// Runs only when the value really changed and the item is one listed in
        /// controlsToValidate. A round trip from the form to the document and back re-renders the
        /// form from the document's state.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region fields
            Form form;
            IItemProperty header;
            #endregion

            try
            {
                #region item changed
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    form = itemEvent.CurrentForm;
                    header = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemProperty) as IItemProperty;
                    try
                    {
                        form.Freeze(true);
                        (header as UIUDOBean).LoadFromForm(form);
                        (header as UIUDOBean).LoadToForm(form);
                      
                    }
                    catch (Exception ex)
                    {
                        // Unlike the other handlers, a refresh failure is reported on the status
                        // bar and not rethrown, so the validate event itself completes.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnFormLoadAfter
        /// <summary>
        /// Empty body: no extra action on form load.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region fields
            #endregion  
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnFormResizeAfter
        /// <summary>
        /// Keeps the rectangle item 10 pixels larger than the words matrix in both directions. For
        /// example, a 400×200 matrix gives a 410×210 rectangle.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region fields
            Form form;
            Items items;
            SAPbouiCOM.Item iprWrdRct, iprWrdMtx;
            #endregion  

            try
            {
                #region iprWrdRct size
                form = itemEvent.CurrentForm;
                items = form.Items;
                iprWrdRct = items.Item("iprWrdRct");
                iprWrdMtx = items.Item("iprWrdMtx");

                try
                {
                    iprWrdRct.Height = iprWrdMtx.Height + 10;
                    iprWrdRct.Width = iprWrdMtx.Width + 10;
                }
                finally
                {
                    // The COM references obtained above are released in finally, including the
                    // form taken from the event, whether or not the resize succeeds.
                    Memory.ReleaseComObject(iprWrdMtx);
                    Memory.ReleaseComObject(iprWrdRct);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
                #endregion

         
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        #endregion
        #region OnChooseFromListAfter
        /// <summary>
        /// Copies the words chosen in the word list into the matrix. The first chosen word
        /// overwrites the line the list was opened from, and each further word is appended as a new
        /// line.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region fields
            IChooseFromListEvent CFLEvent;
            Form form;
            IItemProperty header;
            int rowNo;
            string wordCode;
            #endregion
            try
            {
                #region cfl_word
                CFLEvent = itemEvent.CFL_Event;
                form = itemEvent.CurrentForm;

                // When no objects are selected, nothing is loaded or written.
                if (CFLEvent.SelectedObjects != null)
                {
                    header = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemProperty) as IItemProperty;
                    (header as UIUDOBean).LoadFromForm(form);

                    if (CFLEvent.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (rowNo = 0; rowNo < CFLEvent.SelectedObjects.Rows.Count; rowNo++)
                        {
                            wordCode = CFLEvent.SelectedObjects.GetValue("U_WordCode", rowNo);

                            if (rowNo == 0)
                            {
                                header.Words.SetCurrentLine(CFLEvent.Row - 1 + rowNo);
                            }
                            else
                            {
                                header.Words.Add();
                            }
                            header.Words.U_WordCode = wordCode;
                        }

                        (header as UIUDOBean).LoadToForm(form);
                        // A form in add mode keeps that mode. Any other mode is switched to update
                        // mode so the changed lines can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnFormStatusChanged
        /// <summary>
        /// Reacts to two menu UIDs by resetting the group and subgroup combo boxes. The rest of the
        /// form is left untouched.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            #region fields
            Form form;           
            ComboBox grpCodCmb;
            #endregion
            try
            {
                #region FIND_MODE
                if(menuEvent.MenuUID== "1282")
                {
                    form = menuEvent.CurrentForm;
                    try
                    {
                        // Under menu 1282, group values are reloaded and the subgroup list is
                        // emptied. Subgroups are refilled later, when a group is chosen in
                        // OnComboSelectAfter.
                        if (form.Items.Count > 0)
                        {
                            ComboBox subLNoCmb;
                            grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                            subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                            if (grpCodCmb !=null && subLNoCmb != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(grpCodCmb);

                                // Removal runs from the last index down, because removing by index
                                // shifts the later entries. A forward loop would skip every other
                                // value.
                                for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                                {
                                    subLNoCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                #endregion

                #region ADD_MODE
                // Under menu 1281, both combo lists are emptied completely and no values are
                // reloaded here.
                if (menuEvent.MenuUID == "1281")
                {


                    form = menuEvent.CurrentForm;
                    try
                    {
                        grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox subLNoCmb;
                        subLNoCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (grpCodCmb != null && subLNoCmb != null)
                        {
                            for (int i = grpCodCmb.ValidValues.Count; i > 0; i--)
                            {
                                grpCodCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }

                            for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                            {
                                subLNoCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnEveryEvent
        /// <summary>
        /// Empty body: no action for the catch-all event.
        /// </summary>
        public override void OnEveryEvent(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            #region fields
            #endregion  
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region HandleEvent
        /// <summary>
        /// Returns true only when the event's FormTypeEx is DORBEFEN_ItemPrp, so the handlers above
        /// run only for this form type.
        /// </summary>
        public override bool HandleEvent(ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            #region fieleds
            bool result = false;
            #endregion
            try
            {
                result = itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception ex)
            {
                throw;
            }
            return result;
        }
        #endregion
        #region OnFormActivateAfter
        /// <summary>
        /// Forwards form activation to BusinessPartnerRelationsForm.OnParentFormActivate along with
        /// the event.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region fields
            #endregion
            try
            {
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);

            }
            catch (Exception ex)
            {
                throw;
            }

        }
        #endregion

        #region InitializeFormResizeInfo
        public void InitializeFormResizeInfo()
        {
            #region fields
            #endregion
            try
            {
                // The layout path is built from Environment.CurrentDirectory, so it depends on the
                // process's working directory at construction time.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region GetWordCode
        private string GetWordCode(string wordCode)
        {
            #region fields
            CylaLia.Core.DI.Database.CTRecordset rst;
            CylaLia.Core.DI.Database.QueryManager query;
            #endregion
            try
            {
                if (string.IsNullOrEmpty(wordCode))
                {
                    return string.Empty;
                }

                query = new CylaLia.Core.DI.Database.QueryManager();
                query.SimpleTableName = "@DORBEFEN_OWRD";
                query.SetSimpleResultFields(new[] { "Code" });
                query.SetSimpleWhereFields(new[] { "U_WordCode" });

                // The recordset is disposed by the using block once Code has been read from its
                // current record.
                using (rst = query.ExecuteSimpleParameters(string.Empty, wordCode))
                {
                    if (rst.RecordCount == 0)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return rst.Fields.Item("Code").Value;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        #endregion
        #region SetCflConditions  
        /// <summary>
        /// Builds one bracketed condition, U_ItemProp equal to "Y". A new Conditions object is
        /// created on every call, so conditions never pile up across openings.
        /// </summary>
        private Conditions SetCflConditions()
        {
            #region fields
            Conditions cons;
            #endregion
            try
            {
                cons = new Conditions();

                Condition con = cons.Add();
                con.BracketOpenNum = 1;
                con.Alias = "U_ItemProp";
                con.Operation = BoConditionOperation.co_EQUAL;
                con.CondVal = "Y";
                con.BracketCloseNum = 1;

                return cons;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
