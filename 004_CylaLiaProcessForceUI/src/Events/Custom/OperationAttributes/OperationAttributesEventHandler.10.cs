/*
 * Copies attribute rows edited on forms of type "DORBEFEN_OpAttr" back to the form that opened
 * them. When "add" is pressed, the matrix edits are flushed into this form's "@DORBEFEN_OPE3" data
 * source. Rows are then matched to the parent form's data source for the same table, and the
 * parent form is found through the id held in the "FatherUID" user data source. Closing the form
 * also updates the shared modal form ids kept on ApplicationItemEventRegister.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events.Registers;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationAttributes
{
    [EnableEvent("DORBEFEN_OpAttr")]
    public class OperationAttributesEventHandler : ApplicationItemEvent
    {

        public OperationAttributesEventHandler() : base() { }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "add")
                {
                    Form currentForm = itemEvent.CurrentForm;

                    Matrix matrix = currentForm.Items.Item("mtx_0").Specific as Matrix;
                    // Flushing moves cell edits from the matrix into the data source; without it,
                    // edits not yet written back would not be copied.
                    matrix.FlushToDataSource();

                    UserDataSource FatherUid = currentForm.DataSources.UserDataSources.Item("FatherUID");
                    Form mainForm = ConnectionHolder.Application.Forms.Item(FatherUid.Value.Trim());

                    DBDataSource incomeDBDS = currentForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                    DBDataSource outcomeDBDS = mainForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");

                    CopyDatasources(incomeDBDS, ref outcomeDBDS);

                    base.SetBubbleEvent(false);
                    currentForm.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a "ResCode:ParCode" key for each incoming row, then overwrites each outgoing row
        /// with every field of an incoming row whose key matches. For example, incoming row 0 keyed
        /// "R1:P2" overwrites outgoing row 3 if row 3 also has the key "R1:P2". Outgoing rows with
        /// no match are left unchanged, and incoming rows with no match are never added.
        /// </summary>
        private void CopyDatasources(DBDataSource inds, ref DBDataSource outds)
        {
            Dictionary<int, string> keyValuePairs = new Dictionary<int, string>();

            for (int i = 0; i < inds.Size; i++)
            {
                var k = inds.GetValue("U_ResCode", i).Trim() + ":" + inds.GetValue("U_ParCode", i).Trim();
                keyValuePairs.Add(i, k);
            }

            for (int i = 0; i < outds.Size; i++)
            {
                var k = outds.GetValue("U_ResCode", i).Trim() + ":" + outds.GetValue("U_ParCode", i).Trim();
                foreach (var item in keyValuePairs)
                {
                    if (item.Value.Equals(k))
                    {
                        // Fields are copied by index, which lines up because both sources are
                        // bound to the same table at the call site.
                        for (int j = 0; j < outds.Fields.Count; j++)
                        {
                            string incomeValue = inds.GetValue(j, item.Key).Trim();
                            outds.SetValue(j, i, incomeValue);
                        }
                        // The search stops at the first match, so any other incoming row with the
                        // same key is not applied.
                        break;
                    }
                }
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The two ids act as a two-level stack: on close, the top id is cleared or
                // replaced by the second id, and the second id is then emptied.
                if (!string.IsNullOrEmpty(ApplicationItemEventRegister.ModalFORMUID))
                {
                    if (string.IsNullOrEmpty(ApplicationItemEventRegister.SecoudModalFormUID))
                        ApplicationItemEventRegister.ModalFORMUID = string.Empty;
                    else
                    {
                        ApplicationItemEventRegister.ModalFORMUID = ApplicationItemEventRegister.SecoudModalFormUID;
                        ApplicationItemEventRegister.SecoudModalFormUID = string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for this form type, the same value given to the EnableEvent
                // attribute.
                return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
