/*
 * Handles the before and after data events of the form whose type is DORBEFEN_MatList, so that
 * add, update and delete go through an IMaterialList document built from the form. Each before
 * handler stores the form in TemporaryForm, creates a fresh document in TemporaryUdo, freezes the
 * form and loads the document from it. The matching after handler then reads those same two
 * members, so every before call must precede its after call. On success the before handler leaves
 * the form frozen and unreleased, and the after handler unfreezes and releases it. The load
 * handler uses only locals.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    internal partial class MaterialListDataEventHandler : ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
        {
        }

        /// <summary>
        /// Pushes the document's pre-add values back to the form. LoadFromForm is called with true
        /// here, while the delete and load handlers call it without that argument.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MatList);
            try
            {
                // The form stays frozen when this try succeeds, and OnFormDataAddAfter thaws it
                // later.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception err)
            {
                // A failed preparation thaws and releases the form here. SetBubbleEvent(false,
                // ...) cancels the add and passes the exception message.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, err.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Lets the document react to the add result through ActionSuccess. Errors are only
        /// reported, because the finally block must always thaw and release the form that
        /// OnFormDataAddBefore kept.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception err)
            {
                ExceptionHandler.RegisterErrorAndDisplay(err.Message, true, err);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same steps as the add path, but fills the form through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MatList);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception err)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, err.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After the update, reloads the form from the document and sets the form's "Load" user
        /// data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);

                var dataSource = TemporaryForm.DataSources;
                var userDataSources = dataSource.UserDataSources;
                UserDataSource dataSourceUD;
                try
                {
                    // Item throws when no "Load" source exists yet, and control then moves to the
                    // catch block that creates it.
                    dataSourceUD = userDataSources.Item("Load");
                    dataSourceUD.ValueEx = "1";
                    Memory.ReleaseComObject(dataSourceUD);
                }
                catch
                {
                    // Creates the source as a short number of size 5 and then sets the same value.
                    // This way "Load" ends as "1" whether or not it existed before.
                    dataSourceUD = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    dataSourceUD.ValueEx = "1";
                    Memory.ReleaseComObject(dataSourceUD);
                }
                finally
                {
                    // Releases the COM wrappers on every path, including when Add throws. In that
                    // case the outer catch reports the error.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception err)
            {
                ExceptionHandler.RegisterErrorAndDisplay(err.Message, true, err);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a cancelled flag so the form is released here only when the delete is refused.
        /// Otherwise OnFormDataDeleteAfter releases it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MatList);
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // A refused delete shows a translated message that includes the document's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception err)
            {
                cancelled = true;
                SetBubbleEvent(false, err.Message);
            }
            finally
            {
                // Unlike add and update, a successful delete check thaws the form immediately. The
                // after handler thaws it again, which has no further effect.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes the delete result to the document, then thaws and releases the form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception err)
            {
                ExceptionHandler.RegisterErrorAndDisplay(err.Message, true, err);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Fills the form after a record loads. It uses local variables, so it neither reads nor
        /// changes the shared members.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var materialList = (IMaterialList)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MatList);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)materialList).LoadFromForm(form);
                ((UIUDOBean)materialList).LoadToFormAfterLoad(form);

                // Any mode other than view becomes OK mode, so the freshly loaded data starts out
                // unmodified.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

                // Adjusts the CodeTbx and DescTbx controls only when the loaded record has a Code.
                // Any failure there is ignored, so it cannot stop the load.
                if (!string.IsNullOrEmpty(materialList.Code))
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
                    }
                    catch
                    {
                    }
            }
            catch (Exception err)
            {
                ExceptionHandler.RegisterErrorAndDisplay(err.Message, true, err);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Handles only events whose FormTypeEx exactly matches DORBEFEN_MatList. Other forms
            // return false.
            var handled = businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";

            return handled;
        }
    }
}
