/*
 * Handles the UI item and menu events of forms whose FormTypeEx is "DORBEFEN_ItemPrp", which is
 * the only form type HandleEvent accepts. Most handlers follow one pattern: build an item property
 * document through UdoFactoryClass, fill it from the form with LoadFromForm, change header fields
 * or lines of its Words collection, and write it back with LoadToForm. Picking a group refills the
 * subgroup combo, and the word code choose-from-list is limited to flagged records and writes each
 * chosen row into the words matrix. Link buttons open master data forms. The two menu events
 * refill or empty the combos, and a resize keeps a rectangle framing the matrix.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal class ItemPropertyEventHandler : ApplicationItemEvent
    {
        public ItemPropertyEventHandler()
        {
            // OnValidateAfter reads this list, so a changed value in one of these two items is the
            // only thing that makes it reload the form.
            controlsToValidate = new List<string>
            {
                "prpCodTbx",
                "iprWrdMtx"
            };

            // Runs in the constructor, so formresizer is set before any event reaches this
            // handler.
            InitializeFormResizeInfo();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both links open the same master data form keyed by the group code. The subgroup
                // link does not pass a subgroup line.
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    var form = itemEvent.CurrentForm;
                    // Reading the whole document from the form gives the group code as it is on
                    // screen, including unsaved edits.
                    var repo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    ((repo as UIUDOBean)).LoadFromForm(form);
                    if (!string.IsNullOrEmpty(repo.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", repo.U_GrpCode, true);
                        // Bubbling is stopped only when a form was opened. With an empty group
                        // code, the default link behaviour still runs.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the word code column of the words matrix is handled. Links in other columns
                // or items keep their default behaviour.
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;
                        var repo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                        ((repo as UIUDOBean)).LoadFromForm(form);
                        repo.Words.SetCurrentLine(itemEvent.Row - 1);
                        // The matrix holds U_WordCode, but the master data form is opened by the
                        // record's Code, which GetWordCode looks up.
                        var wordCode = GetWordCode(repo.Words.U_WordCode);
                        if (!string.IsNullOrEmpty(wordCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        // This sits in finally, so the default link handling never runs for this
                        // column, even when the lookup throws or finds no code.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                //Load counter
                try
                {
                    // The "Load" user data source counts matrix loads to suppress. Each load with
                    // a positive value decrements it and is cancelled, so a value of 2 cancels the
                    // next two loads and lets the third through. If the data source does not exist
                    // or its value is not a number, the exception is swallowed and the load
                    // proceeds.
                    var currVal = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (currVal > 0)
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = (currVal - 1).ToString();
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception)
                {
                    //Load first time. No user source yet.
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    // The conditions are rebuilt and applied each time the list opens, before the
                    // user sees any rows.
                    form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing suspends redraw while several controls change. The finally
                        // block unfreezes even on error, so the form is never left frozen.
                        form.Freeze(true);
                        var grpCodCmb = (form.Items.Item("grpCodCmb").Specific as ComboBox);
                        var subLnoCmb = (form.Items.Item("subLNoCmb").Specific as ComboBox);
                        if (!string.IsNullOrEmpty(grpCodCmb.Selected.Value))
                        {
                            // Only a non-empty group refills the subgroup combo with that group's
                            // values.
                            ItemPropertyTools.SetSubgroupValidValues(grpCodCmb.Selected.Value, subLnoCmb);

                            var repo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                            ((repo as UIUDOBean)).LoadFromForm(form);
                            // The subgroup line is reset to 0 so a subgroup chosen under the
                            // previous group is not kept.
                            repo.U_SubGrpLineNo = 0;
                            ((repo as UIUDOBean)).LoadToForm(form);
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged is checked so that leaving a control without editing it does not
                // trigger a reload.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    var repo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    try
                    {
                        form.Freeze(true);
                        (repo as UIUDOBean).LoadFromForm(form);
                        (repo as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", e.Message);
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

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                var rect = items.Item("iprWrdRct");
                var matrix = items.Item("iprWrdMtx");
                try
                {
                    // The rectangle is kept 10 units larger than the matrix in each direction: a
                    // 400 by 200 matrix gives a 410 by 210 rectangle. Its position is not changed.
                    rect.Height = matrix.Height + 10;
                    rect.Width = matrix.Width + 10;
                }
                finally
                {
                    // COM references are released in reverse order of acquisition, including the
                    // form taken from the event.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rect);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                var form = itemEvent.CurrentForm;
                // Nothing is written when the event carries no selected objects.
                if (cflEvent.SelectedObjects != null)
                {
                    var repo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
                    (repo as UIUDOBean).LoadFromForm(form);
                    if (cflEvent.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            string firstWordCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                            if (i == 0)
                            {
                                repo.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                            }
                            else
                            {
                                repo.Words.Add();
                            }

                            repo.Words.U_WordCode = firstWordCode;
                        }

                        (repo as UIUDOBean).LoadToForm(form);
                        // Outside add mode the form is switched to update mode so the new lines
                        // count as a pending change. In add mode it is left as is, so a new record
                        // stays new.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // For menu "1282" the group combo is refilled and the subgroup combo emptied,
                // because subgroup values only follow from a chosen group. The step is skipped for
                // a form with no items.
                if (menuEvent.MenuUID == "1282")
                {
                    var form = menuEvent.CurrentForm;
                    try
                    {
                        if (form.Items.Count > 0)
                        {
                            var grpCodCmb = (form.Items.Item("grpCodCmb").Specific as ComboBox);
                            var subLnoCmb = (form.Items.Item("subLNoCmb").Specific as ComboBox);
                            if (grpCodCmb != null && subLnoCmb != null)
                            {
                                ItemPropertyTools.SetGroupValidValues(grpCodCmb);
                                // Values are removed by index from last to first so the remaining
                                // indices stay valid. With a count of 3, indices 2, 1 and 0 are
                                // removed. Removing upward from 0 would shift entries and skip
                                // some.
                                for (int i = subLnoCmb.ValidValues.Count; i > 0; i--)
                                {
                                    subLnoCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
                else if (menuEvent.MenuUID == "1281")
                {
                    // For menu "1281" both combos are emptied. Unlike the other branch, there is
                    // no check for a form with no items.
                    var form = menuEvent.CurrentForm;
                    try
                    {
                        var grpCodCmb = (form.Items.Item("grpCodCmb").Specific as ComboBox);
                        var subLnoCmb = (form.Items.Item("subLNoCmb").Specific as ComboBox);
                        if (grpCodCmb != null && subLnoCmb != null)
                        {
                            for (int i = grpCodCmb.ValidValues.Count; i > 0; i--)
                            {
                                grpCodCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }

                            for (int i = subLnoCmb.ValidValues.Count; i > 0; i--)
                            {
                                subLnoCmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This filter decides which events reach the handlers above. Events from any other
            // form type are ignored.
            var ret = itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            return ret;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Passes the activation event on to BusinessPartnerRelationsForm, with nothing
                // else done here.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process's current directory, so the layout file is
                // found only when the application runs from its install folder. A failure here
                // propagates out of the constructor.
                this.formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemProperty\\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }

        private string GetWordCode(string wordCode)
        {
            // An empty word code returns an empty string without querying the database.
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }

            // The query selects Code from "@DORBEFEN_OWRD" where U_WordCode matches the given
            // value. The first row's Code is returned, or an empty string when nothing matches,
            // and the record set is disposed either way.
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OWRD";
            queryManager.SetSimpleResultFields("Code");
            queryManager.SetSimpleWhereFields("U_WordCode");
            using (var rs = queryManager.ExecuteSimpleParameters("", wordCode))
            {
                if (rs.RecordCount == 0)
                {
                    return string.Empty;
                }

                return rs.Fields.Item("Code").Value;
            }
        }

        private Conditions SetCflConditions()
        {
            try
            {
                // A new object holds a single condition, U_ItemProp equal to "Y", inside one
                // bracket pair, so the list shows only records with that flag set.
                Conditions oConds = new Conditions();
                Condition oCond;

                oCond = oConds.Add();
                oCond.BracketOpenNum = 1;
                oCond.Alias = "U_ItemProp";
                oCond.Operation = BoConditionOperation.co_EQUAL;
                oCond.CondVal = "Y";
                oCond.BracketCloseNum = 1;

                return oConds;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
