/*
 * Handles events for forms of the bound type. After a Tab or Enter in the FGCode column of a new
 * row, it looks up a stored ingredient category by that row's LineId and copies its values into
 * the row. Other handlers reset the thread's UI culture after close, relayout controls after
 * resize, enable the Add menu on menu highlight, and restore default entries after print. Each
 * handler calls its base implementation first.
 */
using System;
using System.Collections.Generic;
using System.Text;

using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.SBO;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Common;
using SAPbouiCOM;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Bound by this attribute to the form type "DORBEFEN_IdgCategory", so these handlers only run for
    /// events on forms of that type.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormCloseAfter(FormUID, ref itemEvent);

            // Runs after the base close handling, so later work on this thread uses the culture
            // from Resources.Localization.
            System.Threading.Thread.CurrentThread.CurrentUICulture = Resources.Localization.Culture;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeAfter(FormUID, ref itemEvent);

            // Relayout happens after the base resize handling, so the controls fit the form's new
            // size.
            ResizeControls.ResizeByForm(FormUID);
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);

            // The form's object is fetched before the condition because its IsAddRow result is one
            // of the conditions.
            IngridientCategorySBO mySbo = (IngridientCategorySBO)SBOBase.SBOFactory.GetBaseObject<IngridientCategorySBO>(FormUID);
            // Runs only on a new row, after the key is handled, in the FGCode column, when Tab
            // (9) or Enter (13) is pressed, so that the finished-good code is being confirmed.
            if (mySbo.IsAddRow() && itemEvent.BeforeAction == false && itemEvent.ColUID == "FGCode" && (itemEvent.CharPressed == 9 || itemEvent.CharPressed == 13))
            {
                // These are declared outside the try block so the finally block can tell whether
                // GetForm returned a form before it unfreezes it.
                Matrix mtx = null;
                EditText tmpET = null;
                IEditableEntriesFormItem tmpEntryItem = null;
                Form tmpForm = null;
                try
                {
                    tmpForm = SBOUIHelper.GetForm(FormUID);
                    // The form stays frozen while several cells are written, and the finally block
                    // unfreezes it whether or not an exception is thrown.
                    tmpForm.Freeze(true);
                    tmpET = (EditText)tmpForm.Items.Item("FGCode").Specific;
                    tmpEntryItem = SBOBase.SBOFactory.GetItemUIObject<IEditableEntriesFormItem>(tmpForm.TypeEx);
                    // The matrix is resolved through FGCode's bound table name, the same table
                    // name that SetCurrentLine and SetEntryValue use below.
                    mtx = tmpEntryItem.GetMatrix(tmpForm, tmpET.DataBind.TableName);

                    int rowindex = itemEvent.Row;
                    // The only lookup condition is the LineId cell of the row that raised the
                    // event.
                    BoldVarsValuesPairs pairs = new BoldVarsValuesPairs(new KeyValuePair<string, string>("LineId", mtx.Columns.Item("LineId").Cells.Item(rowindex).Specific.Value));

                    List<IIngredientCategory> cats = SBOBase.DbContext.GetItemsByCondition<IIngredientCategory>(AbstractDbContext.ByRowCLIID, pairs);
                    // More than one match raises an error that the catch below shows on the status
                    // bar. No match leaves the row unchanged.
                    if (cats.Count > 1)
                        throw new Exception(Resources.Localization.GetString("DORBEFEN.CtFGCode.MoreThanOneEntry") + ": " + tmpET.Value);
                    else if (cats.Count > 0)
                    {

                        // The row is made current first because the SetEntryValue calls below take
                        // no row index of their own.
                        tmpEntryItem.SetCurrentLine(tmpForm, tmpET.DataBind.TableName, rowindex);

                        // The row is flagged as edited before its fields are filled.
                        mtx.Columns.Item("isEdited").Cells.Item(rowindex).Specific.Value = "Y";

                        tmpEntryItem.SetEntryValue(tmpForm, tmpET.DataBind.TableName, IngredientCategory.IngredientCategoryItemCode, cats[0].IngredientCategoryItemCode);
                        tmpEntryItem.SetEntryValue(tmpForm, tmpET.DataBind.TableName, IngredientCategory.IngredientCategoryItemName, cats[0].IngredientCategoryItemName);
                        tmpEntryItem.SetEntryValue(tmpForm, tmpET.DataBind.TableName, IngredientCategory.FGCodeDescription, cats[0].FGCodeDescription);
                        tmpEntryItem.SetEntryValue(tmpForm, tmpET.DataBind.TableName, IngredientCategory.ConsumptionPeriod, cats[0].ConsumptionPeriod);
                        tmpEntryItem.SetEntryValue(tmpForm, tmpET.DataBind.TableName, IngredientCategory.PercentageOfOnHandUsageForLastConsumption, cats[0].PercentageOfOnHandUsageForLastConsumption);
                        tmpEntryItem.SetEntryValue(tmpForm, tmpET.DataBind.TableName, IngredientCategory.DoNotUseLessThan, cats[0].DoNotUseLessThan);
                        tmpEntryItem.SetEntryValue(tmpForm, tmpET.DataBind.TableName, IngredientCategory.PercentageUsedAsMinOnHand, cats[0].PercentageUsedAsMinOnHand);
                        tmpEntryItem.SetEntryValue(tmpForm, tmpET.DataBind.TableName, IngredientCategory.SafetyBufferDays, cats[0].SafetyBufferDays);

                        // A stored "D" is written as "0". Any other value is written as "1", so
                        // "N" also becomes "1".
                        if (cats[0].IsItemBatchManaged.Equals("D"))
                        {
                            tmpEntryItem.SetEntryValue(tmpForm, tmpET.DataBind.TableName, IngredientCategory.IsItemBatchManaged, "0");
                        }
                        else
                        {
                            tmpEntryItem.SetEntryValue(tmpForm, tmpET.DataBind.TableName, IngredientCategory.IsItemBatchManaged, "1");
                        }

                        tmpEntryItem.SetEntryValue(tmpForm, tmpET.DataBind.TableName, IngredientCategory.ConstantForMinimumOnHand, cats[0].ConstantForMinimumOnHand);

                        // Set only after the copy succeeds. The key press has already been
                        // handled at this point, so this does not consume it.
                        itemEvent.BubbleEvent = false;
                    }
                }
                catch (Exception ex)
                {
                    // Lookup and copy errors are shown as a short error message on the status bar
                    // and are not rethrown.
                    SBO_Application.SetStatusBarMessage(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, true);
                }
                finally
                {
                    if (tmpForm != null)
                        tmpForm.Freeze(false);
                }
            }
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);

            // FormUID is compared against the setup form's identifier, and the Add menu item is
            // enabled for every other form.
            if (FormUID != (String)Forms.ProcessForceSetup)
            {
                SBOUIHelper.EnableMenuItems(new List<string> { MenuUIDs.StandardMenuItems.Add });
            }
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);

            IngridientCategorySBO mySbo = (IngridientCategorySBO)SBOBase.SBOFactory.GetBaseObject<IngridientCategorySBO>(FormUID);
            // Default entry values are reapplied only while the form is on a new row.
            if (mySbo.IsAddRow())
            {
                mySbo.SetDefaultEntryValues();
            }
        }
    }
}
