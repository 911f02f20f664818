/*
 * Handles the SAP Business One data events of the material list form by building a material list
 * document from the form through the factory, calling its load and after-action methods, and
 * reporting errors through the event or the exception handler. Each before handler for add, update
 * and delete stores the form and a new document in the TemporaryForm and TemporaryUdo fields. The
 * matching after handler then uses those same objects, so the before and after handlers for one
 * action must run in that order. The form is frozen while the document works on it, then unfrozen
 * and its COM object released. Load is handled on its own with a local form and document.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.UI.BusinessLogic.Controls.PlantMaintenance.FormManagers.MaterialList;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    /// <summary>
    /// Uses the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_MatList")]
    internal class MaterialListDataEventHandler : ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
        {

        }

        /// <summary>
        /// Reads the form into a new document with LoadFromForm(form, true), then writes back
        /// through LoadToFormBeforeAdd. On success the form stays frozen and is not released,
        /// because OnFormDataAddAfter unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in a field so the after handler can reach the same form.
            this.TemporaryForm = businessObjectInfo.CurrentForm;

            // A fresh document for every add; it replaces any document left from an earlier
            // action.
            this.TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument(Constants.ModuleCode);
            try
            {
                this.TemporaryForm.Freeze(true);
                ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(this.TemporaryForm, true);

                ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToFormBeforeAdd(this.TemporaryForm);

            }
            catch (Exception ex)
            {
                this.TemporaryForm.Freeze(false);
                // Setting BubbleEvent to false with the exception message stops the add, so no
                // after handler runs to clean up, which is why the form is unfrozen and released
                // here.
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the document kept by the before handler. Errors are shown, not
        /// rethrown, and the finally block closes out the freeze and the form reference taken
        /// before the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the add pattern but calls LoadToFormBeforeUpdate. The form again stays frozen
        /// and unreleased for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;

            this.TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument(Constants.ModuleCode);
            try
            {
                this.TemporaryForm.Freeze(true);
                ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(this.TemporaryForm, true);
                ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToFormBeforeUpdate(this.TemporaryForm);

            }
            catch (Exception ex)
            {
                this.TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }


        /// <summary>
        /// After AfterUpdate, reloads the document into the form and then sets the user data source
        /// "Load" to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(this.TemporaryForm);

                DataSources dSources = TemporaryForm.DataSources;
                UserDataSources UserSources = dSources.UserDataSources;

                try
                {
                    // If "Load" does not exist yet, Item throws, and the catch below creates it.
                    UserDataSource ExtValue = UserSources.Item("Load");

                    try
                    {
                        ExtValue.ValueEx = "1";
                    }

                    finally
                    {
                          CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ExtValue);
                    }



                }
                catch
                {
                    // Creates "Load" as a short number of size 5 and sets it to "1", so the value
                    // is set whether or not the source already existed.
                    UserDataSource ExtValue = UserSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        ExtValue.ValueEx = "1";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ExtValue);
                    }

                }

                finally
                {
                    // Both COM wrappers are released whichever branch ran.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserSources);

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dSources);
                }

            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike add and update, the form is unfrozen here on every path. It is released only when
        /// the delete is refused, since after a go-ahead OnFormDataDeleteAfter still needs
        /// TemporaryForm.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            bool deleteRefused = false;

            this.TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument(Constants.ModuleCode);
            try
            {
                this.TemporaryForm.Freeze(true);
                ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(this.TemporaryForm);
                // A refusal passes the document's Code into the translated message.
                if (TemporaryUdo.CanDelete() == false)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", this.TemporaryUdo.Code));
                    deleteRefused = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading also refuses the delete.
                SetBubbleEvent(false, ex.Message);
                deleteRefused = true;
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                if (deleteRefused)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
                }
            }
        }


        public override void OnFormDataDeleteAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // The form was already unfrozen in the before handler, so this call only repeats
                // it before the release.
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }
        /// <summary>
        /// Uses a local form and document rather than the shared fields, so it does not rely on a
        /// before handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IMaterialList materialList = (IMaterialList)UdoFactoryClass.CreateDocument(Constants.ModuleCode);
            try
            {
                form.Freeze(true);

                ((materialList as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                ((materialList as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToFormAfterLoad(form);



                // Any mode other than view is set to OK mode, the mode for an unchanged record.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                // The code control is set only for a record that has a code, and any failure in it
                // is ignored without notice.
                if (!string.IsNullOrEmpty(materialList.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
                    }
                    catch { }
                }

            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }

            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Only forms of type "DORBEFEN_MatList" are passed to this handler.
        /// </summary>
        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }
    }
}
