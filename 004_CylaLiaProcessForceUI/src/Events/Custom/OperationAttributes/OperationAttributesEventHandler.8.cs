/*
 * Handles item events for the "DORBEFEN_OpAttr" form. Pressing "add" flushes the matrix and copies
 * matching rows of its "@DORBEFEN_OPE3" data source into the same data source on the parent form,
 * which is named by the "FatherUID" user data source. It then cancels the default press and closes
 * the form. Closing the form clears or shifts the modal form IDs kept in
 * ApplicationItemEventRegister.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Registers;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.API;
using System.Collections.Generic;
using SAPbobsCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.DefineForms;
using CylaLia.ProcessForce.API.Enumerators;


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
            if (itemEvent.ItemUID == "add")
            {
                Form form = itemEvent.CurrentForm;
                (form.Items.Item("mtx_0").Specific as Matrix).FlushToDataSource();
                UserDataSource uds = form.DataSources.UserDataSources.Item("FatherUID");

                var bomForm = ConnectionHolder.Application.Forms.Item(uds.Value.Trim());

                DBDataSource val1 = form.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                DBDataSource val = bomForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                CopyDatasources(val1, ref val);
                // Cancels the default "add" handling, because the copy above already did the work
                // and the form is closed here.
                SetBubbleEvent(false);
                form.Close();
            }
        }

        void CopyDatasources(DBDataSource inds, ref DBDataSource outds)
        {
            // Maps each source row index to its "ResCode:ParCode" key, so repeated keys can all be
            // stored.
            Dictionary<int, string> toset = new Dictionary<int, string>();
            for (int i = 0; i < inds.Size; i++)
            {
                string t = $"{inds.GetValue("U_ResCode", i).Trim()}:{inds.GetValue("U_ParCode", i).Trim()}";
                toset.Add(i, t);
            }

            // A target row with no matching key is left as it is, and unmatched source rows are
            // never added. For example, if source row 2 is "R1:P3" and target row 0 is "R1:P3",
            // every field of target row 0 is overwritten with the value in source row 2.
            for (int i = 0; i < outds.Size; i++)
            {
                string current = $"{outds.GetValue("U_ResCode", i).Trim()}:{outds.GetValue("U_ParCode", i).Trim()}";

                foreach (var item in toset)
                {
                    if (item.Value.Equals(current))
                    {
                        // Fields are copied by index up to the target's field count, so both
                        // sources must share the same field layout.
                        for (int ff = 0; ff < outds.Fields.Count; ff++)
                        {
                            var ds = inds.GetValue(ff, item.Key).Trim();
                            outds.SetValue(ff, i, ds);
                        }
                        break;
                    }
                }
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Two modal form IDs act as a small stack. With only the first set, it is cleared.
            // With both set, the second moves into the first and the second is cleared.
            if (!string.IsNullOrEmpty(ApplicationItemEventRegister.ModalFORMUID))
            {
                if (string.IsNullOrEmpty(ApplicationItemEventRegister.SecoudModalFormUID))
                {
                    ApplicationItemEventRegister.ModalFORMUID = string.Empty;
                    return;
                }
                else
                {
                    ApplicationItemEventRegister.ModalFORMUID = ApplicationItemEventRegister.SecoudModalFormUID;
                    ApplicationItemEventRegister.SecoudModalFormUID = string.Empty;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to events from the "DORBEFEN_OpAttr" form type.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
