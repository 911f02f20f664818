/*
 * Builds a resizer for the ingredient category form after it loads, reading default height and
 * width from the form's XML definition by a control-name prefix, with 230 by 560 as the fallback,
 * then sets isInitResizing. The other overridden events have empty bodies.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.ServiceLayer;
using CylaLia.Core.Helpers;
using CylaLia.Core.Inventory.Data;
using CylaLia.Core.Inventory.Data.Pagination.Filters;
using CylaLia.Core.Inventory.UI.Grid.AddColumns;
using CylaLia.Core.Services.DocumentService;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Core.Applications;
using CylaLia.ProcessForce.Infrastructure.Dependency;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.LoadingScreenForm;
using System;
using System.IO;
using SAPB1 = SAPbouiCOM;

using static CylaLia.ProcessForce.LogHelper;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnFormLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The path is relative to Environment.CurrentDirectory, so it depends on the
                // process working directory.
                string formPath = Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml");
                int defaultHeight = RectangleResizer.GetDefaultHeight(formPath, "DORBEFEN_IGDCAT_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(formPath, "DORBEFEN_IGDCAT_");
                // A zero in either dimension counts as not found; for example, height 400 with
                // width 0 still falls back to 230 by 560 rather than mixing values.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    resizer = new RectangleResizer(230, 560);
                }
                else
                {
                    resizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                // Any exception while reading the definition, such as a missing file, gives the
                // same fallback size.
                resizer = new RectangleResizer(230, 560);
            }
            // Reached after every branch, so it is set even when fallback values were used.
            isInitResizing = true;
        }

        
        public override void OnFormUnLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
          
        }

       
        public override void OnFormActivateAfter(String FormUID, ref PItemEvent itemEvent)
        {
           
        }

        
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        
    }
}
