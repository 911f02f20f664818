/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_QCPool", which HandleEvent uses
 * as its filter. A form status change blanks a set of user data sources on the form. A
 * data-selector result writes the chosen "U_Code" into the pool document's U_RevCode and reloads
 * the form. On activation, focus returns to any recorded child form. Two private helpers read a
 * series name from NNM1 and build a warehouse-code condition set.
 */
using System.Collections.Generic;
using System.Data;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM.Framework;
using IQualityControlTestPool = CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool.IQualityControlTestPool;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolEventHandler : ApplicationItemEvent
    {
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // Every exception is swallowed, so a failure while blanking a data source never
            // reaches the menu event.
            try
            {
                var form = menuEvent.CurrentForm;

                form.DataSources.UserDataSources.Item("ItmNamDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ItmUoMDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("UsdCntDs").ValueEx = string.Empty;

                form.DataSources.UserDataSources.Item("TPrlTCDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("CmplNoDs").ValueEx = string.Empty;

                form.DataSources.UserDataSources.Item("InspTCDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("NInsTCDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("NcSerDs").ValueEx = string.Empty;

                form.DataSources.UserDataSources.Item("TrMfDNmDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("TrMfSerDs").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("TrMfONmDs").ValueEx = string.Empty;
            }
            catch
            {
                //ignore
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // The handler acts only while a data selector is registered and the target form is
                // a pool form. Otherwise nothing runs, and the selector and holder are not
                // disposed.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_QCPool")
                {
                    var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);

                    try
                    {
                        // Freezing stops repainting while the document rewrites the form. The
                        // finally block unfreezes the form and disposes the selector on every
                        // path, including empty data or a failed load.
                        form.Freeze(true);
                        // Only the first entry of the sorted list is used, which is the lowest
                        // key. Its "U_Code" value is cast straight to string.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            // The document is filled from the form first, so the LoadFromForm,
                            // assign, LoadToForm round trip keeps the user's other unsaved edits.
                            IQualityControlTestPool doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTestPool);
                            doc.LoadFromForm(form);

                            doc.U_RevCode = (string)data[data.Keys[0]]["U_Code"];

                            doc.LoadToForm(form);

                            // Add mode is left alone so a new record stays new. Any other mode
                            // becomes update mode, which marks the change for saving.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The error is registered here rather than rethrown, so the finally
                        // cleanup still runs.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The business-partner-relations form handles its parent's activation first.
                BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);

                try
                {
                    // A non-empty "ChildUID" names a child form opened from this form. Activation
                    // is cancelled and the child is selected, which keeps it in front. Any error
                    // here is ignored.
                    var ChildUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").ValueEx;
                    if (!string.IsNullOrEmpty(ChildUID))
                    {
                        base.SetBubbleEvent(false);
                        CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(ChildUID).Select();
                    }
                }
                catch
                {
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_QCPool";
        }
        /// <summary>
        /// Returns the SeriesName row from NNM1 for an object code and series id, or an empty
        /// string when no row matches.
        /// </summary>
        private string GetSeriesName(int id, string type)
        {
            CylaLia.Core.DI.Database.QueryManager qManager = new CylaLia.Core.DI.Database.QueryManager();
            qManager.SimpleTableName = "NNM1";
            qManager.SetSimpleResultFields("SeriesName");
            qManager.SetSimpleWhereFields("ObjectCode", "Series");
            // The positional parameters follow the order of the where fields: type goes to
            // ObjectCode and id goes to Series. The recordset is disposed when the block exits.
            using (CTRecordset rs = qManager.ExecuteSimpleParameters("", type, id))
            {
                if (rs.RecordCount == 0) return "";
                return rs.Fields.Item("SeriesName").Value;
            }
        }
        private static Conditions GetBinLocationConditions(string whsCode)
        {
            // The result is one condition, WhsCode equal to whsCode, enclosed in a single pair of
            // brackets.
            var tmp = new Conditions();
            var condition = tmp.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "WhsCode";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = whsCode;
            condition.BracketCloseNum = 1;

            return tmp;
        }
    }
}
