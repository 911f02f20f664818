/*
 * Handles button presses on the form registered through the attribute below, opening a linked
 * template record. For each of three buttons it reads a template code from row 0 of the OITB data
 * source, or from a form-level user data source when the matching inherit flag is "Y". It then
 * opens the matching master-data form with that code and cancels further handling of the press.
 * The remaining Before handlers contain no logic and only rethrow.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using Item = CylaLia.ProcessForce.Models.Item;
using CylaLia.ProcessForce.Models.Template;
using CylaLia.ProcessForce.UI.Presenters.Dialogs.ItemGroups;
using CylaLia.ProcessForce.API.UI;



namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")] // Item Group
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupEventHandler()
        {
            // Starts each handler instance with an empty ItemsToValidate list rather than null.
            ItemsToValidate = new List<string>();
        }

        /// <summary>
        /// Picks the branch by the pressed item's UID; presses on any other item pass through
        /// untouched and keep bubbling.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Export template button: resolves the export template code and opens it as a
                // company export template record.
                if (itemEvent.ItemUID == "ExETnk")
                {
                    Form form = itemEvent.CurrentForm;

                    DBDataSource dbSource = form.DataSources.DBDataSources.Item("OITB");

                    string code = string.Empty;

                    // Only an exact "Y" after trimming selects the user data source value; any
                    // other flag value, including empty, falls back to the group's own U_ExpTmpl
                    // column.
                    if (dbSource.GetValue("U_Inherit", 0).Trim() == "Y")
                    {
                        code = form.DataSources.UserDataSources.Item("U_ExpTmpl").Value.Trim();
                    }
                    else
                    {
                        code = dbSource.GetValue("U_ExpTmpl", 0).Trim();
                    }

                    // With no code resolved, no form opens, but the press is still cancelled
                    // below, so the button never performs its default action.
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_ExpExtTempl", code, API.Core.ObjectTypes.itCompanyExportTemplate, false);
                    }

                    // Stops the press from bubbling to the standard handling once the link has
                    // been processed.
                    SetBubbleEvent(false);
                }

                else if (itemEvent.ItemUID == "btmTmpLb")
                {
                    Form form = itemEvent.CurrentForm;

                    DBDataSource dbSource = form.DataSources.DBDataSources.Item("OITB");

                    string code = string.Empty;

                    // Same inherit-or-own lookup as the export branch, using the batch flag and
                    // batch template fields.
                    if (dbSource.GetValue("U_InheritBatch", 0).Trim() == "Y")
                    {
                        code = form.DataSources.UserDataSources.Item("U_BtchTmpl").Value.Trim();
                    }
                    else
                    {
                        code = dbSource.GetValue("U_BtchTmpl", 0).Trim();
                    }

                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_68", code, API.Core.ObjectTypes.itBatchTemplate, false);
                    }
                    SetBubbleEvent(false);
                }
                // A plain if rather than else-if; the UIDs differ, so at most one branch runs per
                // press.
                if (itemEvent.ItemUID == "serTmpLb")
                {
                    Form form = itemEvent.CurrentForm;

                    DBDataSource dbSource = form.DataSources.DBDataSources.Item("OITB");

                    string code = string.Empty;

                    if (dbSource.GetValue("U_InheritSerial", 0).Trim() == "Y")
                    {
                        code = form.DataSources.UserDataSources.Item("U_SrlTmpl").Value.Trim();
                    }
                    else
                    {
                        code = dbSource.GetValue("U_SrlTmpl", 0).Trim();
                    }

                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_69", code, API.Core.ObjectTypes.itSerialTemplate, false);
                    }
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // A bare throw rethrows with the original stack trace intact.
                throw;
            }
        }
        /// <summary>
        /// This handler and those below run no code and only rethrow, so key, focus and combo
        /// events keep default behaviour.
        /// </summary>
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }

        }
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }

        }
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }

        }
        public override void OnComboSelectBefore(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
