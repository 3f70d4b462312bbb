/*
 * Forwards player-name announcements from one shared instance to every subscribed listener, each
 * on its own asynchronous call. Subscriptions live in one delegate field that is updated without
 * locks. RegisterNewPlayer starts one call per listener, and EndRegisterInvoke completes each call
 * as it finishes.
 */
using System;
using System.Runtime.Remoting.Messaging;
using LORSADEX.IPComm.Events;

namespace LORSADEX.IPComm
{
    public class IpcMediatorObject : MarshalByRefObject, IMediatorObject
    {
      private static IpcMediatorObject instance;
      private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(IpcMediatorObject));

      public event LORSADEX.IPComm.Events.RegisterPlayer RegisterPlayerEvent;

      private IpcMediatorObject()
      {
      }

      public static IpcMediatorObject Instance
      {
        get
        {
          if (IpcMediatorObject.instance == null)
            IpcMediatorObject.instance = new IpcMediatorObject();
          return IpcMediatorObject.instance;
        }
      }

      public void RegisterNewPlayer(string name)
      {
        // Reading the field once keeps a concurrent unsubscribe from making it null between the
        // check and the loop.
        LORSADEX.IPComm.Events.RegisterPlayer handler = this.RegisterPlayerEvent;
        if (handler == null)
          return;
        // BeginInvoke accepts only single-target delegates, so each listener is started separately
        // with its own event args.
        foreach (LORSADEX.IPComm.Events.RegisterPlayer registerPlayer in handler.GetInvocationList())
          registerPlayer.BeginInvoke(this, new RegisterPlayerEventArgs(name), new AsyncCallback(this.EndRegisterInvoke), null);
      }

      /// <summary>
      /// Recovers the delegate that was started and calls EndInvoke, which finishes the call and
      /// rethrows any exception the listener threw; that is logged here, as nothing else on this
      /// thread-pool thread would catch it.
      /// </summary>
      private void EndRegisterInvoke(IAsyncResult result)
      {
        try
        {
          ((LORSADEX.IPComm.Events.RegisterPlayer) ((AsyncResult) result).AsyncDelegate).EndInvoke(result);
        }
        catch (Exception e)
        {
          log.Warn("A listener failed on a player registration", e);
        }
      }
    }
}
