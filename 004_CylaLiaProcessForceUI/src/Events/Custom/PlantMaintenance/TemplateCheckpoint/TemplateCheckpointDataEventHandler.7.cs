/*
 * Drives the template checkpoint form through add, update, delete and load by building a fresh
 * template checkpoint UDO from the form on each event. Each Before handler freezes the form, keeps
 * it in TemporaryForm and the UDO in TemporaryUdo, and lets the UDO adjust the form. The matching
 * After handler then reports the outcome through ActionSuccess and unfreezes and releases that
 * same form. So each After handler depends on its Before handler having run first on this
 * instance, while OnFormDataLoadAfter uses only local objects. HandleEvent limits all of this to
 * one form type.
 */
using System;

using SAPbouiCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Native.Forms;
using CylaLia.ProcessForce.API.Core.Settings;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.DataServices;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Forms;
using System.Windows.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Messages;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.Core.UI;
using CylaLia.Core.Logging;
using PostSharp;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    internal partial class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler()
        {
        }

        /// <summary>
        /// Loads the form into a new UDO, lets it write its pre-add values back, and reapplies
        /// control states as editable. On success the form stays frozen until OnFormDataAddAfter
        /// unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;           
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TemplateCheckpointUdoObjectTypeId);                
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, isreadonly: false);
            }
            catch (Exception ex)
            {
                // On failure this handler ends its own freeze and releases the form, then sets the
                // bubble event to false with the exception message so the add does not go ahead.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }   
        }
        /// <summary>
        /// Reuses the UDO and form kept by OnFormDataAddBefore; ActionSuccess tells the UDO whether
        /// the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {       
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);               
            }
            catch (Exception ex)
            {
                // The return inside catch still runs finally, so the form is unfrozen and released
                // even when AfterAdd throws.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                return;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Works like the add case but calls LoadToFormBeforeUpdate and does not call SetControls;
        /// the form stays frozen until OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TemplateCheckpointUdoObjectTypeId);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {          
            // After the UDO handles the update result, its values are reloaded into the form and
            // the "Load" user data source is set to "1".
            try {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var dataSource = TemporaryForm.DataSources;
                var userDataSources = dataSource.UserDataSources;
                // If anything in this block throws, for example reading a "Load" source the form
                // does not have, the catch adds it as a short number of size 5 and sets it to "1".
                try
                {
                    var load = userDataSources.Item("Load");
                    try { load.ValueEx = "1"; }
                    finally { Memory.ReleaseComObject(load); }
                }
                catch
                {
                    var newLoad = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try { newLoad.ValueEx = "1"; }
                    finally { Memory.ReleaseComObject(newLoad); }
                }
                finally
                {
                    // Each wrapper obtained in this block is released here, the user data sources
                    // before the collection that holds them.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                return;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Unlike add and update, the freeze ends in finally here; the form is released here when
        /// the delete is cancelled, otherwise in OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {         
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TemplateCheckpointUdoObjectTypeId);
            // Set by either path that stops the delete: CanDelete returning false or any exception
            // thrown while loading or checking.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    // The translated message takes the UDO's Code as its argument, so the user
                    // sees which entry cannot be deleted.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Reuses the UDO and form kept by OnFormDataDeleteBefore; the freeze ended there already,
        /// so this finally mainly releases the form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                return;
            }

            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }                   
        }
        /// <summary>
        /// Works only with local objects, so it neither reads nor changes the state shared by the
        /// add, update and delete handlers.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ITemplateCheckpoint businessObject = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TemplateCheckpointUdoObjectTypeId);
            try
            {
                form.Freeze(true);
                (businessObject as UIUDOBean).LoadFromForm(form);
                (businessObject as UIUDOBean).LoadToFormAfterLoad(form);

                // A form in any mode except view is set to OK mode after loading. For example, a
                // form in update mode becomes OK mode, while a view-mode form keeps view mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                TemplateCheckpointForm.SetControls(form, businessObject, isreadonly: false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                return;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_TempCheck" are passed to these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The ordinal, case-sensitive comparison means a form type of "dorbefen_tempcheck"
            // returns false.
            var tmp = businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
            return tmp;
        }    
    }
}
