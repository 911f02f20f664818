/*
 * Moves keyboard focus to the CodeEdt edit text after menu commands 1281 or 1282 run on a
 * DORBEFEN_EvalTemplate form. The before-click handler stores the current form in the inherited
 * mForm field, and the after-click handler reads that same field. The two calls therefore share
 * state and must arrive in that order for a single click.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Database;
using CylaLia.ProcessForce.API.Items;
using SAPbobsCOM;
using CylaLia.Core.UI.MainMenu;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI.UDO.Forms;
using CylaLia.ProcessForce.API.Tools.Exceptions;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI.UDO.Forms.PFObjects;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Callbacks;
using CylaLia.Core.DI.Database.QueryTools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Handles menu clicks only for forms of type DORBEFEN_EvalTemplate, per the EnableEvent
    /// attribute.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only these two menu IDs are handled; any other menu click leaves mForm
                // unchanged.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The after-click handler focuses whatever form this field holds.
                    mForm = menuEvent.CurrentForm;                   
                }
                
            }
            catch (Exception)
            {
                // A bare throw rethrows the caught exception with its stack trace intact.
                throw;
            } 
        }
        
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {                    
                    // This is the same ID check as before-click, so mForm holds the form stored by
                    // that matching call.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }
            }
            
            catch (Exception)
            {
                throw;
            }
        }
    }
}
