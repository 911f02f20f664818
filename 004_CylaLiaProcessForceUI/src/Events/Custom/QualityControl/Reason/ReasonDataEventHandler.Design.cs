namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    using global::CylaLia.ProcessForce.API.Documents.QualityControl.Reason;

    internal partial class ReasonDataEventHandler
    {
        /// <summary>
        /// Claims only events whose form type is DORBEFEN_Reason, the same type the class attribute
        /// enables; every other form returns false.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var result = false;
            if (businessObjectInfo.FormTypeEx == "DORBEFEN_Reason")
            {
                result = true;
            }

            return result;
        }
    }
}
