/*
 * Handles item events for forms of type "DORBEFEN_OpAttr". When the "add" item is pressed, the
 * matrix edits are written into the form's "@DORBEFEN_OPE3" data source. Matching rows are then
 * copied into the same data source on the form whose UID is held in the "FatherUID" user data
 * source, and the form is closed. Closing the form updates the modal form UIDs kept in
 * ApplicationItemEventRegister. HandleEvent decides by form type whether this handler receives an
 * event at all.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Registers;
using CylaLia.Core.UI.Screens;
using CylaLia.ProcessForce.CoreActivator;
using CylaLia.ProcessForce.UI.Events.Custom.BOMs;
using PostSharp.Patterns.Diagnostics;
using static PostSharp.Patterns.Diagnostics.LogLevel;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationAttributes
{
    [EnableEvent("DORBEFEN_OpAttr")]
    public class OperationAttributesEventHandler : ApplicationItemEvent
    {
        [Log(AttributeExclude = true)]
        public OperationAttributesEventHandler() : base()
        {
        }

        [Log(MinimumLevel = Debug, AttributeExclude = true)]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "add")
                {
                    Form form = itemEvent.CurrentForm;
                    (form.Items.Item("mtx_0").Specific as SAPbouiCOM.Matrix).FlushToDataSource();
                    SAPbouiCOM.UserDataSource fatherUidDataSource = form.DataSources.UserDataSources.Item("FatherUID");

                    // Trim is needed because user data source values can carry padding, which
                    // would make the form lookup fail.
                    SAPbouiCOM.Form fatherForm = ConnectionHolder.Application.Forms.Item(fatherUidDataSource.Value.Trim());
                    DBDataSource myIDBds = form.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                    DBDataSource mydbds = fatherForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                    CopyDatasources(myIDBds, ref mydbds);
                    SetBubbleEvent(false);
                    form.Close();
                }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Pairs rows by the key "U_ResCode:U_ParCode". For example, if inds row 2 and outds row 0
        /// both give "R1:P1", every field of inds row 2 is written into outds row 0. Target rows
        /// with no match stay unchanged, and source rows with no match are never added. Fields are
        /// copied by index over outds's field count, so both sources need the same field order.
        /// </summary>
        private void CopyDatasources(DBDataSource inds, ref DBDataSource outds)
        {
            Dictionary<int, string> keyvalue = new Dictionary<int, string>();
            for (int i = 0; i < inds.Size; i++)
            {
                string key = $"{inds.GetValue("U_ResCode", i).Trim()}:{inds.GetValue("U_ParCode", i).Trim()}";
                keyvalue.Add(i, key);
            }
            for (int i = 0; i < outds.Size; i++)
            {
                string outkey = $"{outds.GetValue("U_ResCode", i).Trim()}:{outds.GetValue("U_ParCode", i).Trim()}";
                foreach (var keypair in keyvalue)
                {
                    if (keypair.Value.Equals(outkey))
                    {
                        for (int fi = 0; fi < outds.Fields.Count; fi++)
                        {
                            string newval = inds.GetValue(fi, keypair.Key).Trim();
                            outds.SetValue(fi, i, newval);
                        }
                        // Stops at the first matching source row, so for duplicate keys only one
                        // source row is used.
                        break;
                    }
                }
            }
        }

        [Log(MinimumLevel = Debug, AttributeExclude = true)]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Closing the form clears the main modal UID, or promotes the second stored UID
                // into it and clears the second.
                if (!string.IsNullOrEmpty(ApplicationItemEventRegister.ModalFORMUID))
                {
                    if (string.IsNullOrEmpty(ApplicationItemEventRegister.SecoudModalFormUID))
                    {
                        ApplicationItemEventRegister.ModalFORMUID = string.Empty;
                    }
                    else
                    {
                        ApplicationItemEventRegister.ModalFORMUID = ApplicationItemEventRegister.SecoudModalFormUID;
                        ApplicationItemEventRegister.SecoudModalFormUID = string.Empty;
                    }
                }
            }
            catch (Exception ex) { throw; }
        }
        [Log(MinimumLevel = Debug, AttributeExclude = true)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type "DORBEFEN_OpAttr" are routed to this handler.
                return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
            }
            catch (Exception ex) { throw; }
        }

        [Log(MinimumLevel = Debug, AttributeExclude = true)]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex) { throw; }
        }
    }
}
