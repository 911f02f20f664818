// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Brings a form back to the size it had before it was maximized or minimized when the user
// restores it; while it resizes the form itself, DisableEventAfterResize tells the handler to
// leave that resize alone. The handlers' field formRestoreAdjHelper holds it; they create the add-on's
// CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper, as they name it, which derives from this.
using System.Collections.Generic;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public partial class FormRestoreAdjuster
    {
        private sealed class Shape
        {
            internal BoFormStateEnum State;
            internal int Width;
            internal int Height;
        }

        private readonly Dictionary<string, Shape> shapes = new Dictionary<string, Shape>();

        private BoFormStateEnum lastState = BoFormStateEnum.fs_Restore;

        private bool stateChanged;

        /// <summary>True while the helper resizes the form itself.</summary>
        public bool DisableEventAfterResize { get; private set; }

        /// <summary>After a resize: a restore after maximize/minimize gets the size from before; a plain resize is remembered.</summary>
        public void OnFormResize(Form form, ref PItemEvent itemEvent)
        {
            if (itemEvent.BeforeAction) return;
            shapes.TryGetValue(form.UniqueID, out Shape shape);
            BoFormStateEnum state = form.State;
            stateChanged = shape != null && shape.State != state;
            lastState = state;
            if (state != BoFormStateEnum.fs_Restore)
            {
                if (shape != null) shape.State = state;
                else shapes[form.UniqueID] = new Shape { State = state, Width = form.Width, Height = form.Height };
                return;
            }
            if (shape != null && stateChanged && (form.Width != shape.Width || form.Height != shape.Height))
            {
                DisableEventAfterResize = true;
                try
                {
                    form.Width = shape.Width;
                    form.Height = shape.Height;
                }
                finally
                {
                    DisableEventAfterResize = false;
                }
            }
            shapes[form.UniqueID] = new Shape { State = state, Width = form.Width, Height = form.Height };
        }

        /// <summary>Whether the last resize was a maximize, minimize or the restore from one.</summary>
        public bool IsOptMinMax(ref PItemEvent itemEvent)
        {
            return lastState != BoFormStateEnum.fs_Restore || stateChanged;
        }

        /// <summary>Whether the client has a form of that UID open.</summary>
        public bool IsFormLoaded(string formUID)
        {
            foreach (Form form in ConnectionHolder.Application.Forms)
            {
                if (form.UniqueID == formUID) return true;
            }
            return false;
        }
    }
}
