/*
 * Handles SAP Business One UI events for forms of type CT_PC_OLGR. HandleEvent filters incoming
 * item events by form type. Form load puts the form into add mode unless it is in view mode. A
 * status-change menu event clicks item "4" when that item is enabled.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

using E = CylaLia.ProcessForce.API.Events;
using System;
using CylaLia.Core.UI.Events.SourceTypes;
using CylaLia.Core.Wrappers;
using CylaLia.Core.Logging;
using CylaLia.Core.Services;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI;
using CylaLia.Core;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Lookups;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    /// <summary>
    /// This form type and the string compared in HandleEvent must stay identical.
    /// </summary>
    [EnableEvent("CT_PC_OLGR")]
   
    class LabourGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = SetForm(FormUID);
                // Only view mode is preserved; any other mode becomes add mode.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_ADD_MODE;
                }
            }
            catch (Exception v_ex)
            {
                throw;
            }
        }


        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                var oForm = (menuEvent.CurrentForm); 
                
                // The click is only sent to a visible form whose item "4" is enabled.
                if (oForm.Visible && oForm.Items.Item("4").Enabled != false)
                {
                    oForm.Items.Item("4").Click();
                }
            }
            catch (Exception exc)
            {
                throw;
            }
            
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
               
            }
            catch (Exception exc)
            {
                throw;
            }
          
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        { 
            try {
                // string.Equals compares ordinally and case-sensitively, so a differently cased
                // type is rejected.
                return  itemEvent.FormTypeEx.Equals( "CT_PC_OLGR" );
            }
            catch( Exception v_ex ) {
                throw;
            }
        }

        Form SetForm( string formUID ) {
            // Resolves the form by its unique ID through the shared application connection.
            return ConnectionHolder.Application.Forms.Item( formUID );
        }
    }
}
