/*
 * Handles item events for forms of type DORBEFEN_OpAttr, whose UID is shown on the parent form
 * whose UID sits in the FatherUID user data source. Pressing "add" writes the edited matrix rows
 * back onto the parent's matching @DORBEFEN_OPE3 rows, stops the event and closes this form.
 * Closing this form moves the register's two modal-form UID slots down by one.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Registers;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationAttributes
{
    [EnableEvent("DORBEFEN_OpAttr")]
    public class OperationAttributesEventHandler : ApplicationItemEvent
    {
        public OperationAttributesEventHandler()
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID== "add")
            {
                Form f = itemEvent.CurrentForm;
                (f.Items.Item("mtx_0").Specific as Matrix).FlushToDataSource();
                UserDataSource dtf = f.DataSources.UserDataSources.Item("FatherUID");
                Form fathq = ConnectionHolder.Application.Forms.Item(dtf.Value.Trim());
                DBDataSource srcds = f.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                DBDataSource dstds = fathq.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                CopyDatasources(srcds, ref dstds);
                // The add press goes no further, since the copy above already updated the parent
                // form.
                SetBubbleEvent(false);
                f.Close();
            }

        }

        /// <summary>
        /// Rows are matched by the key "ResCode:ParCode". For example, if input row 0 is "R1:P1"
        /// and output row 2 is "R1:P1", every field of output row 2 takes input row 0's trimmed
        /// value. Output rows with no match stay unchanged, and unmatched input rows are not added.
        /// </summary>
        private void CopyDatasources(DBDataSource inds , ref DBDataSource outds)
        {
            Dictionary<int, string> itemsInInDS = new Dictionary<int, string>();
            for (int i = 0; i < inds.Size; i++)
            {
                string strippedRowdata = inds.GetValue("U_ResCode",i).Trim() + ":" + inds.GetValue("U_ParCode", i).Trim();
                itemsInInDS.Add(i, strippedRowdata);
            }
            for (int i = 0; i < outds.Size; i++)
            {
                string strippedRowdata = outds.GetValue("U_ResCode", i).Trim() + ":" + outds.GetValue("U_ParCode", i).Trim();

                foreach (KeyValuePair<int, string> outKeyValue in itemsInInDS)
                {
                    if (outKeyValue.Value.Equals(strippedRowdata))
                    {
                        // Fields are copied by index up to the output's field count, so both
                        // sources need the same field layout.
                        for (int fieldsCounter = 0; fieldsCounter < outds.Fields.Count; fieldsCounter++)
                        {
                            string value = inds.GetValue(fieldsCounter, outKeyValue.Key).Trim();
                            outds.SetValue(fieldsCounter, i, value);
                        }
                        break;
                    }
                }
            }
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The second slot, if set, moves into the first; otherwise the first is cleared.
            if (!string.IsNullOrEmpty(ApplicationItemEventRegister.ModalFORMUID))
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
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
