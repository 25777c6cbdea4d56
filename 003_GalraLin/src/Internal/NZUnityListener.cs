/*
 * Routes lifecycle events to the core: Notify dispatches Enable, Disable, Update and Quit to
 * static handlers. Each Update drains the main-thread actions and then checks the heartbeat and
 * ping timers. NZUnity is a lazy singleton that holds the listener.
 */
using System.Timers;
using GalraLin.SDK;
using GalraLin.Common;

namespace GalraLin.Internal {
  public class NZUnity {
    private static string _sdkVersion = "1.0.0";
    public static string sdkVersion {
      get {
        return _sdkVersion;
      }
    }

    private static NZUnity _instance;

    public static NZUnity instance {
      get {
        if (_instance == null) {
          _instance = new NZUnity();
        }

        return _instance;
      }
    }

    private NZLifecycleListener _controller;

    /// <summary>
    /// The getter first calls CreateValrinorGameObject. Once a non-null controller is stored, later
    /// assignments are ignored.
    /// </summary>
    public NZLifecycleListener controller {
      get {
        CreateValrinorGameObject();
        return _controller;
      }
      set {
        if (_controller != null) {
          return;
        }
        _controller = value;
      }
    }

    public bool CreateValrinorGameObject() {
      return false;
    }
  }

  public class NZLifecycleListener {
    /// <summary>
    /// These timers are static, so timers started through any listener instance are shared by all
    /// of them.
    /// </summary>
    private static NZTimer pingTimer { get; set; }
    private static NZTimer heartbeatTimer { get; set; }

    public static void Notify(NZLifecycleEvent e) {
      // Events not listed here are ignored.
      switch (e) {
        case NZLifecycleEvent.Enable:
          OnEnable();
          break;
        case NZLifecycleEvent.Disable:
          OnDisable();
          break;
        case NZLifecycleEvent.Update:
          OnUpdate();
          break;
        case NZLifecycleEvent.Quit:
          OnDestroy();
          break;
      }
    }

    private static void OnEnable() {
      NZCore.instance.asyncManager.OnEnable();
    }

    private static void OnDisable() {
      // Stopping the async manager first clears pending main-thread actions before the session is
      // closed.
      NZCore.instance.asyncManager.OnDisable();
      NZCore.instance.CloseSession(true);
    }

    private static void OnUpdate() {
      NZCore.instance.asyncManager.OnUpdate();

      if (heartbeatTimer != null && heartbeatTimer.isDone)
        OnHeartbeatTimer();

      if (pingTimer != null && pingTimer.isDone)
        OnPingTimer();
    }

    private static void OnDestroy() {
      NZDebug.Enter("NZUnityController::OnDestroy()");
      NZDebug.Leave("NZUnityController::OnDestroy()");
    }

    public void StartHeartbeat(float interval) {
      // The interval is in seconds: 2.5 becomes 2500 ms, with fractions of a millisecond
      // truncated. Stop sets the timer to null, which OnUpdate treats as off.
      heartbeatTimer = new NZTimer((int)(interval * 1000));
    }

    public void StopHeartbeat() {
      heartbeatTimer = null;
    }

    private static void OnHeartbeatTimer() {
      NZCore.instance.SendHeartbeat();
    }

    public void StartPing(float interval) {
      pingTimer = new NZTimer((int)(interval * 1000));
    }

    public void StopPing() {
      pingTimer = null;
    }

    private static void OnPingTimer() {
      NZCore.instance.SendPing();
      // The game server session is pinged only while it is enabled.
      if (NZGameServerSession.isEnabled)
        NZGameServerSession.instance.SendPing();
    }

    void ProcessSessionMessage(string message) {
    }
  }
}
