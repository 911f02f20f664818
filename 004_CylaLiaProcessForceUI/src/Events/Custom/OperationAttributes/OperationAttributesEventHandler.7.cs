/*
 * Handles events for a modal form of type "DORBEFEN_OpAttr" that edits @DORBEFEN_OPE3 rows on
 * behalf of the form that opened it. Pressing "add" pushes the matrix edits into the modal form's
 * data source, finds the opening form through the "FatherUID" user data source, and copies the
 * matching rows into that form's own @DORBEFEN_OPE3 source. The press is then cancelled and the
 * modal form closes. Closing it updates the shared modal form UIDs held in
 * ApplicationItemEventRegister.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Registers;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationAttributes
{
    [EnableEvent("DORBEFEN_OpAttr")]
    public class OperationAttributesEventHandler : ApplicationItemEvent
    {
        #region Public Constructors

        public OperationAttributesEventHandler()
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Runs before the press is processed, and only the "add" item triggers the copy.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "add")
                {
                    // The matrix is flushed first because edits typed into its cells are not in
                    // the data source until then, so the copy would read stale values.
                    Form currentForm = itemEvent.CurrentForm;

                    (currentForm.Items.Item("mtx_0").Specific as Matrix).FlushToDataSource();
                    // FatherUID holds the UID of the opening form; it is trimmed before the lookup
                    // because padded values would not match a form UID.
                    var formUidObj = currentForm.DataSources.UserDataSources.Item("FatherUID");
                    var oldForm = Core.Connection.ConnectionHolder.Application.Forms.Item(formUidObj.Value.Trim());
                    var inds = currentForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                    var outds = oldForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
                    CopyDatasources(inds, ref outds);
                    // Bubbling is turned off so the press stops here after the rows are copied,
                    // and then the form closes.
                    SetBubbleEvent(false);
                    currentForm.Close();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Pairs rows by a composite key of trimmed U_ResCode and U_ParCode: a row with "R1 " and
        /// "P2" gives "R1:P2". Parent rows without a match are left as they are, and child rows
        /// without a match are not added.
        /// </summary>
        private void CopyDatasources(DBDataSource inds, ref DBDataSource outds)
        {
            Dictionary<int, string> indsDictionary = new Dictionary<int, string>();

            for (int i = 0; i < inds.Size; i = i + 1)
            {
                string key = inds.GetValue("U_ResCode", i).Trim() + ":" + inds.GetValue("U_ParCode", i).Trim();
                indsDictionary.Add(i, key);
            }

            for (int i = 0; i < outds.Size; i = i + 1)
            {
                string ValuesToFind = outds.GetValue("U_ResCode", i).Trim() + ":" + outds.GetValue("U_ParCode", i).Trim();
                foreach (KeyValuePair<int, string> val in indsDictionary)
                {
                    if (val.Value.Equals(ValuesToFind))
                    {
                        // Fields are copied by index up to the parent's field count, so both data
                        // sources must share the @DORBEFEN_OPE3 column layout.
                        for (int j = 0; j < outds.Fields.Count; j++)
                        {
                            string value = inds.GetValue(j, val.Key).Trim();
                            outds.SetValue(j, i, value);
                        }
                        // Only the first matching child row is copied, even when several rows
                        // share the key.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// When a second modal UID is set, it moves into the primary slot and the second is
        /// cleared; otherwise the primary is cleared. Nothing changes if the primary is already
        /// empty.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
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
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The comparison is exact and case-sensitive.
                return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
            }
            catch
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion Public Methods
    }
}
