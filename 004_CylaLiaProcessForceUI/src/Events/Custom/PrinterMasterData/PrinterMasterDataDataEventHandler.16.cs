using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Helpers;
using DataRow = System.Data.DataRow;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        [LogProvider]
        public PrinterMasterDataDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var DataForm = businessObjectInfo.CurrentForm;
                try
                {
                    DataForm.Freeze(true);
                    IPrinterMasterData oDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_PrinterMasterData) as IPrinterMasterData;
                    ((UIUDOBean)oDocument).LoadFromForm(DataForm);
                    if (!((UIUDOBean)oDocument).LoadToFormBeforeAdd(DataForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)oDocument).ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    DataForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_PrinterMasterData) as IPrinterMasterData;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                SetBubbleEvent(false);
                return;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                return;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var DataForm = businessObjectInfo.CurrentForm;
                try
                {
                    DataForm.Freeze(true);
                    IPrinterMasterData oDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_PrinterMasterData) as IPrinterMasterData;
                    ((UIUDOBean)oDocument).LoadFromForm(DataForm);
                    if (!((IUDOBean)oDocument).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)oDocument).ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    DataForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var DataForm = businessObjectInfo.CurrentForm;
                try
                {
                    DataForm.Freeze(true);
                    
                    IPrinterMasterData oDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_PrinterMasterData) as IPrinterMasterData;
                    ((UIUDOBean)oDocument).LoadFromForm(DataForm);
                    ((UIUDOBean)oDocument).LoadToForm(DataForm);
                    DataForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    return;
                }
                finally
                {
                    DataForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
