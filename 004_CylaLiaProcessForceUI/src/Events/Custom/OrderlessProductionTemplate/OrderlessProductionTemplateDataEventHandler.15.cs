/*
 * Handles the before-add, before-update, after-load and after-update data events of orderless
 * production template forms, and only for the form type checked in HandleEvent. Each handler
 * creates a production template document from the factory, fills it from the form, and lets it
 * write back into the form while screen redraw is frozen. The before-add and before-update
 * handlers cancel the save with the document's error text when that step fails. The after-update
 * handler reuses the bomUDO field set by the before-update handler, so it depends on that handler
 * having run first for the same save.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    partial class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    // The field is replaced on every add, so it holds the document for the latest
                    // save.
                    bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfOrderlessProductionTemplate) as API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate;

                    var form = businessObjectInfo.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as API.Core.UIUDOBean).LoadFromForm(form, true);
                        // A false result cancels the add through SetBubbleEvent and passes on the
                        // document's own error description.
                        if (!(bomUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                        {
                            SetBubbleEvent(false, bomUDO.ErrorDescription);
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception here also cancels the add, but it is not rethrown, so the
                        // finally block still unfreezes the form.
                        this.SetBubbleEvent(false, e.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    // The document is kept in the field so that OnFormDataUpdateAfter can call
                    // AfterUpdate on the same instance.
                    bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfOrderlessProductionTemplate) as API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate;
                    var form = businessObjectInfo.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        (bomUDO as API.Core.UIUDOBean).LoadFromForm(form, true);
                        if (!(bomUDO as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                        {
                            string errorDescription = bomUDO.ErrorDescription;
                            SetBubbleEvent(false, errorDescription);
                            // Unlike the add path, a failed update is also registered with the
                            // exception handler.
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(errorDescription, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.SetBubbleEvent(false, ex.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    var form = businessObjectInfo.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // This local variable hides the bomUDO field, so loading a record leaves
                        // the document kept for a pending update untouched.
                        var bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfOrderlessProductionTemplate) as API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate;
                        // The document is cleaned before it is filled from the freshly loaded
                        // form.
                        bomUDO.Clean();
                        (bomUDO as API.Core.UIUDOBean).LoadFromForm(form);
                        (bomUDO as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
        }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    // AfterUpdate gets the outcome of the save. Its exceptions are registered and
                    // shown, not rethrown, so the form refresh below still runs.
                    try
                    {
                        (bomUDO as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    var form = businessObjectInfo.CurrentForm;
                    // Freeze is called before the try, so the finally block only unfreezes a form
                    // that was actually frozen.
                    form.Freeze(true);
                    try
                    {
                        // The form is only refilled and switched to OK mode when the update
                        // succeeded, and a failed update leaves the form as the user left it.
                        if (businessObjectInfo.ActionSuccess)
                        {
                            (bomUDO as API.Core.UIUDOBean).LoadToForm(form);
                            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                            try
                            {
                                // The "Load" user data source is set to "1". If reading it throws,
                                // the catch creates it as a short number of size 5 and sets it
                                // again.
                                form.DataSources.UserDataSources.Item("Load").Value = "1";
                            }
                            catch
                            {
                                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                                form.DataSources.UserDataSources.Item("Load").Value = "1";
                            }
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                catch (Exception)
                {

                    throw;
                }
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive, and it uses the same form type that is named in
        /// the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
            }
        }
    }
}
