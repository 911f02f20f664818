/*
 * Handles UI events for forms of type DORBEFEN_ItemPrp, and HandleEvent filters out every other
 * form. Most handlers create an empty item-property document through the UDO factory and fill it
 * from the form with LoadFromForm. Some then change it and write it back with LoadToForm, so the
 * open form itself is the state the handlers share. Other handlers fill or empty the group and
 * subgroup combo boxes, restrict and apply the word choose-from-list, open linked master-data
 * forms, and keep the words rectangle sized to the matrix.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only changes to the two item UIDs added here trigger the reload in OnValidateAfter.
        /// InitializeFormResizeInfo must run here so that formresizer holds the form's layout
        /// before any event arrives.
        /// </summary>
        public ItemPropertyEventHandler()
        {
			controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Both the group link and the subgroup link open the group master-data form DORBEFEN_30
        /// keyed by U_GrpCode. When no group code is on the form, nothing is opened and the bubble
        /// flag is left unchanged.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    // The document starts empty and is filled from the form, so U_GrpCode is the
                    // value currently shown on screen, including edits that are not saved yet.
                    IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_ITP) as IItemProperty;
                    (itemProperty as UIUDOBean).LoadFromForm(form);
                    if (!string.IsNullOrEmpty(itemProperty.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", itemProperty.U_GrpCode, true);
                        SetBubbleEvent(false);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Only the word code column of the words matrix is handled. The finally block clears the
        /// bubble flag on every path through the inner block, even when no code is found or the
        /// lookup throws.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_ITP) as IItemProperty;
                        (itemProperty as UIUDOBean).LoadFromForm(form);
                        itemProperty.Words.SetCurrentLine(itemEvent.Row - 1);
                        // The grid stores U_WordCode, but the master data form is opened by the
                        // record's Code. That Code is looked up in @DORBEFEN_OWRD first.
                        string wordCode = GetWordCode(itemProperty.Words.U_WordCode);
                        // If the word code has no matching record, no form opens, but the bubble
                        // flag is still cleared in finally.
                        if (!string.IsNullOrEmpty(wordCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                        return;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The user data source "Load" works as a countdown of matrix loads to cancel. With a value
        /// of "2", the first load sets it to "1" and is cancelled, the second sets it to "0" and is
        /// cancelled, and the third goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    // A value that is missing or not numeric throws inside the inner try. That
                    // exception is swallowed, so the load goes ahead unchanged.
                    if (load > 0)
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {

                throw;
            }
        }

        /// <summary>
        /// The conditions are set each time before CFL_WordCode opens, so the list offers only
        /// records whose U_ItemProp is "Y".
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    form.ChooseFromLists.Item("CFL_WordCode").SetConditions(this.SetCflConditions());
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Changing the group refills the subgroup list for the new group. It also sets
        /// U_SubGrpLineNo to 0 on the form, so a subgroup line from the previous group is not kept.
        /// The form is frozen during the update, and finally unfreezes it even after the early
        /// return.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try { 
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        ComboBox cmbGroup = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox cmbSubgroup = form.Items.Item("subLNoCmb").Specific as ComboBox;

                        // If the group selection is empty, the subgroup list and the document are
                        // left as they are.
                        if (!string.IsNullOrEmpty(cmbGroup.Selected.Value))
                        {
                            ItemPropertyTools.SetSubgroupValidValues(cmbGroup.Selected.Value, cmbSubgroup);

                            IItemProperty itemProperty = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_ITP) as IItemProperty;
                            (itemProperty as UIUDOBean).LoadFromForm(form);
                            itemProperty.U_SubGrpLineNo = 0;
                            (itemProperty as UIUDOBean).LoadToForm(form);
                        }
                        return;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After a changed value in the property code box or the words matrix, the form is read
        /// into a document and written straight back, so the form shows the document's view of its
        /// data. A failure in this round trip goes to the status bar instead of propagating, and
        /// the form is always unfrozen.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
					Form form = itemEvent.CurrentForm;
					IItemProperty itemPropertyDoc = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_ITP) as IItemProperty;

					try
					{
						form.Freeze(true);
						(itemPropertyDoc as UIUDOBean).LoadFromForm(form);
						(itemPropertyDoc as UIUDOBean).LoadToForm(form);

					}
					catch(Exception oEx)
                    {
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", oEx.Message);
                    }
					finally
					{
						form.Freeze(false);
					}
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Keeps the rectangle 10 units larger than the matrix in each direction. For example, a
        /// 400 by 200 matrix gives a 410 by 210 box. The COM references are released in finally, in
        /// the reverse order they were obtained.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
					
					Form form;
					form = itemEvent.CurrentForm;
					Items items = form.Items;
					Item boxItem = items.Item("iprWrdRct");
					Item matrixItem = items.Item("iprWrdMtx");
					try
					{
					
						boxItem.Height = matrixItem.Height + 10;
						boxItem.Width = matrixItem.Width + 10;

					}
					finally
           				{
               					 CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixItem);
               					 CylaLia.Core.DI.Tools.Memory.ReleaseComObject(boxItem);
               					 CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
               					 CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            			}
					
            }
            catch (Exception e)
            {
                throw;
            }
        }
        
        public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                Form form = itemEvent.CurrentForm;
                if (cflEvent.SelectedObjects != null)
                {
                    IItemProperty itemPropertyDoc = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_ITP) as IItemProperty;
                    (itemPropertyDoc as UIUDOBean).LoadFromForm(form);
                    if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            string selectedValue = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                            if (i == 0)
                                itemPropertyDoc.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                            else
                                itemPropertyDoc.Words.Add();
                            // Only the U_WordCode column of each selected row is copied.
                            itemPropertyDoc.Words.U_WordCode = selectedValue; 
                        }
                        (itemPropertyDoc as UIUDOBean).LoadToForm(form);
                        // Outside add mode, the form is switched to update mode so the new words
                        // can be saved.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Menu events are told apart by MenuUID. For 1282, when the form has items, the group list
        /// is refilled and the subgroup list is emptied. For 1281, both lists are emptied. The null
        /// checks skip forms whose items are not combo boxes.
        /// </summary>
        public override void OnFormStatusChanged(ref Core.UI.Events.PMenuEvent menuEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        if (form.Items.Count > 0)
                        {
                            ComboBox cmbGroup = form.Items.Item("grpCodCmb").Specific as ComboBox;
                            ComboBox cmbSubgroup = form.Items.Item("subLNoCmb").Specific as ComboBox;
                            if (cmbGroup != null && cmbSubgroup != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(cmbGroup);
                                // Values are removed from the highest index down so the remaining
                                // indexes stay valid. For a count of 3, the loop removes 2, then
                                // 1, then 0.
                                for (int i = cmbSubgroup.ValidValues.Count; i > 0; i--)
                                    cmbSubgroup.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }

                        return;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }

                if (menuEvent.MenuUID == "1281")
                {
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        ComboBox cmbGroup = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        ComboBox cmbSubgroup = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (cmbGroup != null && cmbSubgroup != null)
                        {
                            for (int i = cmbGroup.ValidValues.Count; i > 0; i--)
                                cmbGroup.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            for (int i = cmbSubgroup.ValidValues.Count; i > 0; i--)
                                cmbSubgroup.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
            }
            catch(Exception e)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for the form type given in the class attribute, so the handlers above
        /// see no other forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception e)
            {

                throw;
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Forwards form activation to BusinessPartnerRelationsForm together with the whole
                // event.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process working directory, so the layout XML must
                // exist under UI\Forms\Custom\ItemProperty below it.
                formresizer = new Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception e)
            {

                throw e;
            }

        }


        #region Private methods

        private string GetWordCode(string wordCode)
        {
            if (String.IsNullOrEmpty(wordCode))
                return String.Empty;

            QueryManager manager = new QueryManager();
            manager.SimpleTableName = "@DORBEFEN_OWRD";
            manager.SetSimpleResultFields("Code");
            manager.SetSimpleWhereFields("U_WordCode");
            // The recordset is disposed by the using block on every return path.
            using (CTRecordset recordset = manager.ExecuteSimpleParameters(String.Empty, wordCode))
            {
                // No matching record gives an empty string, and the caller then opens no form.
                if (recordset.RecordCount == 0)
                    return String.Empty;
                return recordset.Fields.Item("Code").Value;
            }
        }
        
        /// <summary>
        /// Builds a conditions collection holding one bracketed condition, U_ItemProp equal to "Y".
        /// The collection is created from its COM class id, and a new one is built for each call
        /// from OnChooseFromListBefore.
        /// </summary>
        private Conditions SetCflConditions()
        {
            try
            {
                Conditions conditions = (Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
                Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                condition.Alias = "U_ItemProp";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = "Y";
                condition.BracketCloseNum = 1;
            
                return conditions;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion
    }
}
