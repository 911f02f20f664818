/*
 * Runs the add, update, delete and load data events of forms whose type is "DORBEFEN_Trade", as
 * checked by HandleEvent. Each Before handler gets a trade order document from UdoFactoryClass and
 * fills it from the form. It keeps both in the shared TemporaryForm and TemporaryUdo fields and
 * leaves the form frozen when it succeeds. The matching After handler reads those fields to pass
 * on the action's success, then unfreezes and releases the form. A Before handler must therefore
 * run before its After handler. The load handler uses only local variables.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using Microsoft.CSharp.RuntimeBinder;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    partial class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler()
            : base()
        {
            
        }

        
        /// <summary>
        /// Fills a new trade document from the form with the flag set to true, then lets
        /// LoadToFormBeforeAdd write values back to the form. On success the form stays frozen and
        /// unreleased until OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMTradeOrder);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm); 
            }
            catch (Exception exception)
            {
                // On any failure the form is unfrozen, the add is cancelled with the exception
                // text, and the form is released at once.
                TemporaryForm.Freeze(false);
                base.SetBubbleEvent(false, exception.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// AfterAdd is called whether the add succeeded or not. Errors are displayed rather than
        /// rethrown. The finally block undoes the freeze and the hold on the form left by
        /// OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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

        /// <summary>
        /// Mirrors the add handler but calls LoadToFormBeforeUpdate. The form stays frozen and held
        /// on success.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMTradeOrder);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm); 
            }
            catch (Exception exception)
            {
                TemporaryForm.Freeze(false);
                base.SetBubbleEvent(false, exception.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes the update result to the document, and on success reloads the form and sets the
        /// "Load" user data source to "2".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // A failed update returns here, and the outer finally still unfreezes and releases
                // the form.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                DataSource dataSource = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    // Item throws when the form has no "Load" user data source. The catch then
                    // creates it as a short number of size 5 and sets the same value.
                    UserDataSource userDataSource = userDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                catch { 
                    UserDataSource userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        userDataSource.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }finally{
                    // These release calls run whether the source was found or added.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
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

        /// <summary>
        /// LoadFromForm is called here without the true flag used by add and update. If CanDelete
        /// returns false, the delete is cancelled with a translated message that includes the
        /// document's Code.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMTradeOrder); ;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
               
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released only when the delete was cancelled. Otherwise
                // OnFormDataDeleteAfter still needs TemporaryForm and releases it there. The form
                // is unfrozen here either way.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Reports the delete result to the document kept by OnFormDataDeleteBefore, then unfreezes
        /// and releases the stored form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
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

        /// <summary>
        /// Uses local variables so a load does not overwrite the form and document held by a
        /// pending Before/After pair.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var localTemporaryForm = businessObjectInfo.CurrentForm;
            ITrade localTemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMTradeOrder);
            try
            {
                localTemporaryForm.Freeze(true);
                (localTemporaryUdo as UIUDOBean).LoadFromForm(localTemporaryForm);
                (localTemporaryUdo as UIUDOBean).LoadToFormAfterLoad(localTemporaryForm); 
                // After the document writes back to the form, any mode except view mode is set to
                // OK mode.
                if (localTemporaryForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    localTemporaryForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                localTemporaryForm.Freeze(false);
                Memory.ReleaseComObject(localTemporaryForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_Trade" are handled; all others are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
