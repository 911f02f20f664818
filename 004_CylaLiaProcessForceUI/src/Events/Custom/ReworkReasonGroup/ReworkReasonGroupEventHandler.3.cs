/*
 * Localizes a form before it loads by giving the Code and Name columns of the matrix held in item
 * "3" translated captions, then setting a translated form title. HandleEvent makes this handler
 * act only on forms whose FormTypeEx equals UdoCode.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    
    class ReworkReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Item "3" must hold a Matrix, or the cast throws and the catch block rethrows the
                // exception.
                var TypeMatrix = (Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
                TypeMatrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
                TypeMatrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");
                
                itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
            }
            catch (Exception Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Exact, case-sensitive string comparison, so every other form type is left to
                // other handlers.
                return itemEvent.FormTypeEx == UdoCode;
            }
            catch (System.Exception Exception)
            {
                throw;
            }
        }
    }
}
