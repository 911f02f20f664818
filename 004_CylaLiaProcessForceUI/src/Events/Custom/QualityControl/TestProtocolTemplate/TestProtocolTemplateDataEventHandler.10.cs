/*
 * Handles the add, update, delete and load data events of the DORBEFEN_TestTempl form for test
 * protocol templates. Each before-event builds a template object from the factory, fills it from
 * the form and lets it check or prepare the data, cancelling the event through
 * SetBubbleEvent(false) when it reports failure or throws. The update pair shares the class-level
 * tempForm and tempUdo: OnFormDataUpdateBefore sets them and OnFormDataUpdateAfter reads them, so
 * the before call must run first. Most handlers freeze the form while working and unfreeze it in
 * finally, and several release their COM references there.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    partial class TestProtocolTemplateDataEventHandler : ApplicationDataEvent
    {
        #region Add
        /// <summary>
        /// Runs before the add is committed. If LoadToFormBeforeAdd returns false, the add is
        /// cancelled and the object's ErrorDescription is put into the translated AddError message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            ITestProtocolTemplate tempUdo = null;
            try
            {
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception e)
            {
                // An exception also cancels the add, and it is registered with ExceptionHandler as
                // well.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on success, on cancel and on exception, so the form is never left frozen by
                // this handler.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After an add, clears the TemGrNmDs and TemUseDs user data sources, but only when the add
        /// succeeded. Errors inside the try are swallowed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource oDataSource;
            SAPbouiCOM.UserDataSources oUserDataSources;
            SAPbouiCOM.UserDataSource oUserDataSourceT;
            SAPbouiCOM.UserDataSource oUserDataSourceU;
            oDataSource = tempForm.DataSources;
            oUserDataSources = oDataSource.UserDataSources;  
            // These lookups run before the try, so a missing data source throws out of the handler
            // before the form is frozen.
            oUserDataSourceT = oUserDataSources.Item("TemGrNmDs");
            oUserDataSourceU = oUserDataSources.Item("TemUseDs");
            try
            {
                tempForm.Freeze(true);
                if (businessObjectInfo.ActionSuccess)
                {
                    oUserDataSourceT.ValueEx = "";
                    oUserDataSourceU.ValueEx = "";
                }
            }
            catch {}
            finally
            {
                tempForm.Freeze(false);
                // COM objects are released in reverse order of acquisition, with the form last.
                Memory.ReleaseComObject(oUserDataSourceU);
                Memory.ReleaseComObject(oUserDataSourceT);
                Memory.ReleaseComObject(oUserDataSources);
                Memory.ReleaseComObject(oDataSource);
                Memory.ReleaseComObject(tempForm);
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Stores the form and the loaded object in the class fields tempForm and tempUdo so
        /// OnFormDataUpdateAfter can reuse them. Unlike the add and delete handlers, it neither
        /// freezes nor releases the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {               
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update and shows the object's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Writes the object kept by OnFormDataUpdateBefore back to the form. Errors here can only
        /// be reported on the status bar, because the update has already happened.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
               StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

            // Takes a new form reference from the event for the mode and flag changes below.
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // After a successful update the form returns to OK mode and the Load user data
                // source is set to "1".
                if (businessObjectInfo.ActionSuccess)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                    // Item throws when Load does not exist yet. The catch then creates it as a
                    // short number of size 5 and sets it, so the flag is set either way.
                    try
                    {
                        oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                oForm.Freeze(false);
            }
        }
        #endregion

        #region Remove
        /// <summary>
        /// Cancels the delete when CanDelete() on a template object built from the form returns
        /// false. Otherwise it clears TemGrNmDs and TemUseDs before the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            
            try
            {
                tempForm.Freeze(true);
                ITestProtocolTemplate testProtocolTemplateUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                (testProtocolTemplateUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!testProtocolTemplateUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // The early return still runs the outer finally, so the form is unfrozen and
                    // released.
                    return;
                }
                SAPbouiCOM.DataSource oDataSource;
                SAPbouiCOM.UserDataSources oUserDataSources;
                SAPbouiCOM.UserDataSource oUserDataSourceT;
                SAPbouiCOM.UserDataSource oUserDataSourceU;

                oDataSource = tempForm.DataSources;
                oUserDataSources = oDataSource.UserDataSources;
                oUserDataSourceT = oUserDataSources.Item("TemGrNmDs");
                oUserDataSourceU = oUserDataSources.Item("TemUseDs");
                // Errors while clearing are swallowed so they do not cancel the delete, and the
                // inner finally still releases the data source objects.
                try
                {
                    oUserDataSourceT.ValueEx = "";
                    oUserDataSourceU.ValueEx = "";
                }
                catch {}
                finally
                {
                    Memory.ReleaseComObject(oUserDataSourceU);
                    Memory.ReleaseComObject(oUserDataSourceT);
                    Memory.ReleaseComObject(oUserDataSources);
                    Memory.ReleaseComObject(oDataSource);
                }
            }
            catch (Exception e)
            {
                // Any other exception cancels the delete with the translated DeleteError message.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        #endregion

        #region Load
        /// <summary>
        /// After a record loads, the template object is rebuilt from the form and
        /// LoadToFormAfterLoad writes its data back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProtocolTemplate testProtocolTemplateUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolTemplate);
                (testProtocolTemplateUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (testProtocolTemplateUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // Keeps view mode as it is. Any other mode becomes OK mode, so the freshly loaded
                // record does not count as changed.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
               // This is an after-event, so errors are shown on the status bar and registered
               // instead of cancelling anything.
               StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        #endregion

        #region Handle Event

        /// <summary>
        /// Only forms of type DORBEFEN_TestTempl reach the handlers above. Any other form type using
        /// the same object is ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl";
        }
        #endregion
    }
}
