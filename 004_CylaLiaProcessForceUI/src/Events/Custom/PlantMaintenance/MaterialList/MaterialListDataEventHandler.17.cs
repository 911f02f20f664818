/*
 * Handles data events for forms of type "DORBEFEN_MatList". Before add, update and delete, it
 * freezes the form, creates a fresh material list document from the factory and loads it from the
 * form. The matching after-handler then reuses that same document and form through TemporaryUdo
 * and TemporaryForm, so each before call has to run ahead of its after call. Errors in
 * before-handlers cancel the action through SetBubbleEvent, while errors in after-handlers are
 * only registered and displayed. Load-after works on local variables alone, and HandleEvent
 * restricts handling to this form type.
 */
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using System.Text;
global using SAPbouiCOM;
global using DI = CylaLia.Core.DI;
global using CylaLia.Core.DI.Database;
global using CylaLia.Core.UI.Menus;
global using System.Runtime.CompilerServices;
global using CylaLia.Core.UI.Events;
global using CylaLia.Core.UI.Attributes;
global using Application = SAPbouiCOM.Framework.Application;
global using CylaLia.Core.Application;
global using CylaLia.Core.Exceptions;
global using CylaLia.ProcessForce.API;
global using CylaLia.Core.Translations;
global using CylaLia.Core.Helpers;
global using CylaLia.Core.DI.Drivers;
global using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    partial class MaterialListDataEventHandler : ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Stores the form and a new document in shared fields so that OnFormDataAddAfter can
            // finish with them. The form stays frozen here on success and is unfrozen and released
            // by the after-handler.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_MaterialLIst);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen and released at once, and the add is cancelled
                // with the exception message.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs whatever the outcome, undoing the freeze set in OnFormDataAddBefore and
                // releasing the stored form.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same pattern as add-before: the document is loaded from the form and prepared for
            // update, and the form remains frozen for OnFormDataUpdateAfter.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_MaterialLIst);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                // A failed preparation unfreezes and releases the form here and cancels the
                // update.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                // After reloading the document into the form, sets the user data source "Load" to
                // "1". Item is tried first, and its exception is taken to mean the source does not
                // exist yet.
                SAPbouiCOM.DataSource dataSource = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    UserDataSource userDataSource = userDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                catch
                {
                    // Fallback that creates "Load" as a short number of size 5 and then sets the
                    // same value.
                    UserDataSource userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        userDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                finally
                {
                    // Releases the COM collection wrappers in every case, after the value has been
                    // written.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_MaterialLIst);
            // The form is released here only when the delete is cancelled. Otherwise
            // OnFormDataDeleteAfter still needs TemporaryForm and releases it itself.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // When the document refuses deletion, the delete is cancelled with a translated
                // message that includes the entry's code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen before the after-handler runs, even
                // when the delete goes ahead.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Passes the delete's success flag to the document loaded in OnFormDataDeleteBefore, then
        /// unfreezes and releases the shared form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Uses locals instead of the shared fields, so a load neither needs nor disturbs a
            // pending before/after pair.
            var t = (IMaterialList)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_MaterialLIst);
            try
            {
                form.Freeze(true);
                var ct = (UIUDOBean)t;
                ct.LoadFromForm(form);
                ct.LoadToFormAfterLoad(form);
                // Any mode other than view mode is switched to OK mode after the document has
                // written its data back to the form.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                // The code controls are set up only when the loaded entry has a code. Any failure
                // there is swallowed so it cannot abort the rest of the load handling.
                if (!string.IsNullOrEmpty(t.Code))
                {
                    try
                    {
                        Custom.PlantMaintenance.PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for "DORBEFEN_MatList" forms, so events from other form types are
            // not handled here.
            bool bubbleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
            return bubbleEvent;
        }

    }
}
