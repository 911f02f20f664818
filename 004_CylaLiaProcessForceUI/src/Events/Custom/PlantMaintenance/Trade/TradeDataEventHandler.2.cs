/*
 * Handles data events on trade document forms. Each Before handler takes the current form, creates
 * a trade document through the factory, freezes the form and copies its data into the document. It
 * then runs a pre-add, pre-update or pre-delete step, and cancels the action through
 * SetBubbleEvent with the error text if that step fails. The form and document are kept in the
 * shared TemporaryForm and TemporaryUdo fields. The matching After handler therefore works on what
 * its Before handler stored: it reports the outcome to that document, then unfreezes and releases
 * the form. Loading a record uses local variables instead.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbobsCOM;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Utils.Reporting;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Locks;
using CylaLia.ProcessForce.API.Core.Service.Forecasting;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    partial class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler() : base()
        {
        }

        /// <summary>
        /// When this succeeds, the form stays frozen and is not released here; OnFormDataAddAfter
        /// unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields so that OnFormDataAddAfter works on the same form and document.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PFTradeDocuments);
                try
                {
                    TemporaryForm.Freeze(true);
                    // Reads the form into the document, then lets the document write its pre-add
                    // values back to the form before the add runs.
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception er)
                {
                    // Cancels the add and hands the error text to the user; the form is unfrozen
                    // and released here as well.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, er.Message);
                    return;
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // ActionSuccess tells the document whether the add went through, so it can
                    // react to a failed add too.
                    TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    // Errors from the after step are shown to the user but not rethrown, so the
                    // finally block below still unfreezes and releases the form.
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same pattern as the add: on success the form stays frozen for
                // OnFormDataUpdateAfter, which reads these two fields.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PFTradeDocuments);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception er)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, er.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                    return;
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                    // Returning here still runs the outer finally block, so the form is unfrozen
                    // and released whether or not the update succeeded.
                    if (!businessObjectInfo.ActionSuccess)
                        return;
                    // Only after a successful update is the document written back to the form and
                    // the "Load" flag set.
                    TemporaryUdo.LoadToForm(TemporaryForm);
                    SAPbouiCOM.DataSource _dt = TemporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources _uds = _dt.UserDataSources;
                    try
                    {
                        SAPbouiCOM.UserDataSource _udsSc;
                        // If the form has no "Load" data source, the catch below creates it as a
                        // short number of size 5 and sets the same value.
                        _udsSc = _uds.Item("Load");
                        // Sets "Load" to 2 after a successful update; the form's other handlers
                        // read this flag, so keep the value in step with them.
                        try { _udsSc.ValueEx = "2"; }
                        finally
                        {
                            Memory.ReleaseComObject(_udsSc);
                        }
                    }
                    catch
                    {
                        SAPbouiCOM.UserDataSource _udsSc = _uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            _udsSc.ValueEx = "2";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(_udsSc);
                        }
                    }
                    finally
                    {
                        // These are released in finally, so the COM wrappers are freed whichever
                        // path ran.
                        Memory.ReleaseComObject(_uds);
                        Memory.ReleaseComObject(_dt);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike add and update, the form is unfrozen in every case. It is released only
                // when the delete is cancelled; otherwise it is kept for OnFormDataDeleteAfter.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PFTradeDocuments);
                try
                {
                    TemporaryForm.Freeze(true);
                    // Here LoadFromForm is called without the second argument that the add and
                    // update paths pass.
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        // Cancels the delete with a translated message that includes the
                        // document's Code.
                        SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
                        return;
                    }
                }
                catch (Exception er)
                {
                    SetBubbleEvent(false, er.Message);
                    return;
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // GetBubbleEvent is false when either branch above cancelled the delete, so
                    // only then is the form released here.
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The document is told whether the delete succeeded; any error is shown, and
                    // the form is unfrozen and released in every case.
                    TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Local variables are used here because no later handler needs this form or
                // document.
                SAPbouiCOM.Form _frm = businessObjectInfo.CurrentForm;
                ITrade _oobj = UdoFactoryClass.CreateDocument("", ObjectTypes.PFTradeDocuments);
                try
                {
                    _frm.Freeze(true);
                    _oobj.LoadFromForm(_frm);
                    _oobj.LoadToFormAfterLoad(_frm);
                    // An editable form is set back to OK mode after LoadToFormAfterLoad has
                    // written its values; a form in view mode is left as it is.
                    if (_frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        _frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception er)
                {
                    // Load errors are shown but not rethrown, and the finally block still
                    // unfreezes and releases the form.
                    ExceptionHandler.RegisterErrorAndDisplay(er.Message, true, er);
                }
                finally
                {
                    _frm.Freeze(false);
                    Memory.ReleaseComObject(_frm);
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_Trade" reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and case-sensitive; the string matches the one in the
            // EnableEvent attribute, so renaming the form type means changing both.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
