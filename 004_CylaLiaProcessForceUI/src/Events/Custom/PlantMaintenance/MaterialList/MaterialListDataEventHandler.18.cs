/*
 * Handles SAP Business One form data events for the DORBEFEN_MatList form through a material list
 * document object. Each Before handler for add, update and delete builds a new document, copies
 * the form's data into it and lets it act on the form. It stores the form and document in
 * TemporaryForm and TemporaryUdo, which the matching After handler reads. Each After call
 * therefore depends on its Before call having run first on this handler. Forms are frozen while
 * the document works on them and are unfrozen and released once the work is done or fails. The
 * load handler keeps its form and document in locals and shares no state.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Services;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.Core.UI.SAP.Forms;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Windows.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    internal partial class MaterialListDataEventHandler : ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
        {
        }

        /// <summary>
        /// Copies the form into a new document and lets it write values back before the add. On
        /// success the form stays frozen and held in TemporaryForm so OnFormDataAddAfter can finish
        /// and release it.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IPlantMaintenance_MatList);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e)
                {
                    // On failure the form is unfrozen and released here, and SetBubbleEvent(false)
                    // cancels the add with the exception message.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, e.Message);
                    TemporaryForm.ReleaseComObject();
                }
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// Passes the add's success flag to the document built in OnFormDataAddBefore. The finally
        /// block unfreezes and releases that form even when AfterAdd throws.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                TemporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Follows the same pattern as the add path, but calls LoadToFormBeforeUpdate;
        /// OnFormDataUpdateAfter finishes the work and releases the form.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)

        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IPlantMaintenance_MatList);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, e.Message);
                    TemporaryForm.ReleaseComObject();
                }
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// Reports the update result, reloads the document into the form, then sets the user data
        /// source "Load" to "1".
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                DataSources dss = TemporaryForm.DataSources;
                UserDataSources uds = dss.UserDataSources;

                try
                {
                    // If looking up "Load" throws, for example because the form has no such source
                    // yet, the catch adds it as a short number of size 5 and sets the same value.
                    try
                    {
                        UserDataSource oLargestCardCode = uds.Item("Load");
                        try
                        {
                            oLargestCardCode.ValueEx = "1";
                        }
                        finally
                        {
                            // The COM wrapper is released in a finally block so it is freed even
                            // when setting ValueEx fails.
                            oLargestCardCode.ReleaseComObject();
                        }
                    }
                    catch
                    {
                        UserDataSource oLargestCardCode = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            oLargestCardCode.ValueEx = "1";
                        }
                        finally
                        {
                            oLargestCardCode.ReleaseComObject();
                        }
                    }
                }
                finally
                {
                    // Releases the wrappers in reverse order of how they were taken, child
                    // collection before its parent.
                    uds.ReleaseComObject();
                    dss.ReleaseComObject();
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                TemporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Unlike add and update, this calls LoadFromForm without the second argument. The delete
        /// is cancelled, with a translated message carrying the entry's Code, when CanDelete
        /// returns false or any step throws.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IPlantMaintenance_MatList);

                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception e)
                {
                    cancelled = true;
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // The form is unfrozen in every case but released only when the delete was
                    // cancelled. Otherwise OnFormDataDeleteAfter still needs TemporaryForm and
                    // releases it there.
                    if (cancelled)
                    {
                        TemporaryForm.ReleaseComObject();
                    }
                }
            }
            catch (Exception e) { throw; }
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Unfreezing again here is harmless after OnFormDataDeleteBefore already unfroze
                // the form, and it keeps the cleanup the same as the other After handlers.
                TemporaryForm.Freeze(false);
                TemporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Builds a local document from the newly loaded form data and lets it fill in the form for
        /// display.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                IMaterialList tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IPlantMaintenance_MatList);

                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form); //here we should have all data available for udo and can be shown to user
                    // Any mode other than view is set to OK mode after loading.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }

                    // The code control is set only when the document has a Code; errors from
                    // SetCodeControl are ignored so they do not stop the load.
                    if (!String.IsNullOrEmpty(tempUdo.Code))
                    {
                        try
                        {
                            PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
                        }
                        catch { };
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    // The early return still runs the finally block, so the form is unfrozen and
                    // released on errors too.
                    return;
                }
                finally
                {
                    form.Freeze(false);
                    form.ReleaseComObject();
                }
            }
            catch (Exception e) { throw; }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose type matches the one named in EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }
    }
}
