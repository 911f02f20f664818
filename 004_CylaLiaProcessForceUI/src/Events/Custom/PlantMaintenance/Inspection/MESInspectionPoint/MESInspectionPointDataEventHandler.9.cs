/*
 * Handles the data events of forms whose type is "DORBEFEN_MESInspPoint". Each handler creates a
 * fresh MES inspection point document from the factory and fills it from the form with
 * LoadFromForm. Before add, update or delete, it then validates and can cancel the action by
 * passing false to SetBubbleEvent. After load, it writes values back to the form instead. Every
 * handler freezes the form while working, then unfreezes and releases the form COM object in a
 * finally block. HandleEvent returns true only for that form type.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.QueryGenerators;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UILogic.UserDataSources;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {
        public MESInspectionPointDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The empty first argument and the object type select the document. The result
                    // is used through two casts. If either `as` cast yields null, the next line
                    // throws, and the catch below reports that as an add error.
                    var UDO = Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.udoMESInspectionPoint) as IMESInspectionPoint;

                    (UDO as UIUDOBean).LoadFromForm(form);

                    // A false return vetoes the add, and the document's ErrorDescription becomes
                    // part of the translated message.
                    if (!(UDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", UDO.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // The form is released whether the add was cancelled or not, and it is not
                    // touched after this point.
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // Errors outside the inner try, such as reading CurrentForm, propagate unchanged
                // to the caller.
                throw;
            }
        }

        /// <summary>
        /// Nothing happens after an add. The empty try only rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IMESInspectionPoint UDO = Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.udoMESInspectionPoint);

                    (UDO as UIUDOBean).LoadFromForm(form);

                    // Deletion is refused with a fixed message. The early return still runs the
                    // finally block, so the form is unfrozen and released.
                    if (!UDO.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                        return;
                    }

                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var MICode = userDataSources.Item("MICodeDS");
                    var PointId = userDataSources.Item("PointIdDS");
                    var APntId = userDataSources.Item("AspPntIdDS");
                    // Blanks the three user data sources. Any error while setting them is
                    // swallowed, so it cannot cancel the delete.
                    try
                    {
                        MICode.ValueEx = "";
                        PointId.ValueEx = "";
                        APntId.ValueEx = "";
                    }
                    catch
                    {

                    }
                    finally
                    {
                        // Releases the COM objects in reverse order of acquisition, from item down
                        // to the data sources collection.
                        Memory.ReleaseComObject(APntId);
                        Memory.ReleaseComObject(PointId);
                        Memory.ReleaseComObject(MICode);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    IMESInspectionPoint UDO = Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.udoMESInspectionPoint);

                    (UDO as UIUDOBean).LoadFromForm(form);
                    (UDO as UIUDOBean).LoadToFormAfterLoad(form);

                    // Loading values into the form can switch it to update mode. Resetting it to
                    // OK mode shows the freshly loaded record as unchanged.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // A load cannot be cancelled, so the error is shown on the status bar instead
                    // of through SetBubbleEvent.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint";
            }
            catch(Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // Unlike the other handlers, the document is created outside the inner try. A
                // factory error here is rethrown by the outer catch rather than cancelling the
                // update with a message.
                var UDO = Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.udoMESInspectionPoint);
                try
                {
                    form.Freeze(true);

                    (UDO as UIUDOBean).LoadFromForm(form);
                    (UDO as UIUDOBean).LoadToFormBeforeUpdate(form);
                }
                catch (Exception ex)
                {
                    // The update is cancelled with the raw exception text. It is not translated
                    // and not registered with ExceptionHandler.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }


}
