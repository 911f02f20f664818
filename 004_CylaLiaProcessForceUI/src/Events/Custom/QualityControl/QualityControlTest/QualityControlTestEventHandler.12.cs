/*
 * Limits this handler to item events from the "DORBEFEN_QCTest" form. When that form is activated,
 * it tells the business-partner relations form and passes focus to an open child form, if one is
 * recorded. Two helpers turn transaction codes and series ids into object types and series names.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent("DORBEFEN_QCTest")]
    partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The match is exact and case-sensitive, so events from any other form type return
                // false and are not handled here.
                bool result = itemEvent.FormTypeEx == "DORBEFEN_QCTest";
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
                try
                {
                    // The "ChildUID" user data source holds the UID of a child form opened from
                    // this form. An empty value means there is no child to bring forward.
                    string childFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").ValueEx;
                    if (!string.IsNullOrEmpty(childFormUID))
                    {
                        // Bubbling is turned off before the child form is selected, so the
                        // activation of this form does not carry on once focus moves to the child.
                        SetBubbleEvent(false);
                        ConnectionHolder.Application.Forms.Item(childFormUID).Select();
                    }
                }
                catch { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region Functions

        /// <summary>
        /// The series name is looked up in NNM1 by matching ObjectCode to type and Series to id, in
        /// the order the where-fields were set.
        /// </summary>
        string GetSeriesName(int id, string type, SAPbouiCOM.Form form)
        {
            QueryManager qmGetSeriesId = new QueryManager();
            qmGetSeriesId.SimpleTableName = "NNM1";
            qmGetSeriesId.SetSimpleResultFields("SeriesName");
            qmGetSeriesId.SetSimpleWhereFields("ObjectCode", "Series");

            using (CTRecordset rs = qmGetSeriesId.ExecuteSimpleParameters("", type, id))
            {
                if (rs.RecordCount == 0)
                {
                    // When no NNM1 row matches, the description of the last entry in the MnfSerCmb
                    // combo box is used instead.
                    SAPbouiCOM.ComboBox serNameCb = form.Items.Item("MnfSerCmb").Specific as SAPbouiCOM.ComboBox;
                    return serNameCb.ValidValues.Item(serNameCb.ValidValues.Count - 1).Description;
                }
                return rs.Fields.Item("SeriesName").Value;
            }
        }

        /// <summary>
        /// "ST" gives "67", which "BT" and "IT" share. "PR" gives a form type string rather than a
        /// numeric code. Unknown or empty codes give "".
        /// </summary>
        string GetTransactionType(string transType)
        {
            switch (transType)
            {
                case "PG":
                    return "20";
                case "PR":
                    return "DORBEFEN_PickReceipt";
                case "GR":
                    return "59";
                case "PP":
                    return "22";
                case "PI":
                    return "18";
                case "SS":
                    return "17";
                case "SD":
                    return "15";
                case "SI":
                    return "13";
                case "BT":
                case "ST":
                case "IT":
                    return "67";
                case "":
                default:
                    return "";
            }
        }
        #endregion
    }
}
