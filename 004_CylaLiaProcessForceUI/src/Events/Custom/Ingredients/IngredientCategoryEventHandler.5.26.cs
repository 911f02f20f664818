/*
 * Overrides five "before" item-event hooks of ApplicationItemEvent for the form named in the
 * EnableEvent attribute. Each override passes the form ID and event straight to the base
 * implementation, so the form keeps the inherited behaviour unchanged.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.SystemFormEvents;
using CylaLia.Core.UI.Events.UDTEvents;
using CylaLia.Core.UI.Events.UserMenus;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using DataTable = System.Data.DataTable;
using CylaLia.Core.Services.ResourcesManager;
using CylaLia.Core;
using CylaLia.Core.Services.FileSystem;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; events from other forms never reach
    /// it.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler: ApplicationItemEvent
    {
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {			
			// The event is passed by ref, so any change the base makes to itemEvent reaches the
			// caller.
			base.OnChooseFromListBefore(FormUID, ref itemEvent);
		}
		
		 public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {			
			base.OnRightClickBefore(FormUID, ref itemEvent);
		}
		
		 public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {			
			base.OnMenuClickBefore(FormUID, ref itemEvent);
		}
		
		 public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {			
			base.OnFormDataAddBefore(FormUID, ref itemEvent);
		}
		
		 /// <summary>
		 /// Like every override here, this only delegates to the base. Deleting it would leave the
		 /// same inherited behaviour in place.
		 /// </summary>
		 public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {			
			base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
		}
    }
}
