/*
 * Routes save, delete and load data events of the DORBEFEN_CBMRep form through a costed bill of
 * materials report object from UdoFactoryClass, which reads the form's values and writes results
 * back to it. Each Before handler stores the form and report object in the shared temporaryForm
 * and temporaryUdo fields so that the matching After handler finishes on the same instances. The
 * Before handler must therefore run before its After handler. A veto is raised through
 * SetBubbleEvent(false, message) with a translated text.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    [EnableEvent("DORBEFEN_CBMRep")]
    partial class CostedBillOfMaterialsSavedReportDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Rebuilds the report object from the form and lets it prepare the form before the save.
        /// On success the form is left frozen; OnFormDataUpdateAfter unfreezes it in its finally
        /// block.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = (ICostedBillOfMaterials)UdoFactoryClass.CreateDocument("", ObjectTypes.ftCostedBillOfMaterialsReport);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // A false result unfreezes the form and cancels the update, putting the object's
                // ErrorDescription into the message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // The update is vetoed here as well, so the form is unfrozen at once.
                temporaryForm.Freeze(false);

                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", e.Message));
            }
        }
        /// <summary>
        /// Uses temporaryUdo and temporaryForm set by OnFormDataUpdateBefore. It passes on whether
        /// the save worked, refreshes the form from the object, and then sets the user data source
        /// Load to 1.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                try
                {
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    // Starts as null so that the finally block releases the data source only if
                    // the lookup returned one.
                    SAPbouiCOM.UserDataSource userDataSource = null;
                    try
                    {
                        userDataSource = userDataSources.Item("Load");
                        userDataSource.ValueEx = "1";
                    }
                    finally { if (userDataSource != null) Core.DI.Tools.Memory.ReleaseComObject(userDataSource); Core.DI.Tools.Memory.ReleaseComObject(userDataSources); Core.DI.Tools.Memory.ReleaseComObject(dataSources); }
                }
                catch
                {
                    // Runs whenever looking up or setting Load throws. It adds Load as a short
                    // number of size 5 and gives it the same value 1.
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    try
                    {
                        var userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);

                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally { Core.DI.Tools.Memory.ReleaseComObject(userDataSource); }
                    }
                    finally { Core.DI.Tools.Memory.ReleaseComObject(userDataSources); Core.DI.Tools.Memory.ReleaseComObject(dataSources); }
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the shared form,
                // even if the steps above failed.
                temporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }
        /// <summary>
        /// Stores the form and report object before the try so that OnFormDataDeleteAfter can use
        /// them. A false CanDelete cancels the delete, and the finally block ends the freeze on
        /// every path.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = (ICostedBillOfMaterials)UdoFactoryClass.CreateDocument("", ObjectTypes.ftCostedBillOfMaterialsReport);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                if (!temporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                    return;
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
                return;
            }
            finally
            {
                temporaryForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);
            }
            finally
            {
                // The Before handler has already unfrozen the form; this call repeats that before
                // the shared form is released.
                temporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Works on a local form and report object rather than the shared fields, because no After
        /// handler follows. The object reads the loaded record and then adjusts the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                var udo = (ICostedBillOfMaterials)UdoFactoryClass.CreateDocument("", ObjectTypes.ftCostedBillOfMaterialsReport);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx equals the type string given to EnableEvent are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CBMRep";
        }
    }
}
