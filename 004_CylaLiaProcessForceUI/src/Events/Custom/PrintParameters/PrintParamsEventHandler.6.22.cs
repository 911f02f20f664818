using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
#if DEBUG
                Log.LogAg.Error(itemEvent.ToString(), ex);

#else
                Log.LogAg.Error(ex);
#endif

                throw;
            }
        }
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
#if DEBUG
                Log.LogAg.Error(itemEvent.ToString(), ex);

#else
                Log.LogAg.Error(ex);
#endif

                throw;
            }
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
#if DEBUG
                Log.LogAg.Error(itemEvent.ToString(), ex);

#else
                Log.LogAg.Error(ex);
#endif

                throw;
            }
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
#if DEBUG
                Log.LogAg.Error(itemEvent.ToString(), ex);

#else
                Log.LogAg.Error(ex);
#endif

                throw;
            }
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
#if DEBUG
                Log.LogAg.Error(itemEvent.ToString(), ex);

#else
                Log.LogAg.Error(ex);
#endif

                throw;
            }
        }

    }
}
