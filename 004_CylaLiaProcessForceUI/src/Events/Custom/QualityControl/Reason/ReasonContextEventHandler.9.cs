/*
 * Handles menu clicks on menus 1281 and 1282 by capturing the current form before the click and
 * then putting focus on the "rsnCodTbx" edit text after it. The before handler stores the form in
 * mForm and the after handler reads it, so the before step must run first for the same menu.
 */
using CylaLia.Core.Color;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Dtos;
using CylaLia.Core.TypeHelpers;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.ProcessForce.CostAccounting.Documents.CostDistributionTable;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.Logging;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Documents.Filters;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.DI.Tools.LanguageTools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Handlers;
using CylaLia.ProcessForce.API.Core.Factory;
using ExceptionHandler = CylaLia.Core.Exceptions.ExceptionHandler;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    class ReasonContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Other menu IDs leave mForm unchanged.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Uses the form kept by OnMenuClickBefore. If that handler did not run for this click,
            // mForm still holds the form stored last.
            if ((menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282"))
                FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
        }

    }
}
