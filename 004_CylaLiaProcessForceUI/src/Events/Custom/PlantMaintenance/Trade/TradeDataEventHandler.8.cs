/*
 * Handles the add, update, delete and load data events of the Trade form by moving form values
 * into a Trade document object created from the factory. Each Before handler stores the event's
 * form and a fresh document in the shared TemporaryForm and TemporaryUdo fields, freezes the form
 * and loads it. The matching After handler reuses those fields, reports the outcome to the
 * document, then unfreezes and releases the form. So each Before call must come before its After
 * call on the same handler.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    partial class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler()
        {
        }

        /// <summary>
        /// Loads the form into a new document and lets it prepare the form before adding. On error
        /// the add is cancelled with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            try
            {
                // On success the form stays frozen here; OnFormDataAddAfter unfreezes and releases
                // it.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception e)
            {
                TemporaryForm.Freeze(false);
                // Passing false cancels the add and shows the message.
                this.SetBubbleEvent(false, e.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Relies on TemporaryUdo and TemporaryForm from OnFormDataAddBefore. ActionSuccess tells
        /// the document whether the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                
            }
            finally
            {
                // Runs even when AfterAdd throws, so the freeze set in the Before handler is
                // always undone here.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same steps as the add case, but prepares the form with LoadToFormBeforeUpdate. The form
        /// stays frozen until OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception e)
            {
                TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, e.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// The document always gets AfterUpdate. Only a successful update reloads the form and
        /// writes the "Load" marker.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // A failed update returns here, but the outer finally still unfreezes and releases
                // the form.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                DataSource BItem = TemporaryForm.DataSources;
                UserDataSources userDataSource = BItem.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no "Load" user data source exists yet. The catch below
                        // then creates it.
                        UserDataSource dataSource = userDataSource.Item("Load");
                        try
                        {
                            dataSource.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }
                    catch
                    {
                        // Creates "Load" as a short number of length 5 and sets it to "2", the
                        // same value as the branch above.
                        UserDataSource dataSource = userDataSource.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            dataSource.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }
                }
                finally
                {
                    // Releases the COM wrappers fetched from the form, whichever branch ran.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(BItem);
                }
            }
            catch (System.Exception e)
            {
                
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Cancels the delete when the document, loaded from the form, refuses via CanDelete or
        /// loading throws. Unlike add and update, the form is unfrozen here in every case.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    // The translated message is filled with the document's Code.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
                
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released only when the delete was cancelled. Otherwise
                // OnFormDataDeleteAfter still needs TemporaryForm.
                if (!this.GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Reports the delete result to the document kept from OnFormDataDeleteBefore, then
        /// releases the form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These locals hide the shared fields, so loading a record leaves any add, update or
            // delete state in progress untouched.
            Form TemporaryForm = businessObjectInfo.CurrentForm;
            var TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                (TemporaryUdo as UIUDOBean).LoadToFormAfterLoad(TemporaryForm);
                // Returning a form not in view mode to OK mode after loading keeps it from showing
                // as modified. A form in view mode is left as is.
                if (TemporaryForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    TemporaryForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }



        /// <summary>
        /// Only events whose FormTypeEx matches this exact string reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
