/*
 * Drives the Trade document form through the SAP Business One data events. Before an add, update
 * or delete, it builds a fresh Trade document object, fills it from the current form and prepares
 * it. After the action, it gives that object the success flag and hands the form back. The form
 * and the object are stored in the TemporaryForm and TemporaryUdo fields, so each After handler
 * depends on its matching Before handler having run first on this instance. The form stays frozen
 * from the Before step until the After step or a failure unfreezes it, and HandleEvent limits all
 * of this to one form type.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Config;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent(Api.Documents.DocumentTypes.PlantMaintenance.Trade.Trade.UID)]
    class TradeDataEventHandler:ApplicationDataEvent
    {
        public TradeDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document are kept in fields because the matching After handler reuses
            // them; a Before failure releases the form, since that handler then does not run.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document object is created on every add, so nothing from an earlier add on
            // this handler carries into this one.
            TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",(ObjectTypes)Api.Documents.DocumentTypes.PlantMaintenance.Trade.Trade.TypeID);
            try
            {
                // Freezing stops the form from repainting while values are read from it and
                // written back. The freeze is only lifted by the catch below or by
                // OnFormDataAddAfter.
                TemporaryForm.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception Ex)
            {
                TemporaryForm.Freeze(false);
                // Passing false with the message cancels the add and shows the error text.
                SetBubbleEvent(false, Ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((TemporaryUdo as UIUDOBean)).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception Ex)
            {
                // Errors from AfterAdd are registered and shown instead of being thrown, so the
                // finally block still runs.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Ex.Message,true, Ex);
            }
            finally {
                // Lifts the freeze applied in OnFormDataAddBefore and releases the form reference
                // stored there.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // Same setup as the add path, but it ends with LoadToFormBeforeUpdate instead.
            TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", (ObjectTypes)Api.Documents.DocumentTypes.PlantMaintenance.Trade.Trade.TypeID);
            try
            {
                TemporaryForm.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception Ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, Ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((TemporaryUdo as UIUDOBean)).AfterUpdate(businessObjectInfo.ActionSuccess);
                // On a failed update, only AfterUpdate is told. The return still passes through
                // the outer finally, so the form is unfrozen and released either way.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                ((TemporaryUdo as UIUDOBean)).LoadToForm(TemporaryForm);
                
                SAPbouiCOM.DataSources dataSources = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item throws when the form has no "Load" user data source. The catch then
                    // adds one as a short number of size 5, so both paths end with "Load" set to
                    // "2".
                    SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                catch
                {
                    SAPbouiCOM.UserDataSource userDataSource2 = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        userDataSource2.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource2);
                    }
                }
                finally
                {
                    // The collection wrappers are released only after whichever path set the value
                    // has finished with them.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception Ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true,Ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", (ObjectTypes)Api.Documents.DocumentTypes.PlantMaintenance.Trade.Trade.TypeID);
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with a translated message
                // that includes the document's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false,
                       CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                   "DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
                    cancelled = true;
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
                cancelled = true;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released here only if the delete was cancelled. Otherwise
                // OnFormDataDeleteAfter still needs TemporaryForm and releases it itself.
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception Ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Ex.Message,true, Ex);
            }
            finally
            {
                // The form was already unfrozen in OnFormDataDeleteBefore, so this second unfreeze
                // comes before the release that pairs with the reference kept there.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // A local document and a local form are used here instead of the shared fields, so a
            // load cannot overwrite the state a pending add, update or delete relies on.
            CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade.ITrade TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", (ObjectTypes)Api.Documents.DocumentTypes.PlantMaintenance.Trade.Trade.TypeID);

            try
            {
                form.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(form);
                (TemporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in any mode other than view mode is set to OK mode, so the freshly loaded
                // values count as unchanged. View mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true,Ex);
            }
            finally
            {
                form.Freeze(false);
                // Releases the local form reference taken at the start of this method.
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_Trade" are handled. The string ==
            // comparison is ordinal and case-sensitive, so any other form type returns false.
            bool retVal = businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
            return retVal;
        }
    }
}
