/*
 * Handles the data events of the form whose type is DORBEFEN_InsNcmr, and HandleEvent filters
 * events by that form type. Before an add, update or load, each handler creates an inspector NCMR
 * document through UdoFactoryClass and fills it from the form with LoadFromForm. It then calls one
 * of the document's LoadToForm variants, and a false result cancels the add or update with a
 * translated message. Before a delete, the document's CanDelete decides whether the deletion may
 * go on, and after an add or before an allowed delete, seven user data sources are reset to empty
 * strings. The update pair shares state: OnFormDataUpdateBefore stores the form and document in
 * tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so it depends on the before-event
 * having run first on the same instance.
 */
#region USING

using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.InventoryGenEntry;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;


#endregion USING
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("" + "DORBEFEN_InsNcmr")]
    internal partial class InspectorNcmrDataEventHandler : ApplicationDataEvent
    {
        public InspectorNcmrDataEventHandler()
            : base()
        {

        }
        /// <summary>
        /// Sets the bubble flag to false, which in the SAP Business One UI API stops the add,
        /// either when LoadToFormBeforeAdd reports failure or when any step throws; an exception is
        /// also registered with ExceptionHandler.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the document writes back to the form; the finally
                // block unfreezes it on every path, including the cancel and exception paths.
                tempForm.Freeze(true);
                // The factory result is cast with as, so an object that is not an IInspectorNcmr
                // or UIUDOBean becomes null, and the next call throws into the catch below.
                var tempUdo = UdoFactoryClass.CreateDocument(CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_PFInspectorNCMR_D) as IInspectorNcmr;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    // The message carries the document's own ErrorDescription, so the user sees
                    // why the add was refused.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                // Comes after Freeze(false) because the form reference is still needed to
                // unfreeze.
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs after a successful add and clears seven user data sources, leaving them empty for
        /// whatever record the form shows next.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            DataSource dataSource = tempForm.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            try
            {
                // User data sources are not bound to the document's tables, so the save does not
                // reset them; they are cleared by hand here and again in OnFormDataDeleteBefore.
                userDataSources.Item("InEmpFrDs").ValueEx = "";
                userDataSources.Item("InEmpScDs").ValueEx = "";
                userDataSources.Item("InEmpLsDs").ValueEx = "";
                userDataSources.Item("InGrCodDs").ValueEx = "";
                userDataSources.Item("InGrNamDs").ValueEx = "";
                userDataSources.Item("InGrRmkDs").ValueEx = "";
                userDataSources.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releases in reverse order of acquisition: the user data sources first, then the
                // data sources collection, then the form.
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one assigns to the members tempForm and tempUdo
        /// instead of locals and does not release the form, because OnFormDataUpdateAfter needs
        /// both once the update is saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_PFInspectorNCMR_D) as IInspectorNcmr;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                
                // A false result cancels the update with the document's ErrorDescription in the
                // message; an exception also cancels it and is registered.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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

        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back into the form with LoadToForm,
        /// so it relies on that handler having run first for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) appears in both the try and the catch, so the form is unfrozen
                // whether or not LoadToForm succeeds.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Asks the document's CanDelete before letting the delete through; a refusal cancels it
        /// with a fixed translated message, and only an allowed delete clears the user data
        /// sources.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_PFInspectorNCMR_D) as IInspectorNcmr;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    DataSource dataSource = tempForm.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    // The empty catch swallows any failure while clearing, so such a failure never
                    // cancels a delete that CanDelete allowed; the finally block still releases
                    // both data source objects.
                    try
                    {
                        userDataSources.Item("InEmpFrDs").ValueEx = "";
                        userDataSources.Item("InEmpScDs").ValueEx = "";
                        userDataSources.Item("InEmpLsDs").ValueEx = "";
                        userDataSources.Item("InGrCodDs").ValueEx = "";
                        userDataSources.Item("InGrNamDs").ValueEx = "";
                        userDataSources.Item("InGrRmkDs").ValueEx = "";
                        userDataSources.Item("InWhsCdDs").ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record loads, rebuilds the document from the form and lets LoadToFormAfterLoad
        /// write back to it, with the form frozen until the finally block.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_PFInspectorNCMR_D) as IInspectorNcmr;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // Any mode other than view mode becomes OK mode, so the loaded record is not shown
                // as changed; a form in view mode keeps that mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Returns true only for form type DORBEFEN_InsNcmr, the same string as in the class's
        /// EnableEvent attribute, and false for every other form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InsNcmr";
        }


    }
}
