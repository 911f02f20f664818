/*
 * Runs SAP Business One form data events for the test protocol template form: add, update, delete
 * and load. Each handler builds a test protocol template object from the form through the factory
 * and lets it check or refill the form. A false result or an exception cancels the event through
 * SetBubbleEvent with a translated message. The update pair shares state: OnFormDataUpdateBefore
 * stores the form and object in the tempForm and tempUdo fields, and OnFormDataUpdateAfter reuses
 * and releases them, so the before handler must run first for the same form. Forms are frozen
 * while they change and COM objects are released in finally blocks.
 */
using CylaLia.Core.DI.Tools;

using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;

using System;

using CylaLia.Core.UI.Attributes;

using SAPbouiCOM;

using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    partial class TestProtocolTemplateDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolTemplateDataEventHandler() : base() { }

        /// <summary>
        /// Checks a new template before it is saved, and cancels the add if the template object
        /// rejects it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);

                // Builds a new template object and fills it from the form's current values, so the
                // check sees what the user typed.
                ITestProtocolTemplate dlf = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                dlf.LoadFromForm(currentForm);

                // A false result cancels the add, and the message includes the object's
                // ErrorDescription.
                if (!dlf.LoadToFormBeforeAdd(currentForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", dlf.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception cancels the add just as a failed check does, and it is also logged
                // through ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs even after a failure, so the form always stops being frozen and its
                // reference is released.
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }

            return;
        }

        /// <summary>
        /// After an add, empties the TemGrNmDs and TemUseDs user data sources so the next entry
        /// starts blank. Errors while clearing are ignored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            DataSource dataSources = currentForm.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;

            UserDataSource tmpTemGrNm = userDataSources.Item("TemGrNmDs");
            UserDataSource tmpUse = userDataSources.Item("TemUseDs");

            try
            {
                currentForm.Freeze(true);
                tmpTemGrNm.ValueEx = "";
                tmpUse.ValueEx = "";
            }
            catch
            {
            }
            finally
            {
                currentForm.Freeze(false);
                // COM references are released from the innermost item out to the form.
                Memory.ReleaseComObject(tmpUse);
                Memory.ReleaseComObject(tmpTemGrNm);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(currentForm);
            }

            return;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields instead of locals because OnFormDataUpdateAfter reloads this same
                // object into this same form. That is why this method has no finally that releases
                // them.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                tempUdo.LoadFromForm(tempForm);

                // A false result cancels the update and shows the object's ErrorDescription.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the object captured before the update back into the form. It depends on
                // tempUdo and tempForm having been set by OnFormDataUpdateBefore.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception f)
            {
                // The form is unfrozen on failure too, so a failed reload does not leave it
                // frozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", f.Message);
                ExceptionHandler.RegisterError(f.Message, true, f);
            }

            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);
                // The form is set to OK mode and the "Load" flag is set only when the update
                // succeeded.
                if (businessObjectInfo.ActionSuccess)
                {
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws if "Load" does not exist yet. The catch then creates it as a
                        // short number of size 5 and sets it to "1".
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
                // Releases the form stored by OnFormDataUpdateBefore, which ends the ownership
                // that began there.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);
                ITestProtocolTemplate dlf = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                dlf.LoadFromForm(currentForm);
                // Asks the template object whether deletion is allowed, and cancels the delete
                // with a translated message if it is not.
                if (!dlf.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // These fields are cleared before the delete runs, while the event can still
                    // be cancelled by other handlers.
                    DataSource dataSources = currentForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource tmpTemGrNm = userDataSources.Item("TemGrNmDs");
                    UserDataSource tmpUse = userDataSources.Item("TemUseDs");

                    try
                    {
                        tmpTemGrNm.ValueEx = "";
                        tmpUse.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(tmpUse);
                        Memory.ReleaseComObject(tmpTemGrNm);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);

                ITestProtocolTemplate tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                tempUdo.LoadFromForm(currentForm);
                // Refills the form from the loaded object, then adjusts its controls for that
                // template.
                tempUdo.LoadToFormAfterLoad(currentForm);
                FormTools.SetControlsOnQCTestProtocolTemplateForm(currentForm, tempUdo);
                // A form in view mode stays in view mode. Any other mode becomes OK mode, so a
                // fresh load does not look like unsaved changes.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception f)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", f.Message);
                ExceptionHandler.RegisterError(f.Message, true, f);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Limits this handler to forms of type "DORBEFEN_TestTempl"; events from other forms are not
        /// handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl";
        }
    }
}
