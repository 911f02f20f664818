/*
 * Opens a linked template record when one of three buttons is pressed on an item group form. Each
 * button reads an inherit flag from row 0 of the OITB data source. When the flag is "Y", the
 * template code comes from a form-level user data source; otherwise it comes from the group's own
 * field. A non-empty code opens the matching master data form. The press is then cancelled whether
 * or not a form opened.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("63")]
    class ItemGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        public ItemGroupEventHandler()
            : base()
        {
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "ExETnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    SAPbouiCOM.DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("OITB");
                    string value = string.Empty;
                    // Only an exact "Y" after trimming counts as inheriting; "Y " inherits, while
                    // "y" or an empty value falls back to the group's own U_ExpTmpl field.
                    if (dbDataSource.GetValue("U_Inherit", 0).Trim() == "Y")
                    {
                        value = form.DataSources.UserDataSources.Item("U_ExpTmpl").Value.Trim();
                    }
                    else value = dbDataSource.GetValue("U_ExpTmpl", 0).Trim();
                    // An empty code opens nothing, but the press is still cancelled below, so the
                    // button never does anything beyond this handler.
                    if (!string.IsNullOrEmpty(value))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_ExpExtTempl", value, ObjectTypes.Formula, false);
                    }
                    // Cancelling bubbling stops any default processing of this press after the
                    // before-event.
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ItemUID == "btmTmpLb")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    SAPbouiCOM.DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("OITB");
                    string value = string.Empty;
                    // This follows the same flag-then-fallback steps as the first button, using
                    // the batch flag and batch template fields and opening the batch form.
                    if (dbDataSource.GetValue("U_InheritBatch", 0).Trim() == "Y")
                    {
                        value = form.DataSources.UserDataSources.Item("U_BtchTmpl").Value.Trim();
                    }
                    else value = dbDataSource.GetValue("U_BtchTmpl", 0).Trim();
                    if (!string.IsNullOrEmpty(value))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_68", value, ObjectTypes.Batch, false);
                    }
                    SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "serTmpLb")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    SAPbouiCOM.DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("OITB");
                    string value = string.Empty;
                    // This is the serial-number counterpart of the batch branch, with its own
                    // inherit flag and template fields.
                    if (dbDataSource.GetValue("U_InheritSerial", 0).Trim() == "Y")
                    {
                        value = form.DataSources.UserDataSources.Item("U_SrlTmpl").Value.Trim();
                    }
                    else value = dbDataSource.GetValue("U_SrlTmpl", 0).Trim();
                    if (!string.IsNullOrEmpty(value))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_69", value, ObjectTypes.Serial, false);
                    }
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }

        public override void OnKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }

        }

        public override void OnGotFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnLostFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
