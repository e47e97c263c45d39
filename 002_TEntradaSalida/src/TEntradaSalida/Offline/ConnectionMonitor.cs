/*
 * Polls the database connection on thread-pool timers and turns repeated failures into a
 * connection-lost signal. StartHealthCheckOnly only calls the two callbacks it is given. Start
 * drives OfflineManager into and out of emergency mode and also refreshes the local cache every
 * five minutes while online. Both health callbacks share _isChecking, _consecutiveFailures and
 * _healthTimer, so one counter decides when FailThreshold is reached. Stop disposes the timers,
 * which ends either mode.
 */
using System;
using System.Threading;
using Acceso.uAreu;
using Global.Datos;

namespace TEntradaSalida.Offline
{
    internal static class ConnectionMonitor
    {
        private static Timer _healthTimer;
        private static Timer _refreshTimer;
        /// <summary>
        /// Set for the length of a check, so a timer tick that arrives while a slow probe is still
        /// running returns at once instead of probing in parallel; the skipped tick is not retried.
        /// </summary>
        private static volatile bool _isChecking;
        private static volatile bool _isRefreshing;
        /// <summary>
        /// Reset to 0 by any successful probe; a thrown exception counts the same as
        /// ChequearConexion returning false. With a 30 s period, two failed ticks in a row reach
        /// FailThreshold, so loss is reported on the second failed tick, about 30 s after the
        /// first.
        /// </summary>
        private static int _consecutiveFailures;
        private const int FailThreshold = 2;
        private static Action _onConnectionLost;
        private static Action _onConnectionRestored;
        private static volatile bool _healthCheckOnly;
        /// <summary>
        /// Health-only mode's own lost/connected flag: onLost fires once per outage, and onRestored
        /// fires only after a reported loss, not on every successful tick.
        /// </summary>
        private static volatile bool _wasDisconnected;
        // Notifica a la UI el estado de los chequeos de conexion (verde=OK, rojo=fallo)
        internal static event Action<bool, int> HealthCheckStatus;

        // ════════════════════════════════════════════════════════════════
        // HealthCheckOnly mode: only detects connection loss/restore
        // Does NOT activate offline mode, does NOT auto-sync — just
        // notifies the form via callbacks so it can reload combos.
        // ════════════════════════════════════════════════════════════════
        internal static void StartHealthCheckOnly(Action onLost, Action onRestored)
        {
            _healthCheckOnly = true;
            _wasDisconnected = false;
            _onConnectionLost = onLost;
            _onConnectionRestored = onRestored;
            _consecutiveFailures = 0;
            // First probe after 5 s, then every 30 s; the callbacks run on a thread-pool thread,
            // not on the caller's thread.
            _healthTimer = new Timer(HealthCheckSimple, null, 5000, 30000);
            HuellaLog.Write("OFFLINE MONITOR: started health-only mode (no emergency)");
        }

        private static void HealthCheckSimple(object state)
        {
            if (_isChecking) return;
            _isChecking = true;
            try
            {
                if (SQLServer.ChequearConexion())
                {
                    _consecutiveFailures = 0;
                    if (_wasDisconnected)
                    {
                        _wasDisconnected = false;
                        _onConnectionRestored?.Invoke();
                    }
                }
                else
                {
                    _consecutiveFailures++;
                    // The !_wasDisconnected test keeps a third or later failure in the same outage
                    // from calling onLost again.
                    if (_consecutiveFailures >= FailThreshold && !_wasDisconnected)
                    {
                        _wasDisconnected = true;
                        _onConnectionLost?.Invoke();
                    }
                }
            }
            catch
            {
                _consecutiveFailures++;
                if (_consecutiveFailures >= FailThreshold && !_wasDisconnected)
                {
                    _wasDisconnected = true;
                    _onConnectionLost?.Invoke();
                }
            }
            finally
            {
                _isChecking = false;
            }
        }

        internal static void Start()
        {
            // Cleared so that failures counted in an earlier run do not count toward the first
            // checks of this one.
            _consecutiveFailures = 0;
            // Health check every 30s
            _healthTimer = new Timer(HealthCheck, null, 5000, 30000);
            // Refresh cache every 5 min
            _refreshTimer = new Timer(RefreshCache, null, 15000, 300000);
            HuellaLog.Write("OFFLINE MONITOR: started (health=30s, refresh=5min)");
        }

        internal static void Stop()
        {
            if (_healthTimer != null) { _healthTimer.Dispose(); _healthTimer = null; }
            if (_refreshTimer != null) { _refreshTimer.Dispose(); _refreshTimer = null; }
            HuellaLog.Write("OFFLINE MONITOR: stopped");
        }

        private static void HealthCheck(object state)
        {
            if (_isChecking) return;
            _isChecking = true;
            var legajosCant = 0;
            // Leer el contador del cache para mostrarlo siempre (online/offline)
            try { legajosCant = OfflineCache.GetCachedLegajosCount(); } catch { }
            // Indicador de chequeo: verde por defecto (se pone rojo si falla la conexion)
            HealthCheckStatus?.Invoke(true, legajosCant);
            // The status event is raised with true before the probe and with false in the finally
            // block after it, so listeners see a start/end pair for every check that is not
            // skipped, even when the probe throws.
            try
            {
                if (SQLServer.ChequearConexion())
                {
                    if (_consecutiveFailures > 0)
                        HuellaLog.Write("OFFLINE MONITOR: conexion restaurada (fallos previos=" + _consecutiveFailures + ")");
                    _consecutiveFailures = 0;
                    // Only the first success after going offline calls SetOnline, which syncs the
                    // queue before it clears IsOffline; later successes just keep the counter at
                    // zero.
                    if (OfflineManager.IsOffline)
                        OfflineManager.SetOnline();
                }
                else
                {
                    _consecutiveFailures++;
                    HuellaLog.Write("OFFLINE MONITOR: fallo #" + _consecutiveFailures);
                    if (_consecutiveFailures >= FailThreshold && !OfflineManager.IsOffline)
                        OfflineManager.SetOffline();
                }
            }
            catch (Exception ex)
            {
                _consecutiveFailures++;
                HuellaLog.Write("OFFLINE MONITOR ERROR: " + ex.Message + " (fallo #" + _consecutiveFailures + ")");
                if (_consecutiveFailures >= FailThreshold && !OfflineManager.IsOffline)
                    OfflineManager.SetOffline();
            }
            finally
            {
                _isChecking = false;
                // Refrescar el indicador (verde si volvio online, rojo si offline)
                try { legajosCant = OfflineCache.GetCachedLegajosCount(); } catch { }
                HealthCheckStatus?.Invoke(false, legajosCant);
            }
        }

        private static void RefreshCache(object state)
        {
            // Skipped while emergency mode is active and while a previous refresh is still
            // running; errors are only logged, and the next attempt comes on the following
            // 5-minute tick.
            if (_isRefreshing || OfflineManager.IsOffline) return;
            _isRefreshing = true;
            try
            {
                OfflineCache.RefreshAll();
            }
            catch (Exception ex)
            {
                HuellaLog.Write("OFFLINE MONITOR REFRESH ERROR: " + ex.Message);
            }
            finally
            {
                _isRefreshing = false;
            }
        }
    }
}
