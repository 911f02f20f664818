/*
 * Handles the add, update, delete and load data events of the material list form by moving form
 * values through a material list document from the UDO factory. Each before handler (add, update,
 * delete) stores the current form and a new document in the shared TemporaryForm and TemporaryUdo
 * fields, freezes the form and loads the form's values into the document. The matching after
 * handler then uses those same fields: it passes ActionSuccess to the document, unfreezes the form
 * and releases it. An after handler therefore depends on its before handler having run first.
 * OnFormDataLoadAfter uses only local variables, and HandleEvent accepts only forms of type
 * "DORBEFEN_MatList".
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    partial class MaterialListDataEventHandler : ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in shared fields so that OnFormDataAddAfter works on this same form and
            // document.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForceMaterialList);

            try
            {
                // After a successful before step the form stays frozen until OnFormDataAddAfter
                // unfreezes it. Only the catch below unfreezes and releases it here.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                // Passes false and the exception message to SetBubbleEvent, then unfreezes and
                // releases the form here instead of leaving that to the after step.
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the TemporaryUdo set in OnFormDataAddBefore. ActionSuccess tells the document
            // whether the add actually went through.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // Runs whether AfterAdd throws or not, so the freeze from the before step is
                // always lifted.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same setup as the add path, but it ends with LoadToFormBeforeUpdate.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForceMaterialList);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // Once the updated document has been written back to the form, the user data
                // source "Load" is set to "1".
                DataSource oDataSources = TemporaryForm.DataSources;
                UserDataSources oUserDataSources = oDataSources.UserDataSources;
                try
                {
                    try
                    {
                        // If Item throws, for example because "Load" does not exist yet, the catch
                        // adds it as a short number of size 5. Either way the value ends as "1".
                        var oDataSource = oUserDataSources.Item("Load");
                        try
                        {
                            oDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            // Released in finally, so the COM object is freed even if setting
                            // ValueEx throws.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDataSource);
                        }
                    }
                    catch
                    {
                        UserDataSource oDataSource = oUserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            oDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDataSource);
                        }
                    }
                }
                finally
                {
                    // The collections are released in reverse order of how they were obtained:
                    // user data sources first, then the data sources.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oUserDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDataSources);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForceMaterialList);

            // Records whether the delete was refused. Only then is the form released here;
            // otherwise it stays in TemporaryForm for OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is refused with a translated message
                // that includes the document's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike the add and update paths, the form is unfrozen here in every case, while
                // OnFormDataDeleteAfter also calls Freeze(false).
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Depends on the TemporaryUdo loaded in OnFormDataDeleteBefore.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses locals rather than the shared fields, so a load does not overwrite the form or
            // document held for a pending after step.
            Form oForm = businessObjectInfo.CurrentForm;
            IMaterialList oTemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForceMaterialList);

            try
            {          
                oForm.Freeze(true);

                (oTemporaryUdo as UIUDOBean).LoadFromForm(oForm);
                (oTemporaryUdo as UIUDOBean).LoadToFormAfterLoad(oForm);

                // After loading, any mode other than view is set to OK mode. For example, a form
                // in update mode becomes OK mode.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;

                // The code control is set up only when the loaded document has a non-empty Code.
                // Any error from it is swallowed so it cannot interrupt the load.
                if (!String.IsNullOrEmpty(oTemporaryUdo.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(oForm, "CodeTbx", "DescTbx");
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // Unfrozen and released in finally, because no later handler uses this form.
                oForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the form type named in the EnableEvent attribute, so all other forms are
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }
    }
}
