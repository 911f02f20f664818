/*
 * Before a form loads, sets the translated captions of its matrix's Code and Name columns and the
 * translated form title. It acts only on forms whose FormTypeEx equals the inherited UdoCode.
 * Warning 108, which covers members that hide inherited ones, is turned off for the file.
 */
#pragma warning disable 108

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    using System;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using API.UI.Forms.Custom;
    using CylaLia.Core;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Events;
    using Forecasting.Events.ItemEvents;
    using CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons;
    using SAPbouiCOM;
    using CylaLia.Core.DI.Database;
    using API.UI.Events.Data;
    using API.UI.Tools;
    using Account;
    using PostSharp.Patterns.Diagnostics;

    internal class ReworkReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(String FormUID, ref PItemEvent itemEvent)
        {
            // Item "3" is cast to a Matrix that must have columns named Code and Name. Each
            // caption is replaced from a translation key before the form is shown.
            var m = (Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
            m.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
            m.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
        }

        public override Boolean HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type return false, so OnFormLoadBefore runs only for this
            // form.
            return itemEvent.FormTypeEx == UdoCode;
        }
    }
}

#pragma warning restore 108
