/*
 * Intercepts button presses on form type 63 before SAP handles them, and for three link buttons
 * opens the matching export, batch or serial template master-data form. Each button takes its
 * template code either from a user data source or from the OITB record, depending on an inherit
 * flag. It then stops the click from reaching SAP's own handling.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("63")]
    internal class ItemGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupEventHandler()
        {
            // The list is created empty, and nothing in this handler adds entries to it.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "ExETnk")
            {
                Form form = itemEvent.CurrentForm;

                DBDataSource masterDataDBDataSource = form.DataSources.DBDataSources.Item("OITB");
                string currentValue = string.Empty;
                // When the flag is "Y", the code comes from the form's user data source instead of
                // row 0 of OITB; for example, an inherited template uses the U_ExpTmpl user value
                // even if the record's own U_ExpTmpl differs.
                if (masterDataDBDataSource.GetValue("U_Inherit", 0).Trim() == "Y")
                    currentValue = form.DataSources.UserDataSources.Item("U_ExpTmpl").Value.Trim();
                else
                    currentValue = masterDataDBDataSource.GetValue("U_ExpTmpl", 0).Trim();

                // An empty code opens no form, yet the bubble is still cancelled below, so the
                // press never reaches SAP.
                if (!string.IsNullOrEmpty(currentValue))
                    FormOpener.OpenMasterDataForm("DORBEFEN_ExpExtTempl", currentValue, ObjectTypes.Export, false);
                SetBubbleEvent(false);
            }
            else if (itemEvent.ItemUID == "btmTmpLb")
            {
                Form form = itemEvent.CurrentForm;

                DBDataSource masterDataDBDataSource = form.DataSources.DBDataSources.Item("OITB");
                string currentValue = string.Empty;
                // This is the same choice as for the export button, using the batch inherit flag
                // and batch template fields.
                if (masterDataDBDataSource.GetValue("U_InheritBatch", 0).Trim() == "Y")
                    currentValue = form.DataSources.UserDataSources.Item("U_BtchTmpl").Value.Trim();
                else
                    currentValue = masterDataDBDataSource.GetValue("U_BtchTmpl", 0).Trim();

                if (!string.IsNullOrEmpty(currentValue))
                    FormOpener.OpenMasterDataForm("DORBEFEN_68", currentValue, ObjectTypes.Batch, false);
                SetBubbleEvent(false);
            }
            // The three item IDs differ, so at most one of these branches runs per press.
            if (itemEvent.ItemUID == "serTmpLb")
            {
                Form form = itemEvent.CurrentForm;

                DBDataSource masterDataDBDataSource = form.DataSources.DBDataSources.Item("OITB");
                string currentValue = string.Empty;
                // The serial template follows the same inherit rule, with its own flag and fields.
                if (masterDataDBDataSource.GetValue("U_InheritSerial", 0).Trim() == "Y")
                    currentValue = form.DataSources.UserDataSources.Item("U_SrlTmpl").Value.Trim();
                else
                    currentValue = masterDataDBDataSource.GetValue("U_SrlTmpl", 0).Trim();

                if (!string.IsNullOrEmpty(currentValue))
                    FormOpener.OpenMasterDataForm("DORBEFEN_69", currentValue, ObjectTypes.Serial, false);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// These overrides are empty, so key, focus and combo events on this form get no extra
        /// handling here.
        /// </summary>
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
