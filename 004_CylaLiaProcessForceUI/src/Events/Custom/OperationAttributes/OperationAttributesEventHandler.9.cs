/*
 * Handles item events for forms of type DORBEFEN_OpAttr, which edit attribute rows in the
 * @DORBEFEN_OPE3 table. Pressing "add" saves the matrix into the form's own data source, finds the
 * parent form whose UID is stored in the FatherUID user data source, and copies matching rows into
 * the parent's @DORBEFEN_OPE3 source. It then cancels the default handling and closes the form.
 * Closing the form moves the modal-form UIDs held statically in ApplicationItemEventRegister down
 * one level.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Registers;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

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
            try
            {
                // The matrix edits must be flushed first, or the copy below would read stale
                // data-source values.
                if (itemEvent.ItemUID == "add")
                {
                    Form af = itemEvent.CurrentForm;
                    (af.Items.Item("mtx_0").Specific as Matrix).FlushToDataSource();

                    UserDataSource userDataSource = af.DataSources.UserDataSources.Item("FatherUID");
                    // The parent form's UID is trimmed before lookup because the stored value may
                    // carry padding.
                    Form sourceForm = ConnectionHolder.Application.Forms.Item(userDataSource.Value.Trim());
                    DBDataSource sourceDataSource = af.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                    DBDataSource targetDataSource = sourceForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                    this.CopyDatasources(sourceDataSource, ref targetDataSource);
                    // Default processing of "add" is cancelled and the form is closed here
                    // instead.
                    base.SetBubbleEvent(false);
                    af.Close();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Method that syncronize data
        /// </summary>
        /// <param name="inds">In Datasource</param>
        /// <param name="outds">Out Datasource</param>
        private void CopyDatasources(DBDataSource inds, ref DBDataSource outds)
        {
            // Each source row is keyed as "ResCode:ParCode". Target rows with an equal key are
            // overwritten field by field, and rows with no match are left as they are. For
            // example, if source row 0 is "R1:P1" and target row 2 is "R1:P1", every field of
            // target row 2 takes row 0's trimmed value.
            Dictionary<int, string> dic = new System.Collections.Generic.Dictionary<int, string>();
            for (int i = 0; i < inds.Size; i++)
            {
                string myKey = inds.GetValue("U_ResCode", i).Trim() + ":" + inds.GetValue("U_ParCode", i).Trim();
                dic.Add(i, myKey);
            }
            for (int i = 0; i < outds.Size; i++)
            {
                string testKey = outds.GetValue("U_ResCode", i).Trim() + ":" + outds.GetValue("U_ParCode", i).Trim();

                foreach (KeyValuePair<int, string> keyValue in dic)
                {
                    if (keyValue.Value.Equals(testKey))
                    {
                        // Fields are copied by index, which relies on both sources sharing the
                        // same table layout.
                        for (int row = 0; row < outds.Fields.Count; row++)
                        {
                            string ittmm = inds.GetValue(row, keyValue.Key).Trim();
                            outds.SetValue(row, i, ittmm);
                        }

                        // Only the first matching source row is applied to each target row.
                        break;
                    }
                }
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Two modal UIDs act as a small stack: closing promotes the second into the first,
                // or clears the first if there is no second.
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
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only this form type is routed to the handler's overrides.
                return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Method OnEveryEvent
        /// </summary>
        /// <param name="FormUID">FormUID</param>
        /// <param name="itemEvent">ItemEvent</param>
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            // No work is done for general events; the try only rethrows.
            try
            { }
            catch
            {

                throw;
            }

        }
    }
}
