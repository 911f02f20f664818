/*
 * Runs the add, update, delete and load data events of the "DORBEFEN_Trade" form through an ITrade
 * document that UdoFactoryClass creates. Each Before handler stores the current form and a new
 * document in the two fields, freezes the form, and copies values from the form into the document
 * and back. The matching After handler reuses those fields: it tells the document whether the
 * action succeeded, then unfreezes and releases the form. A Before call must therefore come before
 * its After call on the same instance. The load handler uses only locals and does not touch the
 * shared fields.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Others;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Localizers;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using CylaLia.ProcessForce.Database;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    class TradeDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Shared between a Before handler and its After handler; each Before call overwrites both,
        /// so an After call works on whatever the most recent Before call stored.
        /// </summary>
        ITrade TemporaryUdo = null;
        SAPbouiCOM.Form TemporaryForm;

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document is built for every add, so no values carry over from an earlier
            // event.
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TradeID);
            try
            {
                this.TemporaryForm.Freeze(true);
                // The form is filled into the document and then written back before the add goes
                // ahead; on success the form stays frozen until OnFormDataAddAfter unfreezes and
                // releases it.
                this.TemporaryUdo.LoadFromForm(this.TemporaryForm, true);
                this.TemporaryUdo.LoadToFormBeforeAdd(this.TemporaryForm);
            }
            catch (Exception e)
            {
                // On failure the form is unfrozen, the add is cancelled with the exception text,
                // and the form is released here, since the After handler may not run.
                this.TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, e.Message);
                Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // ActionSuccess is passed on, so the document is told about failed adds as well as
                // successful ones.
                this.TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {   
                // Runs even if AfterAdd throws, so the form frozen in OnFormDataAddBefore is never
                // left frozen.
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            // Same sequence as the add path, except that values are written back through
            // LoadToFormBeforeUpdate.
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TradeID);
            try
            {
                this.TemporaryForm.Freeze(true);
                this.TemporaryUdo.LoadFromForm(this.TemporaryForm, true);
                this.TemporaryUdo.LoadToFormBeforeUpdate(this.TemporaryForm);
            }
            catch (Exception e)
            {
                this.TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, e.Message);
                Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                // On a failed update the form is not reloaded; the finally block still unfreezes
                // and releases it.
                if (!businessObjectInfo.ActionSuccess)
                {
                    return;
                }
                // After a successful update, the document's values are written back into the form.
                this.TemporaryUdo.LoadToForm(this.TemporaryForm);
                
                var dataSources = this.TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no "Load" user data source exists, so the catch creates
                        // it as a short number of length 5 and sets the same value "2".
                        var load = userDataSources.Item("Load");
                        try
                        {
                            load.ValueEx = "2";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(load);
                        }
                    }
                    catch
                    {
                        var load = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            load.ValueEx = "2";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(load);
                        }
                    }
                }
                finally
                {
                    // Releases the COM wrappers for the two collections fetched above, whichever
                    // branch ran.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TradeID);
            // Decides whether the form is released here or is left for OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                this.TemporaryForm.Freeze(true);
                // Unlike add and update, this call passes no second argument.
                this.TemporaryUdo.LoadFromForm(this.TemporaryForm);

                // When the document refuses deletion, the delete is cancelled with a translated
                // message that includes the entry's Code.
                if(!this.TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    this.SetBubbleEvent(false,Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry",this.TemporaryUdo.Code));
                }
                
            }
            catch (Exception e)
            {
                cancelled = true;
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unlike add and update, delete unfreezes here on every path; the form is
                // released here when the delete is cancelled, else in the After handler.
                this.TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    Memory.ReleaseComObject(this.TemporaryForm);
                }
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Calls Freeze(false) again even though OnFormDataDeleteBefore already did, then
                // releases the form that Before kept because the delete was not cancelled.
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Uses locals instead of the shared fields, so a load between a Before call and its
            // After call does not replace their form or document.
            ITrade utility = UdoFactoryClass.CreateDocument("", ObjectTypes.TradeID);
            try
            {
                form.Freeze(true);
                utility.LoadFromForm(form);
                utility.LoadToFormAfterLoad(form); 
                // Writing values with LoadToFormAfterLoad can change the form's mode, so any form
                // not in view mode is set back to OK mode and the loaded data is not treated as an
                // unsaved edit.
                if (form.Mode!=BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from the "DORBEFEN_Trade" form type are handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive comparison; any other form type is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }

        public TradeDataEventHandler()
        {
        }
    }
}
