/*
 * Handles SAP Business One data events for the DORBEFEN_TestPrp form by building a fresh
 * TestProperty bean from the form's current contents and letting that bean check or adjust the
 * form. Before add, update and delete, a failed check or an exception sets the bubble event to
 * false with a translated message, which cancels the action. After add and before an allowed
 * delete, the four user data sources are cleared. Update is split across two events that share the
 * tempForm and tempUdo fields, so update-before must run before update-after. Most handlers freeze
 * the form while working and thaw it and release COM references in finally blocks.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Bean;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Data;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Core.Enumerators;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.ObjectHandlers;
using CylaLia.Core.Exceptions;
using CylaLia.Core.L10N;
using CylaLia.Core.Data;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Copies the form into a new bean and asks it to prepare the form for adding. A false
        /// result cancels the add and reports the bean's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var boundForm = businessObjectInfo.CurrentForm;
                try
                {
                    boundForm.Freeze(true);
                    // A new bean is created for each event, so no bean state carries over between
                    // add attempts.
                    ITestProperty boundBean = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);

                    (boundBean as UIUDOBean).LoadFromForm(boundForm, true);


                    if (!(boundBean as UIUDOBean).LoadToFormBeforeAdd(boundForm))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", boundBean.ErrorDescription));

                }
                catch (Exception e)
                {
                    // Any exception from loading or preparing also cancels the add, and the
                    // exception is registered as an error.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // This runs on success, on cancellation and after an exception, so the form is
                    // never left frozen by this handler.
                    boundForm.Freeze(false);
                    Memory.ReleaseComObject(boundForm);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Runs after the add has been saved and blanks the four user data sources bound to the
        /// form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var boundForm = businessObjectInfo.CurrentForm;

                DataSources dataSources = boundForm.DataSources;

                UserDataSources userDataSources = dataSources.UserDataSources;
                // These lookups happen before the freeze, so the finally block below only runs
                // once all four sources were obtained.
                UserDataSource tsGrCodDs = userDataSources.Item("TsGrCodDs");
                UserDataSource tsGrNamDs = userDataSources.Item("TsGrNamDs");
                UserDataSource tsGrRmkDs = userDataSources.Item("TsGrRmkDs");
                UserDataSource tsPrUseDs = userDataSources.Item("TsPrUseDs");
                try
                {
                    boundForm.Freeze(true);

                    tsGrCodDs.ValueEx = "";
                    tsGrNamDs.ValueEx = "";
                    tsGrRmkDs.ValueEx = "";
                    tsPrUseDs.ValueEx = "";
                }
                finally
                {
                    boundForm.Freeze(false);
                    // References are released in reverse order of acquisition: the sources first,
                    // then their collection, the DataSources object and the form.
                    Memory.ReleaseComObject(tsPrUseDs);
                    Memory.ReleaseComObject(tsGrRmkDs);
                    Memory.ReleaseComObject(tsGrNamDs);
                    Memory.ReleaseComObject(tsGrCodDs);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(boundForm);
                }
            }
            finally
            {

            }
        }
        /// <summary>
        /// The form is frozen here and, unless the update is cancelled, stays frozen until the matching
        /// update-after handler thaws it; tempForm and tempUdo carry state between the two events, so they must not be
        /// released or reset in between.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Records whether Freeze(true) succeeded, so the catch only thaws a form that was
                // actually frozen.
                bool frozen = false;
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);
                    frozen = true;
                    // Stored in a field because update-after writes this same bean back to the
                    // form.
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                    // On a false result the update is cancelled and the form is thawed here, since
                    // the freeze is otherwise released only by the update-after handler.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        frozen = false;
                        tempForm.Freeze(false);
                    }
                }
                catch (Exception e)
                {
                    // If the exception came after the freeze, the form is thawed before the update
                    // is cancelled.
                    if (frozen)
                        tempForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Uses the tempUdo and tempForm set by update-before, writes the bean back to the form and
        /// then thaws it. An error here cannot cancel the finished update, so it is shown on the
        /// status bar and registered instead. tempForm is not released here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    // Thaws on failure as well, which ends the freeze begun in update-before.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Loads the form into a bean and cancels the delete when the bean reports that it cannot
        /// be deleted. Otherwise it clears the four user data sources and lets the delete go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var boundForm = businessObjectInfo.CurrentForm;
                try
                {
                    boundForm.Freeze(true);
                    ITestProperty boundBean = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);

                    (boundBean as UIUDOBean).LoadFromForm(boundForm, true);


                    // The return still runs the outer finally, so the form is thawed and released
                    // even when deletion is refused.
                    if (!(boundBean as global::CylaLia.ProcessForce.API.Core.IUDOBean).CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                        return;
                    }


                    // Data sources are only touched after the delete has been allowed.
                    DataSources dataSources = boundForm.DataSources;

                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource tsGrCodDs = userDataSources.Item("TsGrCodDs");
                    UserDataSource tsGrNamDs = userDataSources.Item("TsGrNamDs");
                    UserDataSource tsGrRmkDs = userDataSources.Item("TsGrRmkDs");
                    UserDataSource tsPrUseDs = userDataSources.Item("TsPrUseDs");
                    try
                    {
                        tsGrCodDs.ValueEx = "";
                        tsGrNamDs.ValueEx = "";
                        tsGrRmkDs.ValueEx = "";
                        tsPrUseDs.ValueEx = "";
                    }
                    finally
                    {
                        // Released in reverse order of lookup. The form itself is released by the
                        // outer finally.
                        Memory.ReleaseComObject(tsPrUseDs);
                        Memory.ReleaseComObject(tsGrRmkDs);
                        Memory.ReleaseComObject(tsGrNamDs);
                        Memory.ReleaseComObject(tsGrCodDs);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (Exception e)
                {
                    // An exception, including one raised while clearing the sources, cancels the
                    // delete.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    boundForm.Freeze(false);
                    Memory.ReleaseComObject(boundForm);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// After a record loads, the bean reads the form and then refreshes it through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var boundForm = businessObjectInfo.CurrentForm;
                try
                {
                    boundForm.Freeze(true);
                    ITestProperty boundBean = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);

                    (boundBean as UIUDOBean).LoadFromForm(boundForm, true);
                    (boundBean as UIUDOBean).LoadToFormAfterLoad(boundForm);
                    // A form in view mode keeps that mode. Any other mode, for example update mode
                    // left by the refresh, becomes OK mode, so the loaded record does not appear
                    // changed.
                    if (boundForm.Mode != BoFormMode.fm_VIEW_MODE)
                        boundForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // A load cannot be cancelled at this point, so failures are only shown on the
                    // status bar and registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    boundForm.Freeze(false);
                    Memory.ReleaseComObject(boundForm);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Limits this handler to the DORBEFEN_TestPrp form type, the same one named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String equality here is ordinal and case-sensitive, so any other form type makes the
            // handler skip the event.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }
    }
}
