/*
 * Handles the add, update, delete and load data events of "DORBEFEN_MatList" forms by passing form
 * data through a material list document made by UdoFactoryClass. Each Before handler stores the
 * current form and a new document in the shared TemporaryForm and TemporaryUdo fields, freezes the
 * form and fills the document from it. The matching After handler reuses those fields: it passes
 * the action's success flag to the document, then unfreezes and releases the form. An After call
 * therefore depends on its Before call having run first. The load handler uses local variables and
 * does not touch the shared fields.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Resources;
using CylaLia.Core.Controls;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Callbacks;
using CylaLia.Core.Callbacks.Arguments;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Services.PlantMaintenance;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.ChooseFromLists;
using CylaLia.Core.DI.Database.QueryManager;
using CylaLia.ProcessForce.API.Linking;
using CylaLia.ProcessForce.UI.ChooseFromLists.PlantMaintenance.MaterialList;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.WorkOrder;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    class MaterialListDataEventHandler : ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
            : base()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            // The form and document stored here are the ones OnFormDataAddAfter works on later.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaterialListDocument);

            try
            {
                // On success the form stays frozen until OnFormDataAddAfter unfreezes it.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // Cancels the add with the exception text. The form is unfrozen and released here
                // because the success path leaves both steps to the After handler.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
      }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            // Uses the form and document stored by OnFormDataAddBefore, so that method must have
            // run first.
            try
            {

                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs even when ActionSuccess is false or AfterAdd throws, which ends the freeze
                // started in the Before handler.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            // Same setup as the add path, with the fields filled for OnFormDataUpdateAfter.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaterialListDocument);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                // A failed update check cancels the event and frees the form here, as in the add
                // path.
                SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the document reloads the form, the form's "Load" user data source is set
                // to 1.
                DataSources dataSources = TemporaryForm.DataSources;
                UserDataSources userSources = dataSources.UserDataSources;

                try
                {
                    // Item throws when no "Load" source exists, and the catch then creates one as
                    // a short number of width 5. On a form's first update the source is added; on
                    // later updates the existing one is set.
                    UserDataSource userDataSource = userSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = 1.ToString();
                    }
                    finally
                    {
                        // The source wrapper is released even if setting its value fails.
                        Memory.ReleaseComObject(userDataSource);
                    }

                }
                catch
                {
                    UserDataSource userDataSource = userSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {

                        userDataSource.ValueEx = "1";

                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                finally
                {
                    // Only the collection wrappers are released here; the form itself is released
                    // by the outer finally.
                    Memory.ReleaseComObject(userSources);
                    Memory.ReleaseComObject(dataSources);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaterialListDocument);

            // Tracks whether the delete will be stopped, which decides whether this method or
            // OnFormDataDeleteAfter releases the form.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When the document refuses deletion, the event is cancelled with a translated
                // message that includes the document's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
                          

            }
            catch (Exception ex)
            {
                // Any error while loading or checking the document also cancels the delete.
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here on every path.
                TemporaryForm.Freeze(false);
                // A form whose delete goes ahead stays in TemporaryForm so OnFormDataDeleteAfter
                // can release it.
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);

            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);

            }
            catch (Exception ex)
            {
                // Errors are reported here and not rethrown, so the finally block still releases
                // the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Local variables are used so a load event does not overwrite the fields shared by the
            // Before and After handlers.
            var tempForm = businessObjectInfo.CurrentForm;
            IMaterialList temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaterialListDocument);
            try
            {
                tempForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(tempForm);
                (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                
                // After loading, any mode other than view mode is set to OK mode; view mode is
                // left as it is.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                // Code controls are set only for a document with a code. Errors from
                // SetCodeControl are ignored so they do not block the load.
                if (!string.IsNullOrEmpty(temporaryUdo.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(tempForm, "CodeTbx", "DescTbx");
                    }
                    catch { }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to events from forms of the type named in EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }
    }
}
