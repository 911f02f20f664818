/*
 * Handles item events for forms of type DORBEFEN_OpAttr, a child form that knows its parent form's
 * UID through the FatherUID user data source. When the "add" item is pressed, the matrix is
 * flushed and its @DORBEFEN_OPE3 rows are written back into the parent form's matching rows. The
 * press is then stopped from bubbling further and the child form is closed. On closing, the shared
 * modal form UIDs in ApplicationItemEventRegister move down one level.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Registers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationAttributes
{
    [EnableEvent("DORBEFEN_OpAttr")]
    public class OperationAttributesEventHandler : ApplicationItemEvent
    {
        public OperationAttributesEventHandler() : base()
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "add")
                {
                    var form = itemEvent.CurrentForm;
                    (form.Items.Item("mtx_0").Specific as Matrix).FlushToDataSource();
                    var ds = form.DataSources.UserDataSources.Item("FatherUID");
                    var parentform = ConnectionHolder.Application.Forms.Item(ds.Value.Trim());
                    var dbds = form.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                    var dbds_parent = parentform.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                    CopyDatasources(dbds, ref dbds_parent);

                    // Stops further handling of the press, since the form closes right after the
                    // copy.
                    SetBubbleEvent(false);
                    form.Close();
                }


            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Rows match on a "ResCode:ParCode" key built from trimmed values, e.g. " R1 " and "P2"
        /// give "R1:P2". Each parent row takes every field, by index, from a child row with its
        /// key. Unmatched parent rows stay unchanged and unmatched child rows are not added.
        /// </summary>
        private void CopyDatasources(DBDataSource inds, ref DBDataSource outds)
        {
            var KeyList = new System.Collections.Generic.Dictionary<int, string>();
            //prepare map
            for (int i = 0; i < inds.Size; i++)
            {
                var key = $"{inds.GetValue("U_ResCode", i).Trim()}:{inds.GetValue("U_ParCode", i).Trim()}";
                // Keyed by row index, so child rows sharing a key are all kept.
                KeyList.Add(i, key);
            }
            for (int i = 0; i < outds.Size; i++)
            {
                var key = $"{outds.GetValue("U_ResCode", i).Trim()}:{outds.GetValue("U_ParCode", i).Trim()}";
                foreach (var keyvaluepair in KeyList)
                {
                    if (keyvaluepair.Value.Equals(key))
                    {
                        for (int j = 0; j < outds.Fields.Count; ++j)
                        {
                            var v = inds.GetValue(j, keyvaluepair.Key).Trim();
                            outds.SetValue(j, i, v);
                        }
                        break;
                    }
                }
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Clears the current modal UID, or promotes the second one into its place.
                if (!string.IsNullOrEmpty(ApplicationItemEventRegister.ModalFORMUID))
                {
                    if (string.IsNullOrEmpty(ApplicationItemEventRegister.SecoudModalFormUID))
                        ApplicationItemEventRegister.ModalFORMUID = string.Empty;
                    else
                    {
                        ApplicationItemEventRegister.ModalFORMUID = ApplicationItemEventRegister.SecoudModalFormUID;
                        ApplicationItemEventRegister.SecoudModalFormUID = String.Empty;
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
                // Only forms of this type reach this handler.
                return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// No work is done on other events.
        /// </summary>
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                {
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
