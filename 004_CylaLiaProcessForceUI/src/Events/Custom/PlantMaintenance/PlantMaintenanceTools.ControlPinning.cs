/*
 * Works out where a pinned control sits and how big it is when the form is larger than the form
 * size recorded in the XML layout. Each getter checks the control's PinOnList and either returns
 * the stored value or passes it to a private helper, which adds how much the form has grown.
 * Position and size follow separate rules, and a form that is the same size or smaller leaves
 * every value unchanged.
 */
using System;
using System.Linq;
using PMT = CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.PlantMaintenanceTools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    internal partial class PlantMaintenanceTools
    {
        #region Public Class ControlsLocalization

        public partial class ControlsLocalization
        {
            public partial class Control
            {
                #region Public Enum PinOn

                /// <summary>
                /// Sides a control can be anchored to; the getters check them by membership in
                /// PinOnList, not by bit tests.
                /// </summary>
                public enum PinOn
                {
                    Left = 1,
                    Right = 2,
                    Top = 4,
                    Bottom = 8,
                }

                #endregion Public Enum PinOn

                #region Internal Functions

                /// <summary>
                /// Moves the control only when it is pinned Right and not Left, so it keeps its
                /// distance from the right edge; for example, Left 700 with an XML width of 800 and
                /// a form width of 1000 gives 900.
                /// </summary>
                internal int GetLeft(PMT.ControlsLocalization controlsLocalization)
                {
                    if (!PinOnList.Contains(PinOn.Right) || PinOnList.Contains(PinOn.Left))
                        return Left;
                    return CalculateLeft(Left, controlsLocalization.CurrentFormWidth, controlsLocalization.XmlFormWidth);
                }

                /// <summary>
                /// The vertical match of GetLeft: the control moves down only when it is pinned
                /// Bottom and not Top.
                /// </summary>
                internal int GetTop(PMT.ControlsLocalization controlsLocalization)
                {
                    if (!PinOnList.Contains(PinOn.Bottom) || PinOnList.Contains(PinOn.Top))
                        return Top;
                    return CalculateTop(Top, controlsLocalization.CurrentFormHeight, controlsLocalization.XmlFormHeight);
                }

                /// <summary>
                /// Stretches the control only when it is pinned on both Left and Right; if it is
                /// pinned on one side or none, the stored Width is returned.
                /// </summary>
                internal int GetWidth(PMT.ControlsLocalization controlsLocalization)
                {
                    if (!PinOnList.Contains(PinOn.Left) || !PinOnList.Contains(PinOn.Right))
                        return Width;
                    return CalculateControlWidth(Width, controlsLocalization.CurrentFormWidth, controlsLocalization.XmlFormWidth);
                }

                /// <summary>
                /// The vertical match of GetWidth: the control grows taller only when it is pinned
                /// on both Top and Bottom.
                /// </summary>
                internal int GetHeight(PMT.ControlsLocalization controlsLocalization)
                {
                    if (!PinOnList.Contains(PinOn.Top) || !PinOnList.Contains(PinOn.Bottom))
                        return Height;
                    return CalculateControlHeight(Height, controlsLocalization.CurrentFormHeight, controlsLocalization.XmlFormHeight);
                }
                #endregion Internal Functions

                #region Private Functions

                /// <summary>
                /// Adds growth only when the XML width is positive and the form is wider than it;
                /// otherwise it adds 0, so a control never moves left of its XML position.
                /// </summary>
                private int CalculateLeft(int left, int currentFormWidth, int xmlFormWidth)
                {
                    return left + (xmlFormWidth > 0 && currentFormWidth > xmlFormWidth ?
                        currentFormWidth - xmlFormWidth : 0);
                }

                /// <summary>
                /// Uses the same rule as CalculateLeft, applied to the form height.
                /// </summary>
                private int CalculateTop(int top, int currentFormHeight, int xmlFormHeight)
                {
                    return top + (xmlFormHeight > 0 && currentFormHeight > xmlFormHeight ?
                        currentFormHeight - xmlFormHeight : 0);
                }

                /// <summary>
                /// Uses the same growth rule as CalculateLeft; for example, width 200 with an XML
                /// width of 800 and a form width of 1000 becomes 400, while a form width of 600
                /// keeps it at 200.
                /// </summary>
                private int CalculateControlWidth(int controlWidth, int currentFormWidth, int xmlFormWidth)
                {
                    return controlWidth + (xmlFormWidth > 0 && currentFormWidth > xmlFormWidth ?
                        currentFormWidth - xmlFormWidth : 0);
                }

                /// <summary>
                /// Uses the same rule as CalculateControlWidth, applied to the height.
                /// </summary>
                private int CalculateControlHeight(int controlHeight, int currentFormHeight, int xmlFormHeight)
                {
                    return controlHeight + (xmlFormHeight > 0 && currentFormHeight > xmlFormHeight ?
                        currentFormHeight - xmlFormHeight : 0);
                }

                #endregion Private Functions
            }
        }

        #endregion Public Class ControlsLocalization
    }
}
