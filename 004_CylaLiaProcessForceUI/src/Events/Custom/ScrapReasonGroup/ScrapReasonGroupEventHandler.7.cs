/*
 * Sets up the scrap-reason-group form. Before the form loads, the captions of the Code and Name
 * columns in matrix item "3" and the form title are replaced with translated texts. Events are
 * handled only when the form type equals UdoCode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
    class ScrapReasonGroupEventHandler : ApplicationItemEvent
    {
        [PostSharp.Patterns.Diagnostics.Log(Level = PostSharp.Patterns.Diagnostics.LogLevel.EnableExceptions, ConfigurationName = "RealtimeSample")]

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The `as` cast gives null unless item "3" is a matrix, and the caption lines below
            // then fail.
            var mtx = itemEvent.CurrentForm.Items.Item("3").Specific as SAPbouiCOM.Matrix;
            mtx.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Code_Column");
            mtx.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Name_Column");

            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
        }

        #region HandleEvent
        [PostSharp.Patterns.Diagnostics.Log(Level = PostSharp.Patterns.Diagnostics.LogLevel.EnableExceptions, ConfigurationName = "RealtimeSample")]

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == UdoCode;
        }
        #endregion
    }
}
