/*
 * Runs business logic for forms of type "DORBEFEN_Trade" when the user adds, updates, deletes or
 * loads a record. Each Before handler freezes the form, creates a Trade document from the factory
 * and loads the form's values into it. The matching After handler then finishes the work on that
 * same document and unfreezes and releases the form. The form and document pass from Before to
 * After through the TemporaryForm and TemporaryUdo fields, so each After handler relies on its
 * Before handler having run for the same operation. OnFormDataLoadAfter uses only locals and does
 * not depend on them.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    /// <summary> Trade Data Event Handler </summary>
    [EnableEvent("DORBEFEN_Trade")]
    [Log]
    internal partial class TradeDataEventHandler : ApplicationDataEvent
    {
        /// <summary> Constructor of the Trade Data Event Handler </summary>
        public TradeDataEventHandler() { }

        /// <summary> On Trade Data Add Before method </summary>
        /// <param name="businessObjectInfo"> Trade data </param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in fields so that OnFormDataAddAfter works on the same form and document; if
            // the try below succeeds, the form stays frozen until that handler unfreezes it.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            #region [ Dalsze pracuje na udo ]

            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);

            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                // Turns bubbling off with the exception message so the add does not go on; the
                // form is unfrozen and released here because no After handler is expected to clean
                // it up.
                SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(TemporaryForm);
                return;
            }

            #endregion
        }

        /// <summary> On Trade Data Add After method </summary>
        /// <param name="businessObjectInfo"> Trade data </param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passes ActionSuccess so the document built in OnFormDataAddBefore can react to both
            // a successful and a failed add; the finally block unfreezes and releases the form
            // even if AfterAdd throws.
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {
                CylaLia.Core.Exceptions.ExceptionHandler
                        .RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);

            }
        }

        /// <summary> On Trade Data Update Before method </summary>
        /// <param name="businessObjectInfo"> Trade data </param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same preparation as the add path, but it ends with LoadToFormBeforeUpdate;
            // OnFormDataUpdateAfter reads these fields.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            #region [ Dalsze pracuje na udo ]

            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);

            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(TemporaryForm);
                return;
            }

            #endregion

        }

        /// <summary> On Trade Data Update After method </summary>
        /// <param name="businessObjectInfo"> Trade data </param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // After a failed update, AfterUpdate is still told about the failure, but the form
                // is not reloaded; the outer finally still unfreezes and releases it.
                if (!businessObjectInfo.ActionSuccess)
                    return;

                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);

                // After the form is reloaded from the document, the user data source "Load" is set
                // to "2".
                var dataSources = TemporaryForm.DataSources;
                var uds = dataSources.UserDataSources;
                try
                {
                    // If "Load" is missing, Item throws and the catch below adds it as a short
                    // number of length 5 and sets the same value, so "Load" ends up as "2" either
                    // way.
                    var ds = uds.Item("Load");
                    try
                    {
                        ds.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(ds);
                    }
                }
                catch
                {
                    var ds = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        ds.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(ds);
                    }
                }
                finally
                {
                    // The collection wrappers are released on both paths, whether the data source
                    // was found or added.
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception exception)
            {
                CylaLia.Core.Exceptions.ExceptionHandler
                        .RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary> On Trade Data Delete Before method </summary>
        /// <param name="businessObjectInfo"> Trade data </param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike add and update, the delete path unfreezes the form in its own finally block,
            // so the form is never left frozen between Before and After.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            #region [ Dalsze pracuje na udo ]

            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);


                // A refused delete throws no exception; it only turns bubbling off with a
                // translated message that includes the record's Code, and then the finally block
                // runs.
                if (!TemporaryUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));


            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released here only when the delete was cancelled; when bubbling is
                // still on, OnFormDataDeleteAfter releases it after the delete.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);

            }
            #endregion

        }

        /// <summary> On Trade Data Delete After method </summary>
        /// <param name="businessObjectInfo"> Trade data </param>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {
                CylaLia.Core.Exceptions.ExceptionHandler
                    .RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // The form was already unfrozen in OnFormDataDeleteBefore, so this call only
                // matters if that handler changes.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary> On Trade Data Load After method </summary>
        /// <param name="businessObjectInfo"> Trade data </param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses locals instead of the shared fields, so a load cannot disturb a pending
            // Before/After pair.
            var form = businessObjectInfo.CurrentForm;
            ITrade udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            try
            {
                form.Freeze(true);

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Sets the form to OK mode so the values written by LoadToFormAfterLoad do not
                // count as user edits; view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception exception)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary> Handles event </summary>
        /// <param name="businessObjectInfo"> Event data </param>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Trade are handled, matching the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
