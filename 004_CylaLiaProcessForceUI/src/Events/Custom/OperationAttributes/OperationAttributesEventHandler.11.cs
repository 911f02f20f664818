/*
 * Handles events for the form of type DORBEFEN_OpAttr. When its "add" button is pressed, the
 * edited rows are written back into the @DORBEFEN_OPE3 data source of the parent form named in
 * FatherUID, matched by resource and parameter code, and the dialog closes. When a form closes,
 * the modal-form UIDs in ApplicationItemEventRegister move down one level.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationAttributes
{
    using System;
    using System.Collections.Generic;

    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.Registers;
    using CylaLia.Core.Connection;

    using SAPbouiCOM;

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OpAttr")]
    public class OperationAttributesEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationAttributesEventHandler"/> class.
        /// </summary>
        public OperationAttributesEventHandler()
            : base()
        {
        }

        
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "add")
            {
                Form fActive = itemEvent.CurrentForm;
                (fActive.Items.Item("mtx_0").Specific as Matrix).FlushToDataSource();
                UserDataSource uids = fActive.DataSources.UserDataSources.Item("FatherUID");
                // FatherUID holds the UID of the form that opened this one; it is trimmed before
                // the lookup.
                Form parent = ConnectionHolder.Application.Forms.Item(uids.Value.Trim());
                DBDataSource active = fActive.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                DBDataSource parentTableDS = parent.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");

                CopyDatasources(active, ref parentTableDS);

                // Cancelling the event stops the default add handling, since the rows have already
                // been copied by hand.
                this.SetBubbleEvent(false);
                fActive.Close();

            }
        }
        private void CopyDatasources(DBDataSource inds, ref DBDataSource outds)
        {

            // Each source row index is mapped to a "ResCode:ParCode" key; for example, row 0 with
            // R1 and P2 gives "R1:P2".
            Dictionary<int, string> iDIC = new Dictionary<int, string>();
            for (int i = 0; i < inds.Size; i ++)
            {
                string txtCode = inds.GetValue("U_ResCode", i).Trim() +":"+inds.GetValue("U_ParCode",i).Trim();
                iDIC.Add(i, txtCode);
            }

            // Parent rows with no matching key stay unchanged, and source rows missing from the
            // parent are never added.
            for (int i = 0; i < outds.Size; i ++)
            {
                string txtcode = outds.GetValue("U_ResCode", i).Trim() + ":" + outds.GetValue("U_ParCode", i).Trim();
                foreach (KeyValuePair<int,string> item in iDIC)
                {
                    if (item.Value.Equals(txtcode))
                    {
                        // Fields are copied by index, which relies on both sources being the same
                        // @DORBEFEN_OPE3 table with the same field order.
                        for (int j = 0; j < outds.Fields.Count; j++)
                        {
                            string value = inds.GetValue(j, item.Key).Trim();
                            outds.SetValue(j, i, value);
                        }
                        // The first matching source row wins, so later rows with the same key are
                        // ignored.
                        break;
                    }

                }


            }
         }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The second modal UID becomes the current one, or the current one is cleared when
            // there is no second.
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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
