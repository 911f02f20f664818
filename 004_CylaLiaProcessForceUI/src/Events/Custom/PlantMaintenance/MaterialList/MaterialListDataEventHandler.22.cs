/*
 * Validates and completes material list data around add, update, delete and load. Each "before"
 * handler stores the event's form and a fresh bean in the shared TemporaryForm and TemporaryUdo
 * fields, freezes the form, and fills the bean from it. The bean then either adjusts form values
 * or refuses the action through SetBubbleEvent. The matching "after" handler reports ActionSuccess
 * to that same bean, then unfreezes and releases the form, so each after call depends on its
 * before call having set the fields. Load only refreshes the form from a local bean and fixes its
 * mode.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using SAPbouiCOM;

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
            // These fields are overwritten by every before event and read by the matching after
            // event.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.MaterialList);
            try
            {
                // On success the form stays frozen here and is unfrozen only in
                // OnFormDataAddAfter.
                TemporaryForm.Freeze(true);

                //Loading the Bean
                ((TemporaryUdo as API.Core.UIUDOBean)).LoadFromForm(TemporaryForm, useBoundData: true);


                //Set bean values
                ((TemporaryUdo as API.Core.UIUDOBean)).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // A failure cancels the add with the exception message, and the form is unfrozen
                // and released at once.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Errors from AfterAdd are shown, not rethrown, and the finally block still unfreezes
            // and releases the form frozen in the before step.
            try
            {
                ((TemporaryUdo as API.Core.UIUDOBean)).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.MaterialList);
            try
            {
                // As with add, the form stays frozen until OnFormDataUpdateAfter unless loading
                // fails.
                TemporaryForm.Freeze(true);
                ((TemporaryUdo as API.Core.UIUDOBean)).LoadFromForm(TemporaryForm, useBoundData: true);
                ((TemporaryUdo as API.Core.UIUDOBean)).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((TemporaryUdo as API.Core.UIUDOBean)).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((TemporaryUdo as API.Core.UIUDOBean)).LoadToForm(TemporaryForm);

                // After an update, the user data source "Load" is set to "1". When looking it up
                // throws, the catch adds it as a short number of size 5 and sets the same value.
                var dataSources = TemporaryForm.DataSources;
                var userDataSourcess = dataSources.UserDataSources;
                try
                {
                    var loadDataSource = (UserDataSource)userDataSourcess.Item("Load");
                    try
                    {
                        loadDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadDataSource);
                    }
                }
                catch
                {
                    var loadDataSource = userDataSourcess.Add("Load", BoDataType.dt_SHORT_NUMBER,
                        5);
                    try
                    {
                        loadDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadDataSource);
                    }
                }
                finally
                {
                    // Both collections are released whichever path ran.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourcess);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.MaterialList);
            // cancelled records whether the delete was refused or failed; only then is the form
            // released here, otherwise OnFormDataDeleteAfter releases it.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);

                ((TemporaryUdo as API.Core.UIUDOBean)).LoadFromForm(TemporaryForm);

                // When CanDelete returns false, the delete is stopped with a translated message
                // that includes the list's code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception e)
            {
                cancelled = true;
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen already in the before step; the
                // after step unfreezes it again.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((TemporaryUdo as API.Core.UIUDOBean)).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A local bean is used here, so TemporaryUdo and TemporaryForm are left untouched by
            // loads.
            IMaterialList tmp = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.MaterialList);
            try
            {
                form.Freeze(true);
                (tmp as API.Core.UIUDOBean).LoadFromForm(form);
                (tmp as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // View mode is kept; any other mode is set to OK mode after loading.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                // The code control is set only when a code was loaded, and its failures are
                // swallowed so they cannot stop the load.
                if (!string.IsNullOrEmpty(tmp.Code))
                    try
                    {
                         PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
                    }
                    catch
                    {
                    }

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts every handler in this class to the DORBEFEN_MatList form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }
    }
}
