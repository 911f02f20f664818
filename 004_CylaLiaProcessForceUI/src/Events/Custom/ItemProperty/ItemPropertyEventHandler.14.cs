/*
 * Handles SAP UI events for forms of type "DORBEFEN_ItemPrp", reacting before or after link
 * presses, matrix loads, choose-from-list picks, combo changes, validation, resizing and form
 * status changes. Most handlers create an empty IItemProperty through UdoFactoryClass, fill it
 * with LoadFromForm, change it and write it back with LoadToForm, so the form's data sources are
 * the only state they share. The link handlers open related master-data forms and cancel the
 * default action with SetBubbleEvent(false). Status-change menus refill or empty the group and
 * subgroup combo boxes, and a resize keeps a rectangle sized to frame the words matrix.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    using System;
    using System.Collections.Generic;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemProperty;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
    using SAPbouiCOM;
    using PostSharp.Patterns.Diagnostics;
    using CylaLia.Core.DI.Tools;

    [EnableEvent("DORBEFEN_ItemPrp")]
    [Log]
    internal class ItemPropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Lists the two controls whose changes make OnValidateAfter refresh the form, then loads
        /// the layout definition used for resizing.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
            this.InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both links, the one beside the group code and the one beside the subgroup line,
                // open the same group record, chosen by U_GrpCode.
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    Form form = itemEvent.CurrentForm;
                    // The empty key gives a fresh document that only holds the values read from
                    // the form; nothing is loaded from the database here.
                    IItemProperty group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoItemProperty) as IItemProperty;
                    group.LoadFromForm(form);

                    // With no group chosen nothing happens, and the press goes on to its default
                    // handling.
                    if (!string.IsNullOrEmpty(group.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", group.U_GrpCode, true);
                        // Cancels the default link action so that only the custom master-data form
                        // opens.
                        this.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        IItemProperty group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoItemProperty) as IItemProperty;
                        group.LoadFromForm(form);
                        group.Words.SetCurrentLine(itemEvent.Row - 1);
                        // The matrix holds the U_WordCode value, and GetWordCode turns it into the
                        // record's Code, which is the key used to open the form.
                        string wordCode = GetWordCode(group.Words.U_WordCode);
                        if (!string.IsNullOrEmpty(wordCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        // Runs even when the lookup throws or finds nothing, so the default link
                        // action is cancelled in every case.
                        this.SetBubbleEvent(false);
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // "Load" works as a countdown: while it is positive, each matrix load is
                    // cancelled and the count drops by one. A value of 2 cancels the next two
                    // loads. A value that won't parse ends in the ignored catch, and the load goes
                    // ahead.
                    int lastLoadNo = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (lastLoadNo > 0)
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = (lastLoadNo - 1).ToString();
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    // The filter is set again each time the list opens, so it offers only words
                    // whose U_ItemProp is "Y".
                    form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        

        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // When the group changes, the subgroup choices are rebuilt for the new group and
                // the stored subgroup line is reset to 0. This keeps a subgroup of the old group
                // from staying selected.
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while both combos and the data sources change.
                        // The finally block unfreezes the form even when an error is rethrown.
                        form.Freeze(true);
                        var grpComboBox = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        var subLnComboBox = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (!string.IsNullOrEmpty(grpComboBox.Selected.Value))
                        {
                            ItemPropertyTools.SetSubgroupValidValues(grpComboBox.Selected.Value, subLnComboBox);
                            var group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoItemProperty) as IItemProperty;
                            group.LoadFromForm(form);
                            group.U_SubGrpLineNo = 0;
                            group.LoadToForm(form);
                        }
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
            catch(Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only real edits to the listed controls count; a validate event with ItemChanged
                // false is ignored.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    IItemProperty group =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoItemProperty) as IItemProperty;
                    try
                    {
                        form.Freeze(true);
                        // Reading the form into the document and writing it straight back makes
                        // the form show the values as LoadToForm writes them. A failure only shows
                        // a status-bar message and is not rethrown.
                        group.LoadFromForm(form);
                        group.LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
            }
            catch(Exception )
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                Items items = form.Items;
                Item rectangleItem = items.Item("iprWrdRct");
                Item wordMatrixItem = items.Item("iprWrdMtx");
                try
                {
                    // Keeps the frame 10 units bigger than the matrix in each dimension, so a
                    // 300×200 matrix gets a 310×210 rectangle. The position is left as it is.
                    rectangleItem.Height = wordMatrixItem.Height + 10;
                    rectangleItem.Width = wordMatrixItem.Width + 10;
                }
                finally
                {
                    // The COM wrappers are released in reverse order of acquisition, including the
                    // form taken from the event, whether or not the resize succeeded.
                    Memory.ReleaseComObject(wordMatrixItem);
                    Memory.ReleaseComObject(rectangleItem);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception )
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                Form form = itemEvent.CurrentForm;
                // If nothing was selected, the form is left unchanged.
                if (cflEvent.SelectedObjects != null)
                {
                    IItemProperty group = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoItemProperty) as IItemProperty;
                    group.LoadFromForm(form);

                    if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            string wordCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                            if(i == 0)
                            {
                                group.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                            }
                            else
                            {
                                group.Words.Add();
                            }
                            group.Words.U_WordCode = wordCode;
                        }
                        group.LoadToForm(form);
                        // A new record stays in add mode. In any other mode, switching to update
                        // mode lets the change be saved.
                        if(form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // For this menu, the group combo is refilled and the subgroup combo emptied. For
                // "1281", both are emptied.
                if (menuEvent.MenuUID == "1282")
                {
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        // A form with no items yet is skipped, because looking up the combos would
                        // fail.
                        if (form.Items.Count > 0)
                        {
                            var grpComboBox = form.Items.Item("grpCodCmb").Specific as ComboBox;
                            var subLnComboBox = form.Items.Item("subLNoCmb").Specific as ComboBox;
                            if (grpComboBox != null && subLnComboBox != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(grpComboBox);
                                // Removing by index from the last one down keeps the remaining
                                // indices valid: a count of 3 removes 2, then 1, then 0.
                                for (int i = subLnComboBox.ValidValues.Count; i > 0; i--)
                                {
                                    subLnComboBox.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rethrowing with throw ex resets the stack trace to this line. The outer
                        // catch then rethrows it unchanged.
                        throw ex;
                    }
                }
                else if (menuEvent.MenuUID == "1281")
                {
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        var grpComboBox = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        var subLnComboBox = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        if (grpComboBox != null && subLnComboBox != null)
                        {
                            // Both combos are emptied from the last index to the first so each
                            // removal uses an index that still exists.
                            for (int i = grpComboBox.ValidValues.Count; i > 0; i--)
                            {
                                grpComboBox.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                            for(int i = subLnComboBox.ValidValues.Count; i > 0; i--)
                            {
                                subLnComboBox.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LogOptions(LogChildMethodCalls = false), Diagnosable]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events whose FormTypeEx matches this form reach the handlers above.
                return (itemEvent.FormTypeEx == "DORBEFEN_ItemPrp");

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The activation is passed on to BusinessPartnerRelationsForm.OnParentFormActivate
                // with the event unchanged.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public  void InitializeFormResizeInfo()
        {
            try
            {
                // The path depends on the process's current directory, so the XML is looked up
                // under that folder's UI\Forms\Custom\ItemProperty subfolder.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region private methods

        private string GetWordCode(string wordCode)
        {
            if(String.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }

            CylaLia.Core.DI.Database.QueryManager qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OWRD";
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[]{"U_WordCode"});
            using (var rs = qm.ExecuteSimpleParameters("", wordCode))
            {
                if (rs.RecordCount == 0)
                {
                    return string.Empty;
                }
                else
                {
                    // The recordset starts on its first row, so if several records share the word
                    // code, the first one's Code is returned.
                    return rs.Fields.Item("Code").Value;
                }
            }
        }

        /// <summary>
        /// Builds one condition, U_ItemProp equal to "Y", inside a single pair of brackets. It is
        /// rebuilt on every call to replace the list's conditions.
        /// </summary>
        private Conditions SetCflConditions()
        {
            try
            {
                Conditions cons = new Conditions();
                Condition con = cons.Add();
                con.BracketOpenNum = 1;
                con.Alias = "U_ItemProp";
                con.Operation = BoConditionOperation.co_EQUAL;
                con.CondVal = "Y";
                con.BracketCloseNum = 1;
                return cons;
            } 
            catch(Exception e)
            {
                throw e;
            }
        }

        #endregion
    }
}
