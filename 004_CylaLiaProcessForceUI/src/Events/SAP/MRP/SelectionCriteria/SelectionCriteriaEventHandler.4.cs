/*
 * Reacts to SAP UI events for form type "65215". Before the form loads, it checks whether the PO
 * component is filled; if not, it shows a status-bar message and cancels the load. When item "1"
 * is pressed, it stores the result of the open-recommendation lookup in a static field of
 * OrderRecommendationForm, which shares that value with that form. HandleEvent limits the handler
 * to this form type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Reports.CCCProductionOperationsPanelRV;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Localization;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.DI.UI;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Controls.Menu;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Forms.Wizzards;
using CylaLia.Core.UI.Forms.Wizzards.Events;
using CylaLia.Core.DI.Sql;
using SAPbobsCOM;
using CylaLia.ProcessForce.UI.Tools.Wizzard;
using CylaLia.Core.DI.UI.Query;
using CylaLia.ProcessForce;
using CylaLia.Core.DI.Database.SqlQueryService.QueryParams;
using CylaLia.ProcessForce.DLL.Events.MRP;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.StyleLogging;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI;
using CylaLia.Core.StyleLogging.Extensions.Diagnostics;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.UI.Forms.Selectors;
using CylaLia.ProcessForce.Extensions.Diagnostics;
using CylaLia.ProcessForce.BinLocations;
using CylaLia.Core6.LowLevelData.MRP.Models;
using CylaLia.ProcessForce.MRPBOM.Forms.OrderRecommendation;
using CylaLia.ProcessForce.MRPBOM.Common;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using CylaLia.Core.DI.Database.SqlQueryService;
using CylaLia.ProcessForce.Tools.Validators.Extensions;
using CylaLia.Core.UI.Forms;


namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.SelectionCriteria
{
    /// <summary>
    /// The form type here must match the string compared in HandleEvent, or events would be
    /// registered but rejected.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("65215")]

    class SelectionCriteriaEventHandler : ApplicationItemEvent
    {        
        #region Constructor

        public SelectionCriteriaEventHandler() : base()
        {
        }

        #endregion       
        

        #region Events   

        /// <summary>
        /// Only item "1" is handled; presses on any other item pass through unchanged.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "1": //OK
                    #region OpenOR
                   
                    // The field is static, so each OK press overwrites the value for every reader
                    // of OrderRecommendationForm.
                    CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm.OrderRecommendationDocNo = OrderRecommendationValidator.GetOpenRecommendationData();
                         
                    #endregion
                    break;
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region GetPOComponent
            
            if (!CylaLia.ProcessForce.API.Tools.MRP.MrpTools.IsPOComponentFilled(""))
            {
                StatusBarTools.DisplayMessage("DORBEFEN_MrpWizard_DefaultCoproductComponentNotDefined");
                // Setting the bubble flag to false cancels the pending load, so the form does not
                // open without the default component.
                SetBubbleEvent(false);
            }
            #endregion
        }
        
        #endregion
        #region Handlers
        
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool retVal;
            // True only for an exact, case-sensitive match on FormTypeEx "65215".
            retVal = itemEvent.FormTypeEx == "65215";

            return retVal;
        }
        #endregion
    }
}
