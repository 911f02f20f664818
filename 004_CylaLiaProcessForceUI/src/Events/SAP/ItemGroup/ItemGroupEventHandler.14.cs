/*
 * Handles item clicks on the form selected by the EnableEvent attribute, opening the export,
 * batch-number or serial-number template master data form for the current item group. For each of
 * the three link items, the template code comes from one of two places, chosen by a per-group
 * inherit flag: either a form user data source or the group's own "OITB" record at row 0. The
 * click is always cancelled so the form's own handling does not run. The other before-event
 * overrides do nothing beyond rethrowing.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("63")]
    class ItemGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemGroupEventHandler()
        {
            // The list starts empty, and no code in this class adds to it.
            ItemsToValidate = new List<string>();
        }

        /// <summary>
        /// Runs before the click is processed, so cancelling the bubble here stops the form's
        /// default action for the three template items.
        /// </summary>
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "ExETnk")
                {
                    Form form = itemEvent.CurrentForm;
                    DBDataSource dbitmGroup = form.DataSources.DBDataSources.Item("OITB");
                    string exportTemplate = string.Empty;

                    // Only an exact "Y" after trimming selects the user data source. A blank value
                    // or any other value falls back to the group's own stored template code.
                    if (dbitmGroup.GetValue("U_Inherit", 0).Trim() == "Y")
                    {
                        exportTemplate = form.DataSources.UserDataSources.Item("U_ExpTmpl").Value.Trim();
                    }
                    else
                    {
                        exportTemplate = dbitmGroup.GetValue("U_ExpTmpl", 0).Trim();
                    }

                    // An empty template code opens nothing, but the bubble is still cancelled
                    // below, so the click has no visible effect.
                    if (!String.IsNullOrEmpty(exportTemplate))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_ExpExtTempl", exportTemplate, (ObjectTypes)CylaLia.ProcessForce.API.Constants.Database.DBMasterDataTables.ExportTemplatesHeader.ObjectType, false);
                    }
                    // This runs whether or not a form was opened.
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID == "btmTmpLb")
                {
                    Form form = itemEvent.CurrentForm;
                    DBDataSource dbitmGroup = form.DataSources.DBDataSources.Item("OITB");
                    string batchTemplate = string.Empty;

                    // This follows the same two-source rule as the export template, but uses the
                    // batch-specific inherit flag and fields.
                    if (dbitmGroup.GetValue("U_InheritBatch", 0).Trim() == "Y")
                    {
                        batchTemplate = form.DataSources.UserDataSources.Item("U_BtchTmpl").Value.Trim();
                    }
                    else
                    {
                        batchTemplate = dbitmGroup.GetValue("U_BtchTmpl", 0).Trim();
                    }

                    if (!String.IsNullOrEmpty(batchTemplate))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_68", batchTemplate, (ObjectTypes)CylaLia.ProcessForce.API.Constants.Database.DBMasterDataTables.BatchNumberTemplateHeader.ObjectType, false);
                    }
                    SetBubbleEvent(false);
                }

                // This is a separate if rather than part of the chain above, but the item IDs
                // differ, so at most one branch runs per click.
                if (itemEvent.ItemUID == "serTmpLb")
                {
                    Form form = itemEvent.CurrentForm;
                    DBDataSource dbitmGroup = form.DataSources.DBDataSources.Item("OITB");
                    string serialTemplate = string.Empty;

                    if (dbitmGroup.GetValue("U_InheritSerial", 0).Trim() == "Y")
                    {
                        serialTemplate = form.DataSources.UserDataSources.Item("U_SrlTmpl").Value.Trim();
                    }
                    else
                    {
                        serialTemplate = dbitmGroup.GetValue("U_SrlTmpl", 0).Trim();
                    }

                    if (!String.IsNullOrEmpty(serialTemplate))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_69", serialTemplate, (ObjectTypes)CylaLia.ProcessForce.API.Constants.Database.DBMasterDataTables.SerialNumberTemplateHeader.ObjectType, false);
                    }
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // The bare throw passes the same exception to the caller and keeps its original
                // stack trace.
                throw;
            }
        }

        /// <summary>
        /// This handler and the ones below have empty bodies, so these events pass through
        /// unchanged.
        /// </summary>
        [Log]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }

        }

        [Log]
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }

        }

        [Log]
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }

        }

        [Log]
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }

        }
    }
}
