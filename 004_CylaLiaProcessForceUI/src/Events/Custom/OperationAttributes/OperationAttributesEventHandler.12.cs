/*
 * Handles events for forms of type "DORBEFEN_OpAttr". When "add" is pressed, the matrix is flushed
 * into the form's "@DORBEFEN_OPE3" data source, and the form named by the "FatherUID" user data
 * source is looked up. Rows that match are copied into that form's "@DORBEFEN_OPE3" data source,
 * the default action is cancelled and the form closes. On close, the shared modal form UIDs held
 * by ApplicationItemEventRegister are shifted down one level.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Registers;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationAttributes
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OpAttr")]
    public class OperationAttributesEventHandler : ApplicationItemEvent
    {
        [LogOnException, LogContext]
        public OperationAttributesEventHandler()
        {
        }
        [LogOnException]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "add")
            {
                var form = itemEvent.CurrentForm;

                (form.Items.Item("mtx_0").Specific as SAPbouiCOM.Matrix).FlushToDataSource();
                var formUDS = form.DataSources.UserDataSources.Item("FatherUID");
                var RoutinesForm = ConnectionHolder.Application.Forms.Item(formUDS.Value.Trim());

                var inds = form.DataSources.DBDataSources.Item("@DORBEFEN_OPE3"); //Temporal Data
                var outds = RoutinesForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3"); //Original Data

                CopyDatasources(inds, ref outds);

                // Cancels the default handling of "add", because the rows have already been
                // written to the parent form.
                SetBubbleEvent(false);

                form.Close();
            }
        }

        private void CopyDatasources(SAPbouiCOM.DBDataSource inds, ref SAPbouiCOM.DBDataSource outds)
        {
            // Maps each source row index to the key "ResCode:ParCode". For example, row 0 with
            // codes "R1" and "P2" gives "R1:P2".
            Dictionary<int, string> newDSRowIndex = new Dictionary<int, string>();
            for (int i = 0; i < inds.Size; i++)
            {
                string indsKey = inds.GetValue("U_ResCode", i).Trim() + ":" + inds.GetValue("U_ParCode", i).Trim();
                newDSRowIndex.Add(i, indsKey);
            }

            for (int i = 0; i < outds.Size; i++)
            {
                string outdsKey = outds.GetValue("U_ResCode", i).Trim() + ":" + outds.GetValue("U_ParCode", i).Trim();
                foreach (KeyValuePair<int, string> line in newDSRowIndex)
                {
                    // A target row whose key matches no source row keeps its values, and the break
                    // stops copying after the first match.
                    if (line.Value.Equals(outdsKey))
                    {
                        // Loops over the target's field count and reads the source by the same
                        // index, so both data sources must share the "@DORBEFEN_OPE3" field layout.
                        for (int indsFieldIndex = 0; indsFieldIndex < outds.Fields.Count; indsFieldIndex++)
                        {
                            string value = inds.GetValue(indsFieldIndex, line.Key).Trim();
                            outds.SetValue(indsFieldIndex, i, value);
                        }
                        break;
                    }
                }
            }

        }

        [LogOnException]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!String.IsNullOrEmpty(ApplicationItemEventRegister.ModalFORMUID))
            {
                // With only one modal UID recorded, it is cleared. Otherwise the second UID moves
                // into the first slot.
                if (String.IsNullOrEmpty(ApplicationItemEventRegister.SecoudModalFormUID))
                    ApplicationItemEventRegister.ModalFORMUID = String.Empty;
                else
                {
                    ApplicationItemEventRegister.ModalFORMUID = ApplicationItemEventRegister.SecoudModalFormUID;
                    ApplicationItemEventRegister.SecoudModalFormUID = String.Empty;
                }
            }
        }
        [LogOnException]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms whose type matches the EnableEvent name.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
        }
        [LogOnException]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
