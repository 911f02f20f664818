/*
 * Runs business-object events for the test protocol template form, and HandleEvent limits them to
 * form type "DORBEFEN_TestTempl". Before add, update and delete, it loads a template object from
 * the form and lets that object check and adjust the data. A failed or throwing check cancels the
 * action with a translated error. After a successful add, or before an allowed delete, it clears
 * the TemGrNmDs and TemUseDs user data sources. After an update it writes the saved object back
 * and sets "Load". After a load it refreshes the form and sets OK mode. The update handlers share
 * tempUdo and tempForm, so the before handler must run first for the same update. COM objects
 * taken from the form are released in finally blocks, in reverse order of acquisition.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Standard.ProductionOrderFormCatalog;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while data is moved. The finally block
                // always unfreezes it, so an error cannot leave it frozen.
                form.Freeze(true);
                ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestTempl);
                udo.LoadFromForm(form, true);
                // A false return means the template rejected the data. Its ErrorDescription goes
                // into the message, and bubbling is set to false so the add does not go ahead.
                if (!udo.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);                
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource template = userDataSources.Item("TemGrNmDs");
            SAPbouiCOM.UserDataSource usedTemplate = userDataSources.Item("TemUseDs");
            try
            {
                form.Freeze(true);
                // The two fields are cleared only when the add succeeded, so a failed add keeps
                // what the user entered.
                if (businessObjectInfo.ActionSuccess)
                {
                    template.ValueEx = "";
                    usedTemplate.ValueEx = "";
                }
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(usedTemplate);
                Memory.ReleaseComObject(template);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);                
            }
        }

        /// <summary>
        /// Set in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter, so the object prepared
        /// before the update is the one written back afterwards.
        /// </summary>
        ITestProtocolTemplate tempUdo;
        /// <summary>
        /// Not released in the before handler, so it stays valid until OnFormDataUpdateAfter
        /// releases and clears it.
        /// </summary>
        SAPbouiCOM.Form tempForm;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestTempl);
                tempUdo.LoadFromForm(tempForm, true);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }           
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                        
                // Writes back the object prepared before the update, so values set by
                // LoadToFormBeforeUpdate appear again after the save.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch(Exception ex) 
            {
                // This block has no finally, so the error path unfreezes the form itself before
                // reporting on the status bar.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                if (businessObjectInfo.ActionSuccess)
                {
                    // A successful update leaves the form in OK mode, with no pending changes.
                    form.Mode = BoFormMode.fm_OK_MODE;                         
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    try
                    {
                        // Item throws when no "Load" source exists yet. The catch then adds it as
                        // a short number of size 5 and sets it, so later updates take the first
                        // branch.
                        userDataSources.Item("Load").Value = "1";                        
                    }
                    catch
                    {
                        userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        userDataSources.Item("Load").Value = "1";                        
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }                
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
                // Set to null after release so a later update does not reuse a released form.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestTempl);
                udo.LoadFromForm(form, true);
                // A false CanDelete cancels the delete with a fixed message. An exception during
                // the check cancels it with the exception text instead.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource template = userDataSources.Item("TemGrNmDs");
                    SAPbouiCOM.UserDataSource usedTemplate = userDataSources.Item("TemUseDs");
                    try
                    {
                        // Cleared before the delete goes ahead. Errors here are swallowed, so they
                        // never block the delete.
                        template.ValueEx = "";
                        usedTemplate.ValueEx = "";
                    }
                    catch 
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(usedTemplate);
                        Memory.ReleaseComObject(template);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }                    
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                                   
            try
            {
                form.Freeze(true);
                ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TestTempl);
                udo.LoadFromForm(form, true);
                udo.LoadToFormAfterLoad(form);
                // View mode is kept as it is. Any other mode becomes OK mode, so a freshly loaded
                // record shows no pending changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown on the status bar and registered; the load itself is not
                // cancelled.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
                }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_TestTempl" reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestTempl";
        }

        public TestProtocolTemplateDataEventHandler() : base() { }
    }
}
