/*
 * When the "add" button is pressed on the operation attributes form, the edited matrix rows are
 * copied back into the parent form. The parent form's UID is stored in the FatherUID user data
 * source. Both forms hold a @DORBEFEN_OPE3 data source, and rows are paired by resource code plus
 * parameter code. The default action is then cancelled and the form closed. On close, the modal
 * form UIDs kept in static fields of ApplicationItemEventRegister shift down one level.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Registers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;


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
            if (itemEvent.ItemUID != "add")
                return;

            SAPbouiCOM.Form attributesForm = itemEvent.CurrentForm;
            Matrix matrix = (Matrix)attributesForm.Items.Item("mtx_0").Specific;
            // Flushing is needed so that matrix edits reach @DORBEFEN_OPE3 before it is read.
            matrix.FlushToDataSource();

            UserDataSource userDataSource = attributesForm.DataSources.UserDataSources.Item("FatherUID");
            SAPbouiCOM.Form indentationForm = ConnectionHolder.Application.Forms.Item(userDataSource.Value.Trim());

            DBDataSource childDBDataSource = attributesForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
            DBDataSource parentDBDataSource = indentationForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");

            // The copy must run before Close, while the child form's data source can still be
            // read.
            CopyDatasources(childDBDataSource, ref parentDBDataSource);
            // Cancelling the event stops the default handling of the "add" press, so only the copy
            // above takes effect.
            SetBubbleEvent(false);
            attributesForm.Close();
        }

        /// <summary>
        /// Each row gets a key of trimmed resource code and parameter code joined by ":". Each
        /// parent row takes every field from the first child row with the same key. For example, if
        /// child row 2 and parent row 0 both read "R1:P5", all fields of child row 2 are written
        /// into parent row 0. Parent rows without a match stay unchanged, and child rows without a
        /// match are not added.
        /// </summary>
        private void CopyDatasources(DBDataSource inds, ref DBDataSource outds)
        {
            Dictionary<int, string> indsResPar = new Dictionary<int, string>();
            for (int inRowIndex = 0; inRowIndex < inds.Size; inRowIndex++)
            {
                String resPar = inds.GetValue("U_ResCode", inRowIndex).Trim() + ":" + inds.GetValue("U_ParCode", inRowIndex).Trim();
                indsResPar.Add(inRowIndex, resPar);
            }
            for (int outRowIndex = 0; outRowIndex < outds.Size; outRowIndex++)
            {
                String outResPar = outds.GetValue("U_ResCode", outRowIndex).Trim() + ":" + outds.GetValue("U_ParCode", outRowIndex).Trim();

                foreach (KeyValuePair<int, string> keyVal in indsResPar)
                {
                    if (keyVal.Value.Equals(outResPar))
                    {
                        // Fields are copied by position, using the parent's field count; both
                        // sources are @DORBEFEN_OPE3, so positions line up.
                        for (int indsFieldIndex = 0; indsFieldIndex < outds.Fields.Count; indsFieldIndex++)
                        {
                            var Val = inds.GetValue((object)indsFieldIndex, keyVal.Key).Trim();
                            outds.SetValue((object)indsFieldIndex, outRowIndex, Val);
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Clears the current modal form UID, or replaces it with the second one if that is set.
        /// For example, with "A" as the current UID and "B" as the second, the current becomes "B"
        /// and the second becomes empty.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
