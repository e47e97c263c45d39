/*
 * Switches the terminal between normal and emergency (offline) mode, and in emergency mode serves
 * legajo, PIN, QR and clock-in operations from the local SQLite cache. Initialize creates the
 * cache database and starts ConnectionMonitor, whose health checks call SetOffline and SetOnline,
 * and ModeChanged tells subscribers about each switch. Going back online drains the OfflineQueue
 * to the server and refreshes the cache before the flag is cleared. The lookup methods fill their
 * out parameters with defaults first, so callers get zeros and empty strings when the legajo is
 * not found.
 */
using System;
using System.Data;
using System.IO;
using System.Data.SQLite;
using Acceso.uAreu;

namespace TEntradaSalida.Offline
{
    public static class OfflineManager
    {
        public static bool IsOffline { get; private set; }
        public static event Action<bool> ModeChanged;

        public static void Initialize(string appBasePath)
        {
            // The cache database always goes under the user's local application data folder. If
            // EnsureDatabase throws, the error is only logged and the monitor is never started, so
            // IsOffline never changes.
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrisaRen");
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "cache.db");

            HuellaLog.Write("OFFLINE: Initialize cachePath=" + path);
            try
            {
                OfflineCache.EnsureDatabase(path);
                ConnectionMonitor.Start();
            }
            catch (Exception ex)
            {
                HuellaLog.Write("OFFLINE INIT ERROR: " + ex.Message);
            }
        }

        internal static void SetOffline()
        {
            if (IsOffline) return;
            // An empty cache only logs a warning; the switch to emergency mode still happens.
            if (!OfflineCache.HasCachedData())
            {
                HuellaLog.Write("OFFLINE: sin datos en cache, modo emergencia limitado");
            }
            IsOffline = true;
            HuellaLog.Write("OFFLINE: === MODO EMERGENCIA ACTIVADO ===");
            // When called from ConnectionMonitor, this event is raised on a timer thread.
            ModeChanged?.Invoke(true);
        }

        internal static void SetOnline()
        {
            if (!IsOffline) return;
            HuellaLog.Write("OFFLINE: conexion restaurada, sincronizando...");

            // Sincronizar fichadas pendientes primero
            try
            {
                // IsOffline stays true during the sync and the refresh, which also keeps
                // ConnectionMonitor.RefreshCache from starting a refresh alongside them. A failed
                // or partial sync does not block the return to normal mode, and unsent rows stay
                // pending in FichadaQueue.
                var synced = OfflineQueue.SyncPending();
                HuellaLog.Write("OFFLINE: sync completado, fichadas=" + synced);
            }
            catch (Exception ex)
            {
                HuellaLog.Write("OFFLINE SYNC ERROR: " + ex.Message);
            }

            // Refrescar cache
            try { OfflineCache.RefreshAll(); }
            catch (Exception ex) { HuellaLog.Write("OFFLINE REFRESH ERROR post-sync: " + ex.Message); }

            IsOffline = false;
            HuellaLog.Write("OFFLINE: === MODO NORMAL RESTAURADO ===");
            ModeChanged?.Invoke(false);
        }

        public static void Shutdown()
        {
            ConnectionMonitor.Stop();
            HuellaLog.Write("OFFLINE: shutdown");
        }

        // ── Lectura de datos offline para Consultas ──

        public static bool CargarLegajoOffline(string legajoId, out int nLegajoID, out string sLegajoID, out string sLegajoNombre, out bool hasPin, out bool pinMustChange)
        {
            // Returns true for any cached legajo, even without a PIN row; hasPin and pinMustChange
            // then stay false, and a PIN row with an empty hash also gives hasPin false.
            nLegajoID = 0; sLegajoID = ""; sLegajoNombre = ""; hasPin = false; pinMustChange = false;
            var row = OfflineCache.FindLegajoByNumero(legajoId);
            if (row == null) return false;
            nLegajoID = Convert.ToInt32(row["nLegajoID"]);
            sLegajoID = legajoId;
            sLegajoNombre = row["sLegajoNombre"].ToString();
            // Buscar PIN en cache
            var pinRow = OfflineCache.FindPinByLegajoId(nLegajoID);
            if (pinRow != null)
            {
                hasPin = !string.IsNullOrEmpty(pinRow["sPinHash"].ToString());
                pinMustChange = Convert.ToInt32(pinRow["lPinMustChange"]) == 1;
            }
            HuellaLog.Write("OFFLINE PIN: CargarLegajo OK id=" + nLegajoID + " hasPin=" + hasPin);
            return true;
        }

        /// <summary>
        /// Returns true only when the legajo and its PIN row are cached, hash and salt are both
        /// non-empty, and the entered PIN hashes to the stored value. When it fails on the PIN, the
        /// legajo out values are already filled. An expired PIN still returns true, with pinExpired
        /// set.
        /// </summary>
        public static bool VerificarPinOffline(string legajoId, string pinIngresado, out int nLegajoID, out string sLegajoID, out string sLegajoNombre, out bool pinExpired)
        {
            nLegajoID = 0; sLegajoID = ""; sLegajoNombre = ""; pinExpired = false;
            var row = OfflineCache.FindLegajoByNumero(legajoId);
            if (row == null) return false;
            nLegajoID = Convert.ToInt32(row["nLegajoID"]);
            sLegajoID = legajoId;
            sLegajoNombre = row["sLegajoNombre"].ToString();

            var pinRow = OfflineCache.FindPinByLegajoId(nLegajoID);
            if (pinRow == null) return false;

            var storedHash = pinRow["sPinHash"].ToString();
            var storedSalt = pinRow["sPinSalt"].ToString();
            if (string.IsNullOrEmpty(storedHash) || string.IsNullOrEmpty(storedSalt)) return false;

            if (ComputeHash(pinIngresado, storedSalt) != storedHash)
            {
                HuellaLog.Write("OFFLINE PIN: hash mismatch para legajo=" + legajoId);
                return false;
            }

            DateTime dChanged;
            // A missing or unparseable change date leaves pinExpired false. With the default of 90
            // days, a PIN changed 91 days ago gives TotalDays of about 91 > 90, so it is expired;
            // the test is strictly greater, so a PIN changed exactly 90 days ago is not.
            if (pinRow["dPinChangedAt"] != null && pinRow["dPinChangedAt"] != DBNull.Value && DateTime.TryParse(pinRow["dPinChangedAt"].ToString(), out dChanged))
            {
                var dias = GetPinExpiraDias();
                if ((DateTime.Now - dChanged).TotalDays > dias) pinExpired = true;
            }
            HuellaLog.Write("OFFLINE PIN: verificado OK legajo=" + legajoId + " expired=" + pinExpired);
            return true;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of salt followed by pin with SHA-256 (salt "ab" and pin "1234"
        /// hash the bytes of "ab1234") and returns Base64. VerificarPinOffline's string comparison
        /// therefore only matches hashes stored in this same form.
        /// </summary>
        internal static string ComputeHash(string pin, string salt)
        {
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                var bytes = System.Text.Encoding.UTF8.GetBytes(salt + pin);
                return Convert.ToBase64String(sha.ComputeHash(bytes));
            }
        }

        /// <summary>
        /// Takes OfflineCache.SyncLock like the queue operations; a missing key, a non-integer
        /// value or any exception falls back to 90 days.
        /// </summary>
        private static int GetPinExpiraDias()
        {
            try
            {
                lock (OfflineCache.SyncLock)
                {
                    using (var conn = new System.Data.SQLite.SQLiteConnection(OfflineCache.DbConnectionString))
                    {
                        conn.Open();
                        using (var cmd = new System.Data.SQLite.SQLiteCommand("SELECT sValor FROM VariablesSistema WHERE sClave = 'PinExpiraDias'", conn))
                        {
                            var val = cmd.ExecuteScalar();
                            int dias;
                            if (val != null && val != DBNull.Value && int.TryParse(val.ToString(), out dias)) return dias;
                        }
                    }
                }
            }
            catch { }
            return 90; // default
        }

        public static bool BuscarPorQrTokenOffline(string qrToken, out int nLegajoID, out string sLegajoID, out string sLegajoNombre)
        {
            nLegajoID = 0; sLegajoID = ""; sLegajoNombre = "";
            Guid parsed;
            // The token must parse as a GUID before the cache is queried, and the lookup is then
            // done with qrToken as given, not with the parsed value.
            if (!Guid.TryParse(qrToken, out parsed))
            {
                HuellaLog.Write("OFFLINE QR: token invalido (no es GUID)");
                return false;
            }
            var row = OfflineCache.FindLegajoByQrToken(qrToken);
            if (row == null) { HuellaLog.Write("OFFLINE QR: no encontrado token"); return false; }
            nLegajoID = Convert.ToInt32(row["nLegajoID"]);
            sLegajoID = row["sNumeroLegajo"] != null ? row["sNumeroLegajo"].ToString() : "";
            sLegajoNombre = row["sLegajoNombre"].ToString();
            HuellaLog.Write("OFFLINE QR: encontrado legajo=" + sLegajoNombre + " id=" + nLegajoID);
            return true;
        }

        public static DataTable TodasLasHuellasOffline()
        {
            return OfflineCache.GetAllHuellas();
        }

        // ── Fichada offline completa (local) ──

        public static OfflineFichadaResult RegistrarFichadaOffline(int nLegajoID, string sLegajoID, string nombre, string sOrigen, int nTerminalID, int nSucursalID, int nEmpresaID)
        {
            // A denied attempt reports Success true with EntraSale "DENEGADO" but enqueues
            // nothing, so FichadaLocalID stays 0. Callers must check EntraSale, not Success, to
            // tell a refusal from a recorded fichada.
            var result = new OfflineFichadaResult();

            // Verificar permiso offline
            if (!OfflineCache.CheckPermission(nLegajoID, nSucursalID, sOrigen))
            {
                result.EntraSale = "DENEGADO";
                result.Success = true; // fichada se registra como intento denegado
                HuellaLog.Write("OFFLINE FICHADA: DENEGADO legajo=" + sLegajoID + " sucursal=" + nSucursalID + " origen=" + sOrigen);
                return result;
            }

            // The entry/exit type is worked out from today's queued rows before the new row is
            // inserted, and the row is stamped with local time from DateTime.Now.
            var entraSale = OfflineQueue.DetermineEntraSale(nLegajoID);
            var localId = OfflineQueue.Enqueue(nLegajoID, sLegajoID, nombre, DateTime.Now, sOrigen, nTerminalID, nSucursalID, nEmpresaID, entraSale);
            result.EntraSale = entraSale;
            result.Success = true;
            result.FichadaLocalID = localId;
            HuellaLog.Write("OFFLINE FICHADA: OK legajo=" + sLegajoID + " " + entraSale + " localID=" + localId);
            return result;
        }
    }

    /// <summary>
    /// FichadaLocalID holds the rowid returned by OfflineQueue.Enqueue, or 0 when the attempt was
    /// denied.
    /// </summary>
    public class OfflineFichadaResult
    {
        public string EntraSale { get; set; }
        public bool Success { get; set; }
        public long FichadaLocalID { get; set; }
    }
}
