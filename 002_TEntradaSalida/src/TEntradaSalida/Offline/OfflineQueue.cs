/*
 * Keeps clock-in records taken in emergency mode in the FichadaQueue table of the local SQLite
 * cache and later replays them to the server. Every local access opens its own connection under
 * OfflineCache.SyncLock, the same lock OfflineManager takes for its cache reads. Enqueue stores a
 * row, and DetermineEntraSale decides entry or exit from the same table. CorregirTipo records a
 * manual type change, which SyncPending pushes to the server after sending the row itself.
 * SyncPending sends rows oldest first, marks each accepted row through MarkSynced and stops at the
 * first failure.
 */
using System;
using System.Data;
using System.Data.SQLite;
using Acceso.uAreu;

namespace TEntradaSalida.Offline
{
    internal static class OfflineQueue
    {
        private static string ConnectionString { get { return OfflineCache.DbConnectionString; } }

        internal static long Enqueue(int nLegajoID, string sNumeroLegajo, string sLegajoNombre, DateTime dRegistro, string sOrigen, int nTerminalID, int nSucursalID, int nEmpresaID, string sEntraSale)
        {
            lock (OfflineCache.SyncLock)
            {
                using (var conn = new SQLiteConnection(ConnectionString))
                {
                    conn.Open();
                    // The INSERT and last_insert_rowid() run in one command on the same
                    // connection, which is needed because last_insert_rowid is tracked per
                    // connection.
                    using (var cmd = new SQLiteCommand(
                        "INSERT INTO FichadaQueue (nLegajoID, sNumeroLegajo, sLegajoNombre, dRegistro, sOrigen, nTerminalID, nSucursalID, nEmpresaID, sEntraSale) " +
                        "VALUES (@leg, @num, @nom, @reg, @ori, @ter, @suc, @emp, @es); SELECT last_insert_rowid();", conn))
                    {
                        cmd.Parameters.AddWithValue("@leg", nLegajoID);
                        cmd.Parameters.AddWithValue("@num", sNumeroLegajo ?? "");
                        cmd.Parameters.AddWithValue("@nom", sLegajoNombre ?? "");
                        // Timestamps are stored as text in this fixed, zero-padded form, so ORDER
                        // BY dRegistro sorts chronologically and DetermineEntraSale can match a
                        // day by its yyyy-MM-dd prefix.
                        cmd.Parameters.AddWithValue("@reg", dRegistro.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@ori", sOrigen ?? "");
                        cmd.Parameters.AddWithValue("@ter", nTerminalID);
                        cmd.Parameters.AddWithValue("@suc", nSucursalID);
                        cmd.Parameters.AddWithValue("@emp", nEmpresaID);
                        // A null type is stored as "E" and null strings as empty strings.
                        cmd.Parameters.AddWithValue("@es", sEntraSale ?? "E");
                        var localId = Convert.ToInt64(cmd.ExecuteScalar());
                        HuellaLog.Write("OFFLINE QUEUE: enqueued localID=" + localId + " legajo=" + sNumeroLegajo + " " + sEntraSale);
                        return localId;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when no row has that id. The sModificadoPor value written here is what
        /// SyncPending checks to decide whether to push the corrected type to the server.
        /// lSincronizada is left untouched, so correcting a row that was already synced does not
        /// send it again.
        /// </summary>
        internal static bool CorregirTipo(long localID, string tipoNuevo, string modificadoPor)
        {
            lock (OfflineCache.SyncLock)
            {
                using (var conn = new SQLiteConnection(ConnectionString))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand(
                        "UPDATE FichadaQueue SET sEntraSale = @tipo, sModificadoPor = @mod, dModificadoAt = @at WHERE nFichadaLocalID = @id", conn))
                    {
                        cmd.Parameters.AddWithValue("@tipo", tipoNuevo);
                        cmd.Parameters.AddWithValue("@mod", modificadoPor ?? "");
                        cmd.Parameters.AddWithValue("@at", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@id", localID);
                        var rows = cmd.ExecuteNonQuery();
                        HuellaLog.Write("OFFLINE QUEUE: correccion localID=" + localID + " tipo=" + tipoNuevo + " rows=" + rows);
                        return rows > 0;
                    }
                }
            }
        }

        /// <summary>
        /// Alternates on the latest row queued today for this legajo, synced or not: no row, or a
        /// last "S", gives "E", and anything else gives "S". For example, the first fichada of the
        /// day is E, the next is S and the third is E again. Earlier days never match the date
        /// prefix, so each day starts with E. Records that are not in this table are not
        /// considered.
        /// </summary>
        internal static string DetermineEntraSale(int nLegajoID)
        {
            lock (OfflineCache.SyncLock)
            {
                using (var conn = new SQLiteConnection(ConnectionString))
                {
                    conn.Open();
                    var today = DateTime.Now.ToString("yyyy-MM-dd");
                    using (var cmd = new SQLiteCommand(
                        "SELECT sEntraSale FROM FichadaQueue WHERE nLegajoID = @leg AND dRegistro LIKE @today || '%' ORDER BY dRegistro DESC LIMIT 1", conn))
                    {
                        cmd.Parameters.AddWithValue("@leg", nLegajoID);
                        cmd.Parameters.AddWithValue("@today", today);
                        var last = cmd.ExecuteScalar();
                        return (last == null || last == DBNull.Value || last.ToString() == "S") ? "E" : "S";
                    }
                }
            }
        }

        internal static int SyncPending()
        {
            DataTable pending;
            // Pending rows are copied into a DataTable under the lock, and the lock is released
            // before any server call, so local enqueues are not blocked while the server is slow.
            lock (OfflineCache.SyncLock)
            {
                using (var conn = new SQLiteConnection(ConnectionString))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand("SELECT * FROM FichadaQueue WHERE lSincronizada = 0 ORDER BY dRegistro", conn))
                    {
                        pending = new DataTable();
                        using (var da = new SQLiteDataAdapter(cmd)) { da.Fill(pending); }
                    }
                }
            }
            if (pending.Rows.Count == 0) return 0;

            HuellaLog.Write("OFFLINE SYNC: " + pending.Rows.Count + " fichadas pendientes");
            var synced = 0;
            // Rows go out in dRegistro order, and a failure stops the loop instead of skipping the
            // row, so a later fichada never reaches the server before an earlier one.
            foreach (DataRow row in pending.Rows)
            {
                try
                {
                    // The queued entry/exit type is not set on the fichada; after Actualizar, the
                    // type the fichada holds is compared with the queued one below.
                    var fichada = new Acceso.Clases.Datos.RRHH.RRHHFichadas();
                    fichada.nLegajoID = Convert.ToInt32(row["nLegajoID"]);
                    fichada.sLegajoID = row["sNumeroLegajo"].ToString();
                    fichada.dRegistro = DateTime.Parse(row["dRegistro"].ToString());
                    fichada.sOrigen = row["sOrigen"].ToString();
                    fichada.nTerminalId = Convert.ToInt32(row["nTerminalID"]);
                    fichada.nSucursalID = Convert.ToInt32(row["nSucursalID"]);

                    if (fichada.Actualizar())
                    {
                        // If the fichada was modified locally, push the update to the server
                        var modificador = row.Table.Columns.Contains("sModificadoPor") ? row["sModificadoPor"] : null;
                        var mod = (modificador != null && modificador != DBNull.Value) ? modificador.ToString() : null;
                        var tipoNuevo = row["sEntraSale"].ToString();
                        // Only rows that carry a modifier, and whose queued type differs from the
                        // type the fichada holds after Actualizar, trigger the server update.
                        if (!string.IsNullOrEmpty(mod) && !string.IsNullOrEmpty(tipoNuevo) && tipoNuevo != fichada.sEntraSale)
                        {
                            try
                            {
                                var legajoServerId = Convert.ToInt32(row["nLegajoID"]);
                                var empresaId = Convert.ToInt32(row["nEmpresaID"]);
                                // The server row to correct is taken as the newest fichada for
                                // that legajo and company, ordered by dFechaHora and then
                                // nFichadaID.
                                var q = Global.Datos.SQLServer.EjecutarParaSoloLectura(
                                    "SELECT TOP 1 nFichadaID FROM DONEFichadas WHERE nLegajoID = " + legajoServerId + " AND nEmpresaID = " + empresaId + " ORDER BY dFechaHora DESC, nFichadaID DESC");
                                if (q.Rows.Count > 0 && q.Rows[0][0] != DBNull.Value)
                                {
                                    var nFichadaID = Convert.ToInt32(q.Rows[0][0]);
                                    var parms = new System.Data.SqlClient.SqlParameter[]
                                    {
                                        new System.Data.SqlClient.SqlParameter("@Tipo", SqlDbType.Char, 1) { Value = tipoNuevo },
                                        new System.Data.SqlClient.SqlParameter("@Modif", SqlDbType.VarChar, 100) { Value = mod },
                                        new System.Data.SqlClient.SqlParameter("@Id", SqlDbType.Int) { Value = nFichadaID }
                                    };
                                    Global.Datos.SQLServer.EjecutarSPInsertUpdateBool(
                                        "UPDATE DONEFichadas SET sTipo = @Tipo, sModificadoPor = @Modif, dModificadoAt = SYSUTCDATETIME() WHERE nFichadaID = @Id",
                                        parms, false);
                                    HuellaLog.Write("OFFLINE SYNC: correccion propagada nFichadaID=" + nFichadaID + " " + fichada.sEntraSale + "->" + tipoNuevo);
                                }
                            }
                            catch (Exception propEx) { HuellaLog.Write("OFFLINE SYNC: correccion propagacion fallo: " + propEx.Message); }
                        }

                        // A failed correction is only logged; the row is still marked synced, so
                        // the correction is not attempted again.
                        MarkSynced(Convert.ToInt32(row["nFichadaLocalID"]));
                        synced++;
                        HuellaLog.Write("OFFLINE SYNC: OK localId=" + row["nFichadaLocalID"] + " legajo=" + row["sNumeroLegajo"] + " SP=" + fichada.sEntraSale);
                    }
                    else
                    {
                        HuellaLog.Write("OFFLINE SYNC: fallo en localId=" + row["nFichadaLocalID"] + ", deteniendo sync");
                        break;
                    }
                }
                catch (Exception ex)
                {
                    HuellaLog.Write("OFFLINE SYNC ERROR localId=" + row["nFichadaLocalID"] + ": " + ex.Message);
                    // As when Actualizar returns false, the loop stops and this row and the
                    // remaining ones stay unsynced, in their order, for the next pass.
                    break;
                }
            }
            HuellaLog.Write("OFFLINE SYNC: completado, synced=" + synced + "/" + pending.Rows.Count);
            return synced;
        }

        /// <summary>
        /// Any error returns 0, so 0 means either an empty queue or an unreadable cache.
        /// </summary>
        internal static int GetPendingCount()
        {
            lock (OfflineCache.SyncLock)
            {
                try
                {
                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        using (var cmd = new SQLiteCommand("SELECT COUNT(*) FROM FichadaQueue WHERE lSincronizada = 0", conn))
                        {
                            return Convert.ToInt32(cmd.ExecuteScalar());
                        }
                    }
                }
                catch { return 0; }
            }
        }

        /// <summary>
        /// Takes the lock itself, since SyncPending calls it after releasing its own hold on
        /// SyncLock. It runs once per row as soon as that row is accepted, so rows already sent
        /// stay marked even when a later row stops the loop.
        /// </summary>
        private static void MarkSynced(int localId)
        {
            lock (OfflineCache.SyncLock)
            {
                using (var conn = new SQLiteConnection(ConnectionString))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand("UPDATE FichadaQueue SET lSincronizada = 1, dSincronizadaAt = @now WHERE nFichadaLocalID = @id", conn))
                    {
                        cmd.Parameters.AddWithValue("@id", localId);
                        cmd.Parameters.AddWithValue("@now", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
