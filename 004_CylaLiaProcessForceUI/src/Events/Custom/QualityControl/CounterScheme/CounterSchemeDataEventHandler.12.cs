/*
 * Validates and completes add, update and delete of counter-scheme records on SAP Business One
 * forms of type DORBEFEN_CtScheme by passing the form data through a PF_CT_CTS UDO bean. Each
 * Before handler builds a new bean, copies the form into it, and can cancel the action with
 * SetBubbleEvent(false, message). The matching After handler reuses that bean through the shared
 * temporaryUdo field, so a Before call must come before its After call. Update and delete also
 * keep the form in temporaryForm across the pair.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    using Core.DI.Tools;
    using Core.Exceptions;
    using Core.UI.Tools;
    using API.Core;
    [EnableEvent("DORBEFEN_CtScheme")]
    partial class CounterSchemeDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Stores the new bean in temporaryUdo so OnFormDataAddAfter can report the outcome to it.
        /// Unlike the update path, the form is frozen and released within this call only.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CT_CTS);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                // A false result from LoadToFormBeforeAdd cancels the add and puts the bean's
                // ErrorDescription into the translated message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                // Any exception in the try, including one from the factory, is logged and also
                // cancels the add.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the bean that OnFormDataAddBefore created. Errors here can no
        /// longer cancel anything, so they are only logged and shown on the status bar.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
            }
            finally
            {
                form.ReleaseComObject();
            }
        }

        /// <summary>
        /// The form is kept in temporaryForm and stays frozen on success; OnFormDataUpdateAfter
        /// unfreezes and releases it. This handler undoes its freeze and releases the form only
        /// when the update is cancelled or throws.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CT_CTS);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
                    temporaryForm.ReleaseComObject();
                }
            }
            catch (System.Exception ex)
            {
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
                temporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Reuses the bean and form kept by OnFormDataUpdateBefore. It reloads the form from the
        /// bean and then sets the form's "Load" user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // The "Load" user data source may not exist yet. In that case Item throws, the
                // inner catch releases the collections fetched so far and rethrows, and this outer
                // catch creates the source as a short number of size 5 before setting it.
                try
                {
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    SAPbouiCOM.UserDataSource loadSource;
                    try
                    {
                        loadSource = userDataSources.Item("Load");
                    }
                    catch
                    {
                        userDataSources.ReleaseComObject();
                        dataSources.ReleaseComObject();
                        throw;
                    }
                    try
                    {
                        // The COM wrappers fetched above are released in the finally whether or
                        // not this assignment succeeds.
                        loadSource.ValueEx = "1";
                    }
                    finally
                    {
                        loadSource.ReleaseComObject();
                        userDataSources.ReleaseComObject();
                        dataSources.ReleaseComObject();
                    }
                }
                catch
                {
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    try
                    {
                        var loadSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadSource.ValueEx = "1";
                        }
                        finally
                        {
                            loadSource.ReleaseComObject();
                        }
                    }
                    finally
                    {
                        userDataSources.ReleaseComObject();
                        dataSources.ReleaseComObject();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
            }
            finally
            {
                // The freeze set in OnFormDataUpdateBefore ends here, and the temporaryForm from
                // that call is released.
                temporaryForm.Freeze(false);
                temporaryForm.ReleaseComObject();
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // temporaryForm is kept for OnFormDataDeleteAfter, which unfreezes and releases it; it
            // is released here only when the delete is cancelled.
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CT_CTS);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // CanDelete alone decides whether deletion is allowed. A refusal cancels the
                // delete with a fixed translated message.
                if (!temporaryUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
            }
            finally
            {
                temporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    temporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Reports ActionSuccess to the bean from OnFormDataDeleteBefore and releases the form that
        /// handler kept.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                temporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Uses a local bean rather than temporaryUdo, so a load between a Before and an After call
        /// does not replace the bean those handlers share.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                API.Documents.QualityControl.CounterScheme.ICounterScheme udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CT_CTS);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (System.Exception ex)
            {
                // There is no action to cancel after a load, so the error is only logged and
                // displayed.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.ReleaseComObject();
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_CtScheme reach these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive comparison that matches the form type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
