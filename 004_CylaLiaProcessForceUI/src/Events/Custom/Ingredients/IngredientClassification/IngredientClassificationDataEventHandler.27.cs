/*
 * Runs checks and keeps data in step for ingredient classification forms around SAP Business One
 * form data events, using a document object made by UdoFactoryClass. Add, update and delete each
 * build a fresh document, fill it from the form and run its check. A failed check or an exception
 * shows a status bar error and calls SetBubbleEvent(false). Update spans two events that share the
 * tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for
 * the same form. Load copies form data into the document and back, then adjusts the form mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler() : base() { }

        /// <summary>
        /// Freezes the form while the document reads it and runs its pre-add check, and reports a
        /// failed check through SetBubbleEvent(false).
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var formAdd = businessObjectInfo.CurrentForm;
                try
                {
                    // The finally block unfreezes the form on every path, including when the
                    // factory or the check throws.
                    formAdd.Freeze(true);
                    var tmpUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Plg_TcUdoIgdCls) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;

                    // If the factory result is not a UIUDOBean, the as-cast gives null and
                    // LoadFromForm throws a NullReferenceException, which the inner catch reports
                    // as an add error.
                    var addUdo = tmpUdo as CylaLia.ProcessForce.API.Core.UIUDOBean;
                    addUdo.LoadFromForm(formAdd);

                    // The error text comes from the document's ErrorDescription, which
                    // LoadToFormBeforeAdd is expected to fill when it returns false.
                    if (!addUdo.LoadToFormBeforeAdd(formAdd))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tmpUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex1)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex1.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                    SetBubbleEvent(false);
                }
                finally
                {
                    formAdd.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // The outer catch only rethrows with the original stack trace, so errors outside
                // the inner try, such as reading CurrentForm, go to the caller.
                throw;
            }
        }

        /// <summary>
        /// Nothing happens after a successful add; the override is a no-op.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores the form and document in the tempForm and tempUdo fields so that
        /// OnFormDataUpdateAfter can write the same document back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The form is found by FormUID through the application's form collection
                    // rather than taken from CurrentForm.
                    tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                    tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Plg_TcUdoIgdCls) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;

                    var updateUdo = tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean;
                    updateUdo.LoadFromForm(tempForm);
                    if (!updateUdo.LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex1)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex1.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back into the stored form, then sets
        /// the "Load" user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Errors from Add are ignored, so the later step that sets the value still
                    // runs even if adding fails.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }

                try
                {
                    var updateUdo = tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean;
                    // If tempUdo is null here, the as-cast gives null and LoadToForm throws, which
                    // the catch below reports.
                    updateUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex1)
                {
                    // The form is unfrozen on the error path as well as after a successful
                    // LoadToForm.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex1.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                }

                try
                {
                    // Set only after the write-back step, and any failure is ignored so the update
                    // event still completes.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Blocks deletion when the document, filled from the form, reports through CanDelete that
        /// it may not be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var formDel = businessObjectInfo.CurrentForm;
                try
                {
                    formDel.Freeze(true);
                    var tmpUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Plg_TcUdoIgdCls) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;

                    var delUdo = tmpUdo as CylaLia.ProcessForce.API.Core.UIUDOBean;
                    delUdo.LoadFromForm(formDel);

                    // CanDelete is called through the IIngredientClassification interface, while
                    // LoadFromForm above used the UIUDOBean cast of the same object.
                    if (!tmpUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tmpUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex1)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex1.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex1.Message, true, ex1);
                    SetBubbleEvent(false);
                }
                finally
                {
                    formDel.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports load errors on the status bar but does not call SetBubbleEvent, unlike the add,
        /// update and delete handlers.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var formLoad = businessObjectInfo.CurrentForm;

                try
                {
                    formLoad.Freeze(true);

                    var tmpUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Plg_TcUdoIgdCls) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;

                    var loadUdo = tmpUdo as CylaLia.ProcessForce.API.Core.UIUDOBean;
                    // Filling the document from the form and then calling LoadToForm lets the
                    // document write its own view of the data back onto the same form.
                    loadUdo.LoadFromForm(formLoad);//from form
                    loadUdo.LoadToForm(formLoad);//to form

                    // A form in view mode keeps its mode; any other mode is set to OK mode after
                    // the write-back.
                    if (formLoad.Mode != BoFormMode.fm_VIEW_MODE)
                        formLoad.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex2)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex2.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex2.Message, true, ex2);
                }
                finally
                {
                    formLoad.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This handler acts only on events from forms whose FormTypeEx is "DORBEFEN_IgdClass", which
        /// is the same name used in EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is an ordinal, case-sensitive string match, so a FormTypeEx that
            // differs only in letter case is not handled.
            try
            {
                var handled = businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";

                return handled;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
