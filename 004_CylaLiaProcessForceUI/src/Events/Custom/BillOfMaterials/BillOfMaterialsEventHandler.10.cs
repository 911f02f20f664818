/*
 * Handles the bill-of-materials form: it refits the layout after a resize, shows the pane for the
 * clicked tab, empties combo box value lists, and fills a revision combo box for an item. The
 * resize handler and the event-based SwitchPanel both write the shared form field. The resize
 * handler then reads it, so the later layout call acts on whichever form was stored last. Tab
 * handling changes the pane level, which matrix the form settings act on, and whether the remark
 * label and box are shown. Errors in panel switching go to the status bar instead of being thrown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    using static CylaLia.ProcessForce.API.Tools.ItemUtils;
    [EnableEvent("DORBEFEN_OBOMCode")]
    [Log(AttributePriority = 2)]
    internal partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only this form type runs the restore helper. Any other type goes straight to the
            // resizer with the form already stored in the field.
            if (itemEvent.FormTypeEx == "DORBEFEN_OBOMCode")
            {
                // A resize is ignored while the helper has post-resize handling turned off, before
                // the form is loaded, or when the helper classes the event as a minimize or
                // maximize.
                if (formRestoreAdjHelper.DisableEventAfterResize || !formRestoreAdjHelper.IsFormLoaded(FormUID)
                    || formRestoreAdjHelper.IsOptMinMax(ref itemEvent))
                    return;
                // The form is fetched by the event's UID so the restore helper and the resizer
                // both act on the form that raised the event. The helper runs first, and the
                // resizer lays out after it.
                form = application.Forms.Item(itemEvent.FormUID);
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                formresizer.Resize(ref form);
            }
            else
                formresizer.Resize(ref form);
        }

        /// <summary>
        /// Takes the form from the event and stores it in the shared field, then applies the same
        /// tab-to-pane mapping as the overload that receives a form. An item UID that matches no
        /// tab changes nothing.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "tab_0")
                {
                    // Freezing around the changes makes the pane, settings matrix and remark
                    // controls update together before the form redraws.
                    form.Freeze(true);
                    form.PaneLevel = 1;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Attachment";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tab_1")
                {
                    // Совместная продукция
                    form.Freeze(true);
                    form.PaneLevel = 2;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "CoProducts";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tab_2")
                {
                    // Фантомы
                    form.Freeze(true);
                    form.PaneLevel = 3;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Phantoms";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tab_3")
                {
                    // Состав
                    form.Freeze(true);
                    form.PaneLevel = 4;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Items";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tab_6")
                {
                    // Отходы
                    form.Freeze(true);
                    // Tab UIDs do not match pane numbers one to one: tab_6 opens pane 7.
                    form.PaneLevel = 7;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Scraps";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tab_8")
                {
                    // This tab only moves the pane. The settings target and remark visibility stay
                    // as the previous tab left them.
                    form.Freeze(true);
                    form.PaneLevel = 8;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tabDash")
                {
                    // Дашборд 
                    form.Freeze(true);
                    // The dashboard uses pane 21 and turns form settings off, so no matrix is
                    // assigned for it.
                    form.PaneLevel = 21;
                    form.Settings.Enabled = false;
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception while switching, such as a missing item UID, is shown as a long
                // error message on the status bar.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Does the same work as the event-based overload, but for a form passed in by the caller.
        /// It never touches the shared form field.
        /// </summary>
        private void SwitchPanel(string ItemUID, Form form)
        {
            try
            {
                if (ItemUID == "tab_0")
                {
                    form.Freeze(true);
                    form.PaneLevel = 1;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Attachment";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (ItemUID == "tab_1")
                {
                    // Совместная продукция
                    form.Freeze(true);
                    form.PaneLevel = 2;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "CoProducts";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (ItemUID == "tab_2")
                {
                    // Фантомы
                    form.Freeze(true);
                    form.PaneLevel = 3;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Phantoms";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (ItemUID == "tab_3")
                {
                    // Состав
                    form.Freeze(true);
                    form.PaneLevel = 4;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Items";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (ItemUID == "tab_6")
                {
                    // Отходы
                    form.Freeze(true);
                    form.PaneLevel = 7;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Scraps";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (ItemUID == "tab_8")
                {
                    form.Freeze(true);
                    form.PaneLevel = 8;
                    form.Freeze(false);
                }
                else if (ItemUID == "tabDash")
                {
                    // Дашборд 
                    form.Freeze(true);
                    form.PaneLevel = 21;
                    form.Settings.Enabled = false;
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Empties the combo box's value list by removing the first entry as many times as there
        /// were entries at the start.
        /// </summary>
        public void ClearComboBox(ComboBox comboBox)
        {
            if (comboBox.ValidValues.Count > 0)
            {
                // The count is read once because every removal shrinks the list. With three values
                // and a live count as the bound, the loop would stop after two removals at index 1
                // versus count 1 and leave one value behind.
                int ValidValuesCount = comboBox.ValidValues.Count;
                for (int index = 0; index < ValidValuesCount; index++)
                    comboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
        }

        /// <summary>
        /// Does the same clearing directly on a ValidValues collection, always removing the entry
        /// at position 0.
        /// </summary>
        public void ClearComboBox(ValidValues comboBox)
        {
            if (comboBox.Count > 0)
            {
                int ValidValuesCount = comboBox.Count;
                for (int index = 0; index < ValidValuesCount; index++)
                    comboBox.Remove(0, BoSearchKey.psk_Index);
            }
        }

        /// <summary>
        /// Заполнение списка ревизий в ведомости материалов
        /// </summary>
        /// <param name="comboBox"></param>
        [Log("detailed")]
        internal static bool GetRevisions(string ItemCode, ComboBox comboBox, out string revCode)
        {
            revCode = string.Empty;
            try
            {
                // Asks for the item's revisions with an empty first argument. Each key becomes a
                // combo value and each value becomes its description. The entries are added to
                // whatever the combo box already holds, since it is not cleared first.
                var dct = ItemDetails.GetListOfRevisonsForItem(string.Empty, ItemCode);
                foreach (var item in dct)
                    comboBox.ValidValues.Add(item.Key, item.Value);
                if (dct.Count == 0)
                    revCode = string.Empty;
                else
                {
                    // The default revision is the first key in the dictionary's enumeration order.
                    var firstRev = dct.First();
                    revCode = firstRev.Key;
                }
                // The result is true only when the item has exactly one revision. With none or
                // with several it is false, even though revCode holds the first key whenever any
                // exist.
                if (dct.Count == 1)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                // If fetching or adding fails, the combo box is emptied. revCode is still empty
                // because it is set only after every value has been added, and the method returns
                // false.
                UITools.ClearComboBox(comboBox);
            }
            return false;
        }
    }
}
