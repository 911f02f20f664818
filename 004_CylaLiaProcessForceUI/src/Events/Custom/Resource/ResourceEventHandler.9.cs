/*
 * Shows or hides the subcontracting part of the resource form and sets how its items behave on
 * resize. SetSubcontractingControls does nothing for any other form type. Otherwise it moves focus
 * off the affected items and sets the visibility of the vendor and item controls. It then locks or
 * unlocks the nbrres item and can clear the linked vendor and item values through a resource
 * document bean loaded from the form. InitializeFormResizeInfo builds the layout rules stored in
 * formresizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Resource;
using SAPbouiCOM;
using SystemException = System.Exception;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    internal class ResourceEventHandler : ApplicationItemEvent
    {
		public static void SetSubcontractingControls(Form form, bool isSibcontractor, bool freeze = true,
			bool updateData = true)
		{
			if (form.TypeEx != "DORBEFEN_Resource")
				return;
			var controlsToHide = new List<string>()
			{
				"VenCodLbl",
				"VenCodLnk",
				"VenCodTbx",
				"VenNamLbl",
				"VenNamTbx",
				"ItmCodLbl",
				"ItmCodLnk",
				"ItmCodTbx",
				"ItmNamLbl",
				"ItmNamTbx"
			};

			var items = form.Items;
			var item = items.Item("VenCodLbl");
			try
			{
				// Freezing stops redraws while several items change. The finally block unfreezes
				// only when this call froze, so callers that pass false keep control of the
				// freeze.
				if (freeze)
					form.Freeze(true);
				var activeItem = form.ActiveItem;
				List<String> movecursorList = controlsToHide.Union(new string[] {"nbrres"}).ToList();
				// Focus moves to the name box when it sits on any affected item, including nbrres,
				// so no focused item has its visibility or editability changed below.
				if (movecursorList.Contains(activeItem))
				{
					form.ActiveItem = "rscNamBox";
				}

				Memory.ReleaseComObject(item);
				var rsc_item = items.Item("nbrres");
				var rscDocument =
					UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;
				(rscDocument as UIUDOBean).LoadFromForm(form);
				var isHide = isSibcontractor;
				foreach (var name in controlsToHide)
				{
					item = items.Item(name);
					try
					{
						// These controls become visible when isSibcontractor is true and hidden
						// when it is false.
						item.Visible = isHide;
					}
					finally
					{
						Memory.ReleaseComObject(item);
					}
				}

				if (isHide)
				{
					// With a subcontractor, nbrres becomes read-only for the mode mask 3;
					// otherwise it becomes editable for the same mask.
					rsc_item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
						3, BoModeVisualBehavior.mvb_False);
				}
				else
				{
					rsc_item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
						3, BoModeVisualBehavior.mvb_True);
				}

				// Values are cleared only when the controls are hidden and updateData is true. For
				// example, false with true empties vendor code, vendor name, item code and item
				// name on the form.
				if (updateData && !isHide)
				{
					rscDocument.U_VendorCode = "";
					rscDocument.DS_VendorName = "";
					rscDocument.U_ItemCode = "";
					rscDocument.DS_ItemName = "";
					(rscDocument as UIUDOBean).LoadToForm(form);
				}
			}
			catch (SystemException e)
			{
				// Any failure is rethrown wrapped with the same message, after the finally block
				// unfreezes the form and releases the Items collection.
				throw new SystemException(e.Message, e);
			}
			finally
			{
				if (freeze)
					form.Freeze(false);
				Memory.ReleaseComObject(items);
			}
		}
		#region Resize
        public void InitializeFormResizeInfo()
        {
            // The dimension labels, links and boxes keep a fixed size and position; only rscPrpRct
            // scales its size with the form, while staying at a fixed location.
            var format = new List<IItemResizeInfo>();

            format.Add(new ItemResizeInfo("Dim1Lbl", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim1Lnk", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim1Tbx", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim2Lbl", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim2Lnk", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim2Tbx", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim3Lbl", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim3Lnk", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim3Tbx", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim4Lbl", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim4Lnk", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim4Tbx", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim5Lbl", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim5Lnk", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("Dim5Tbx", ResizeType.Fix, ResizeType.Fix, LocationType.Fix, LocationType.Fix));
            format.Add(new ItemResizeInfo("rscPrpRct", ResizeType.RelativeSize, ResizeType.RelativeSize, LocationType.Fix, LocationType.Fix));
			// The layout file path is built from the process's current directory, so it depends on
			// where the application is started from.
			formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\Resource\\DORBEFEN_ResourceForm.xml", format);
        }
        #endregion

    }
}
