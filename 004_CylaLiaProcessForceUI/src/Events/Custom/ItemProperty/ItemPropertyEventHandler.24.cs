/*
 * Handles SAP Business One item and menu events for forms whose type is "DORBEFEN_ItemPrp", which
 * edit an item property with a group, a subgroup and a matrix of word codes. Most handlers follow
 * one pattern: create an empty item-property document through UdoFactoryClass, load it from the
 * form, read or change it, and write it back with LoadToForm while the form is frozen. Link
 * buttons and the word link column open related master data forms and cancel the default event.
 * Combo selection and Add/Find mode changes keep the group and subgroup combo lists in step.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemProp;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    class ItemPropertyEventHandler : ApplicationItemEvent    
    {
        /// <summary>
        /// Sets the item UIDs whose validation triggers a form refresh, then loads the resize
        /// layout; if that layout cannot be loaded, construction fails.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");

            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both link buttons open form "DORBEFEN_30" with the group code read from the form;
            // the subgroup link also uses the group code.
            if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
            {
                var form = itemEvent.CurrentForm;
                var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;

                document.LoadFromForm(form);

                // With no group code, the event bubbles and default link handling goes on.
                if (!string.IsNullOrEmpty(document.U_GrpCode))
                {
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_30", document.U_GrpCode, true);

                    this.SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the word code column of the words matrix is handled; other link columns keep
            // their default behaviour.
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;

                    document.LoadFromForm(form);
                    document.Words.SetCurrentLine(itemEvent.Row - 1);
                    // The matrix holds U_WordCode, but the master data form is opened by the
                    // table's Code key, so the value is translated first.
                    string wordCode = GetWordCode(document.Words.U_WordCode);

                    if (!string.IsNullOrEmpty(wordCode))
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // Bubbling is cancelled in every case for this column, even when no code was
                    // found or an exception was rethrown.
                    this.SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try 
	        {	        
		        // The "Load" user data source counts matrix loads still to be skipped. With "2",
		        // the first load stores "1" and is cancelled, the second stores "0" and is
		        // cancelled, and the third goes ahead. If the value cannot be read or converted,
		        // the exception is swallowed and the load goes ahead.
		        int sumToLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (sumToLoad > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (sumToLoad - 1).ToString();

                    this.SetBubbleEvent(false);
                }
	        }
	        catch (Exception){}
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                // Before the list opens, it is limited to records whose U_ItemProp equals "Y".
                form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    ComboBox grpComboBox = form.Items.Item("grpCodCmb").Specific as ComboBox;
                    ComboBox subLComboBox = form.Items.Item("subLNoCmb").Specific as ComboBox;

                    if (!string.IsNullOrEmpty(grpComboBox.Selected.Value))
                    {
                        // The subgroup combo is refilled with the subgroups of the newly chosen
                        // group.
                        ItemPropertyTools.SetSubgroupValidValues(grpComboBox.Selected.Value, subLComboBox);

                        var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;
                        document.LoadFromForm(form, true);

                        // The subgroup line is reset to 0 because the old subgroup belonged to the
                        // previous group.
                        document.U_SubGrpLineNo = 0;

                        document.LoadToForm(form);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // Unfreezing in finally keeps the form usable when an exception is rethrown.
                    form.Freeze(false);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only fires for a watched item whose value actually changed, so simply tabbing
            // through does not reload the form.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;

                try
                {
                    form.Freeze(true);
                    // Reading the form into the document and writing it straight back redisplays
                    // the data through the document's own load logic.
                    document.LoadFromForm(form, true);
                    document.LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Refresh errors are shown on the status bar instead of being rethrown.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }            
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            var items = form.Items;
            var itemBox = items.Item("iprWrdRct");
            var itemMatrix = items.Item("iprWrdMtx");

            try
            {
                // The rectangle is kept 10 pixels larger than the matrix in each direction: a 400
                // by 200 matrix gives a 410 by 210 box.
                itemBox.Height = itemMatrix.Height + 10;
                itemBox.Width = itemMatrix.Width + 10;                
            }
            finally
            {
                // All COM references taken here are released, including the form from the event,
                // even when resizing throws.
                Memory.ReleaseComObject(itemMatrix);
                Memory.ReleaseComObject(itemBox);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cllEvent = itemEvent.CFL_Event;
            var form = itemEvent.CurrentForm;

            // Nothing changes when no objects are returned.
            if (cllEvent.SelectedObjects != null)
            {
                var curentDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;
                curentDocument.LoadFromForm(form, true);

                if (cllEvent.ChooseFromListUID == "CFL_WordCode")
                {
                    for (int i = 0; i < cllEvent.SelectedObjects.Rows.Count; i++)
                    {
                        string wordCode = cllEvent.SelectedObjects.GetValue("U_WordCode", i);

                        if (i == 0)
                        {
                            curentDocument.Words.SetCurrentLine(cllEvent.Row - 1 + i);
                        }
                        else
                        {
                            curentDocument.Words.Add();                            
                        }

                        curentDocument.Words.U_WordCode = wordCode;
                    }

                    curentDocument.LoadToForm(form);

                    // A form in OK mode is moved to Update mode so the changed words can be saved;
                    // Add mode is left as it is.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }

        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            if (menuEvent.MenuUID == Consts.ADD_MODE) // Add
            {
                var frm = menuEvent.CurrentForm;
                try
                {
                    // Checks that the form has items before looking up the two combos by UID.
                    if (frm.Items.Count > 0)
                    {
                        var grpCmb = frm.Items.Item("grpCodCmb").Specific as ComboBox;
                        var subLCmb = frm.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (grpCmb != null && subLCmb != null)
                        {
                            // In Add mode the group list is refilled and the subgroup list emptied
                            // until a group is chosen.
                            ItemPropertyTools.SetGroupValidValues(grpCmb);
                            // Values are removed by index from the last one down, so removing one
                            // does not shift the indexes still to be removed.
                            for (int i = subLCmb.ValidValues.Count; i > 0; i--)
                                subLCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);                                                    
                        }                        
                    }                    
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            else if (menuEvent.MenuUID == Consts.FIND_MODE) // Find
            {
                var frm = menuEvent.CurrentForm;

                try
                {
                    var grpCmb = frm.Items.Item("grpCodCmb").Specific as ComboBox;
                    var subLCmb = frm.Items.Item("subLNoCmb").Specific as ComboBox;

                    if (grpCmb != null && subLCmb != null)
                    {
                        // In Find mode both combo lists are emptied.
                        for (int i = grpCmb.ValidValues.Count; i > 0; i--)
                            grpCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);

                        for (int i = subLCmb.ValidValues.Count; i > 0; i--)
                            subLCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to events from forms of type "DORBEFEN_ItemPrp".
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation is passed on to BusinessPartnerRelationsForm.OnParentFormActivate with
            // the same event.
            CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout XML path is resolved against the process's current directory, so it
                // depends on where the add-on is started from.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");                
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        class Consts
        {
            /// <summary>
            /// Menu UIDs that OnFormStatusChanged compares against to detect the switch to Add or
            /// Find mode.
            /// </summary>
            public const string ADD_MODE = "1282";
            public const string FIND_MODE = "1281";
        }

        #region Internal methods

        string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_WordCode");

            // The recordset is disposed by the using block on every return path.
            using (var rc = qm.ExecuteSimpleParameters("", wordCode))
            {
                if (rc.RecordCount == 0)
                {
                    return string.Empty;
                }
                return rc.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Builds one bracketed condition, U_ItemProp equal to "Y", which OnChooseFromListBefore
        /// applies to "CFL_WordCode".
        /// </summary>
        SAPbouiCOM.Conditions SetCflConditions()
        {
            try
            {
                SAPbouiCOM.Conditions oConds = new SAPbouiCOM.Conditions();
                SAPbouiCOM.Condition ccc = oConds.Add();
                ccc.BracketOpenNum = 1;
                ccc.Alias = "U_ItemProp";
                ccc.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                ccc.CondVal = "Y";
                ccc.BracketCloseNum = 1;
                return oConds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        /// <summary>
        /// Filled in the constructor and checked in OnValidateAfter.
        /// </summary>
        private List<string> controlsToValidate;
    }
}
