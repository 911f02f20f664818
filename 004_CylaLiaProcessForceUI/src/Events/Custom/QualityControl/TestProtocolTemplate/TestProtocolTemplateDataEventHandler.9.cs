/*
 * Handles SAP Business One form data events for test protocol template forms. Before add, update
 * and delete, each handler builds a fresh template object from the form's contents and lets it
 * check or adjust the form; a rejection or exception sets a false bubble event with a translated
 * message, which cancels the action. After an add, and before a permitted delete, the TemGrNmDs
 * and TemUseDs user data sources are emptied. OnFormDataUpdateBefore stores the form and template
 * object in instance fields that OnFormDataUpdateAfter reuses, so the two must run as a pair in
 * that order. After a load, the template object refreshes the form and its control states.
 */
using System;
using SAPbouiCOM;
using EventArgs = CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    internal partial class TestProtocolTemplateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {

        public TestProtocolTemplateDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Validates a new record before it is saved; a false bubble event set here cancels the
        /// add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing suspends redrawing while the template object reads and writes form
                // fields; the finally block always unfreezes.
                form.Freeze(true);

                // A new template object is created on each call, so no state carries over between
                // add attempts.
                ITestProtocolTemplate tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplate);

                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // LoadToFormBeforeAdd returns false when the template rejects the data, and its
                // ErrorDescription then supplies the reason shown to the user.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }

            }
            catch (Exception ex)
            {
                // An unexpected exception also cancels the add and is registered with the
                // exception handler, so a failed check never lets the record through silently.
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs after both success and cancellation, so the form is never left frozen and
                // its COM reference is released.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Empties the two user data sources after a record has been added.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            DataSource dataSource = form.DataSources;
            UserDataSources userdataSources = dataSource.UserDataSources;

            UserDataSource tempGroupName, tempUsage;
            tempGroupName = userdataSources.Item("TemGrNmDs");
            tempUsage = userdataSources.Item("TemUseDs");

            try
            {
                form.Freeze(true);

                // ValueEx is set to an empty string, leaving both fields blank.
                tempGroupName.ValueEx = "";
                tempUsage.ValueEx = "";

            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
                // References are released child first, from the individual data sources up to the
                // form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempUsage);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempGroupName);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one keeps the form and template object in
        /// fields instead of locals, because OnFormDataUpdateAfter needs the same instances.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplate);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // A false result from LoadToFormBeforeUpdate cancels the update, with
                // ErrorDescription as the reason.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore for the same
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success path and in the catch block.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already run by this point, so an error is only shown on the
                // status bar; nothing is cancelled.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // Only a successful update switches the form to OK mode and sets the Load flag; a
                // failed one leaves the form mode unchanged.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when no user data source named Load exists yet; the catch
                        // then creates it as a short number of size 5 and sets it to 1.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Cancels the delete when the template reports that it cannot be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                ITestProtocolTemplate tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplate);

                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // When CanDelete is false the delete is cancelled and the user data sources are
                // left unchanged.
                if (!tempUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // The two user data sources are emptied only when the delete may go ahead.
                    DataSource dataSource = form.DataSources;
                    UserDataSources userdataSources = dataSource.UserDataSources;

                    UserDataSource tempGroupName, tempUsage;
                    tempGroupName = userdataSources.Item("TemGrNmDs");
                    tempUsage = userdataSources.Item("TemUseDs");

                    try
                    {
                        tempGroupName.ValueEx = "";
                        tempUsage.ValueEx = "";

                    }
                    catch { }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempUsage);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempGroupName);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception during the check cancels the delete as well.
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Refreshes the form from a freshly loaded record and sets its controls.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                ITestProtocolTemplate tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplate);

                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // Sets the state of the form's controls from the data the template object has just
                // read.
                FormTools.SetControlsOnQCTestProtocolTemplateForm(form, tempUdo);

                // A form in view mode stays in view mode; any other mode becomes OK mode, since
                // the loaded record has no unsaved changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

            }catch (Exception ex)
            {
                // A load cannot be cancelled at this point, so errors only go to the status bar.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_TestTempl" are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive comparison against the same form type named in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl";
        }
    }
}
