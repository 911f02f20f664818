/*
 * Hooks the counter scheme form's data events so that a UDO document of type PF_CT_SCHEME built
 * from the form can check and adjust each add, update and delete. Each before handler reads the
 * form into a new UDO and cancels the event through SetBubbleEvent with a translated message when
 * the UDO rejects it or an exception occurs. The before handlers store the UDO in temporaryUdo,
 * and for update and delete the form in temporaryForm, and the matching after handlers read them
 * back, so each after handler depends on its before handler having run first. Forms are frozen
 * while they are worked on and released with Memory.ReleaseComObject once their last handler is
 * done.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using Translations = CylaLia.Core.Translations;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{

    [EnableEvent("DORBEFEN_CtScheme")]
    partial class CounterSchemeDataEventHandler : ApplicationDataEvent{ 

        /// <summary>
        /// Builds temporaryUdo from the form and lets LoadToFormBeforeAdd check it and write values
        /// back. A false result or any exception cancels the add with an error message. The form is
        /// thawed and released here on every path, while temporaryUdo is kept for
        /// OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CT_SCHEME);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));
                    return;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Passes ActionSuccess to the UDO created in OnFormDataAddBefore. Errors here are only
        /// logged and shown on the status bar; this handler does not change the bubble event.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
                return;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Unlike the add path, this keeps the form frozen in temporaryForm when the check passes,
        /// so that OnFormDataUpdateAfter can reload it and then thaw and release it. Only the
        /// failing paths thaw and release the form here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CT_SCHEME);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                    return;
                }
            }
            catch (Exception ex)
            {
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Tells the UDO from OnFormDataUpdateBefore whether the update succeeded, then writes its
        /// values back onto the same form. It also marks the form through the "Load" user data
        /// source.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);

                // Item throws when the form has no "Load" data source yet. The catch then creates
                // one as a short number of size 5, so the first update adds it and later updates
                // overwrite its value with "1".
                try {
                    temporaryForm.DataSources.UserDataSources.Item("Load").ValueEx = "1";
                } catch {
                    temporaryForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5).ValueEx = "1";
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
                return;
            }
            finally
            {
                // Thaws the form frozen in OnFormDataUpdateBefore, whether or not the reload
                // succeeded, and ends its use.
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken before the try so the finally block can always thaw it; it is
            // released there only when the delete is cancelled, else OnFormDataDeleteAfter uses it.
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CT_SCHEME);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // A false result from CanDelete cancels the delete. The finally block detects this
                // through GetBubbleEvent and releases the form, because OnFormDataDeleteAfter will
                // not need it.
                if (!temporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
            }
            finally
            {
                temporaryForm.Freeze(false);
                // When the delete is allowed to go on, the form stays unreleased for
                // OnFormDataDeleteAfter.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }
        /// <summary>
        /// Reports the delete result to the UDO from OnFormDataDeleteBefore, then thaws and
        /// releases the form that handler kept.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
                return;
            }
            finally
            {
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// After a record loads, a new local UDO reads the form and writes back through
        /// LoadToFormAfterLoad. It shares no state with the other handlers, and its errors are
        /// logged and displayed without cancelling anything.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CT_SCHEME) as UIUDOBean;
                udo.LoadFromForm(form);
                udo.LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits handling to forms whose FormTypeEx matches the identifier in the EnableEvent
        /// attribute. Any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }

    
}
