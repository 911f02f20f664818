/*
 * Handles item events for forms of type "DORBEFEN_OpAttr". Pressing the "add" item writes the
 * matrix edits into the form's "@DORBEFEN_OPE3" data source, copies matching rows into the same
 * data source on the form named by the "FatherUID" user data source, and closes the form. Closing
 * also updates the modal form IDs kept on ApplicationItemEventRegister.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom.FormTopBarMenu;
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Events.Registers;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Extensibility;
using PostSharp.Aspects;
using PostSharp.Aspects.Advices;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationAttributes
{
    [LogTraceAttribute(AttributeTargetMemberAttributes = MulticastAttributes.Public)]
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
                    var currentForm = itemEvent.CurrentForm;
                    (currentForm.Items.Item("mtx_0").Specific as Matrix).FlushToDataSource();

                    var uDS = currentForm.DataSources.UserDataSources.Item("FatherUID");
                    // The parent form is found by the UID stored in "FatherUID", trimmed of
                    // padding.
                    var fatherForm = ConnectionHolder.Application.Forms.Item(uDS.Value.Trim());
                    var sourceDBDS = currentForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                    var targetDBDS = fatherForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                    CopyDatasources(sourceDBDS, ref targetDBDS);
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
        /// Rows are matched on a "U_ResCode:U_ParCode" key built from trimmed values. For example,
        /// a source row with "R1" and "P1" gives "R1:P1", and any target row with the same key gets
        /// every field of that source row, copied by field index. Target rows with no match stay
        /// unchanged, and unmatched source rows are not added.
        /// </summary>
        private void CopyDatasources(DBDataSource inds, ref DBDataSource outds)
        {
            // Keyed by source row index, so source rows that share a signature do not collide.
            var idToRows = new Dictionary<int, String>();

            for (int i = 0; i < inds.Size; i++)
            {
                var rowSignature = $"{inds.GetValue("U_ResCode", i).Trim()}:{inds.GetValue("U_ParCode", i).Trim()}";
                idToRows.Add(i, rowSignature);
            }

            for (int row = 0; row < outds.Size; row++)
            {
                String outDSRowSignature = $"{outds.GetValue("U_ResCode", row).Trim()}:{outds.GetValue("U_ParCode", row).Trim()}";
                foreach (var inRow in idToRows)
                {
                    if (inRow.Value.Equals(outDSRowSignature))
                    {
                        // Fields are copied by position up to the target's field count, which
                        // relies on both data sources sharing the same field layout.
                        for (int field = 0; field < outds.Fields.Count; field++)
                        {
                            var val = inds.GetValue(field, inRow.Key).Trim();
                            outds.SetValue(field, row, val);
                        }
                        // Stops at the first matching source row, so each target row is written at
                        // most once.
                        break;
                    }
                }
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The two static IDs act as a two-level stack. With "A" and "B" set, closing
                // leaves "B" in ModalFORMUID and clears the second slot. With only "A" set, both
                // end up empty.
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
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for this exact form type.
                return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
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
