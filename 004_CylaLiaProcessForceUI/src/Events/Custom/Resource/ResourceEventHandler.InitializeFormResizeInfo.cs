/*
 * Builds the resize description for the DORBEFEN_Resource form: a list of per-item resize entries
 * is paired with the form's XML file in a FormResizeInfo stored in the formresizer field. The list
 * names sixteen items: fifteen dimension controls with fixed settings and one rectangle.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.Database;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    partial class ResourceEventHandler : ApplicationItemEvent
    {
        public void InitializeFormResizeInfo()
        {
            var itemsResizeInfos = new List<IItemResizeInfo>();
            // Each of the five dimensions contributes a label, a link and a text box, all given
            // ResizeNone for both resize types so they keep their size when the form changes.
            itemsResizeInfos.Add(new ItemResizeInfo("Dim1Lbl", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim1Lnk", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim1Tbx", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim2Lbl", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim2Lnk", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim2Tbx", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim3Lbl", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim3Lnk", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim3Tbx", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim4Lbl", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim4Lnk", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim4Tbx", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim5Lbl", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim5Lnk", ResizeType.ResizeNone, ResizeType.ResizeNone));
            itemsResizeInfos.Add(new ItemResizeInfo("Dim5Tbx", ResizeType.ResizeNone, ResizeType.ResizeNone));
            // Only the rectangle uses the single-argument constructor, leaving its resize
            // behaviour to ItemResizeInfo's defaults.
            itemsResizeInfos.Add(new ItemResizeInfo("rscPrpRct"));
            // The XML path is resolved against the current working directory, so it depends on
            // where the process was started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\Resource\DORBEFEN_ResourceForm.xml", itemsResizeInfos);
        }
    }
}
