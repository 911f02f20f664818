/*
 * Localizes the rework reason group form before it loads by replacing the captions of the Code and
 * Name columns in matrix item "3" and the form title with translated messages. HandleEvent limits
 * this handling to forms whose FormTypeEx equals UdoCode.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using Microsoft.SqlServer.Server;
using Application = CylaLia.Core.UI.Application;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.RecordBuilders;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    partial class ReworkReasonGroupEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Item "3" must be a matrix with columns named Code and Name; a failed lookup
                // throws, and the exception propagates through the rethrow below.
                SAPbouiCOM.Matrix matrix = itemEvent.CurrentForm.Items.Item("3").Specific;
                matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
                matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");
                itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
            }
            catch (Exception ex)
            {
            
                // A bare throw rethrows the exception with its original stack trace intact.
                throw;
            }
        }

       

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for forms of this UDO's type, so events from any other form
                // type are not handled here.
                return ((itemEvent.FormTypeEx == UdoCode));
            }
            catch (Exception ex)
            {
            
                throw;
            }
        }

       
    }
}
