/*
 * Prepares the scrap reason group form and limits these handlers to that form. Before the form
 * loads, the captions of the Code and Name columns in matrix item "3" and the form title are
 * replaced with translated texts. HandleEvent accepts only events whose form type equals UdoCode.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
    partial class ScrapReasonGroupEventHandler : ApplicationItemEvent
    {
        [PostSharp.Patterns.Diagnostics.Log()]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Item "3" must be a matrix with columns "Code" and "Name". Otherwise the call
                // throws, and the catch rethrows the error.
                Matrix matrix = itemEvent.CurrentForm.Items.Item("3").Specific;


                matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Code_Column");
                matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Name_Column");
                itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [PostSharp.Patterns.Diagnostics.Log()]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The comparison is exact and case-sensitive, so any other form type returns
                // false.
                return itemEvent.FormTypeEx == UdoCode;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
