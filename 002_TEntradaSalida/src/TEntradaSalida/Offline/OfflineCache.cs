/*
 * Keeps a local SQLite copy of active employee records (legajos), PIN hashes, fingerprint
 * templates, per-branch permissions, terminals and a few system variables, so that lookups can run
 * against cache.db instead of SQL Server. EnsureDatabase must run first: it stores the file path
 * that every later connection string is built from, creates the file if needed, drops an old
 * LegajoSucursales layout and creates any missing tables. RefreshAll then reads each table from
 * SQL Server for the current EmpresaId and replaces the local rows inside one SQLite transaction,
 * ending by writing LastRefresh into CacheMeta. The lookup, permission and count methods each open
 * their own short-lived connection while holding the same static lock, so all access through this
 * class is serialized within the process. FichadaQueue is created here, but no method in this
 * class reads or writes it.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Acceso.uAreu;

namespace TEntradaSalida.Offline
{
    /// <summary>
    /// Gestiona la base SQLite local (cache.db) para modo offline.
    /// Contiene copias de Legajos, Pines, Huellas para autenticacion local.
    /// </summary>
    internal static class OfflineCache
    {
        /// <summary>
        /// Set only by EnsureDatabase. Every connection string built here reads it, so no other
        /// method can reach the database until EnsureDatabase has run.
        /// </summary>
        private static string _dbPath;
        /// <summary>
        /// Single process-wide lock. Every method that opens a connection takes it, so a refresh
        /// and a lookup never run at the same time.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Exposes the same lock object, so code outside this class can serialize its own work on
        /// cache.db with the methods here.
        /// </summary>
        internal static object SyncLock { get { return _lock; } }

        internal static string DbConnectionString
        {
            // Rebuilt on every read from the current _dbPath. Version=3 selects the SQLite 3
            // format, and Journal Mode=WAL turns on write-ahead logging for every connection
            // opened with it.
            get { return "Data Source=" + _dbPath + ";Version=3;Journal Mode=WAL;"; }
        }

        /// <summary>
        /// Private alias used throughout the class, so that every connection made here shares the
        /// exact same settings.
        /// </summary>
        private static string ConnectionString { get { return DbConnectionString; } }

        // ========================================================
        // INICIALIZACION
        // ========================================================

        /// <summary>Verifica que cache.db exista y tenga el schema correcto. Si no existe, lo crea.</summary>
        internal static void EnsureDatabase(string dbPath)
        {
            // The path is stored before anything else because the connection string below depends
            // on it. Calling again with a different path moves every later call to the new file.
            _dbPath = dbPath;

            if (!File.Exists(_dbPath))
            {
                // CreateFile only makes an empty database file. The tables are added by
                // CreateSchema in the block below.
                SQLiteConnection.CreateFile(_dbPath);
                HuellaLog.Write("OFFLINE: cache.db creado en " + _dbPath);
            }

            // The lock is held across migration and creation, so no lookup in this class can query
            // a half-built schema.
            lock (_lock)
            {
                using (var conn = new SQLiteConnection(ConnectionString))
                {
                    conn.Open();
                    // Migration has to run before CreateSchema. A table dropped here is recreated
                    // with the current columns by CREATE TABLE IF NOT EXISTS within the same call.
                    MigrateSchemaIfNeeded(conn);
                    CreateSchema(conn);
                }
            }
            HuellaLog.Write("OFFLINE: schema verificado");
        }

        /// <summary>
        /// Detecta schema viejo en LegajoSucursales y lo recrea.
        /// Safe: el RefreshAll siguiente repobla la tabla desde SQL Server.
        /// </summary>
        private static void MigrateSchemaIfNeeded(SQLiteConnection conn)
        {
            // Any error during migration is only logged. Schema creation continues either way, and
            // the old table stays if the drop did not happen.
            try
            {
                using (var cmd = new SQLiteCommand(
                    "SELECT COUNT(*) FROM pragma_table_info('LegajoSucursales') WHERE name = 'PermiteHuella'", conn))
                {
                    // Si tiene columna PermiteHuella (vieja), es schema incorrecto -> drop y recrear
                    if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                    {
                        HuellaLog.Write("OFFLINE: detectado schema viejo en LegajoSucursales, recreando tabla");
                        // Dropping the table discards its rows. Permission lookups see no rows,
                        // which CheckPermission treats as allowed, until the next RefreshAll fills
                        // the table again.
                        using (var cmd2 = new SQLiteCommand("DROP TABLE IF EXISTS LegajoSucursales", conn))
                            cmd2.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) { HuellaLog.Write("OFFLINE MIGRATE: " + ex.Message); }
        }

        private static void CreateSchema(SQLiteConnection conn)
        {
            // Every statement uses IF NOT EXISTS, so running this on an existing file leaves its
            // tables and data untouched. It does not add columns to a table that already exists;
            // only the two ALTER statements below do that.
            string[] sql = new string[]
            {
                @"CREATE TABLE IF NOT EXISTS Legajos (
                    nLegajoID INTEGER PRIMARY KEY,
                    sNumeroLegajo TEXT NOT NULL,
                    sApellido TEXT,
                    sNombre TEXT,
                    sQrToken TEXT,
                    nEmpresaID INTEGER
                )",
                @"CREATE TABLE IF NOT EXISTS LegajoPines (
                    nLegajoID INTEGER PRIMARY KEY,
                    sPinHash TEXT,
                    sPinSalt TEXT,
                    lPinMustChange INTEGER DEFAULT 0,
                    dPinChangedAt TEXT
                )",
                @"CREATE TABLE IF NOT EXISTS LegajoHuellas (
                    nLegajoID INTEGER,
                    nDedoID INTEGER,
                    bHuella BLOB,
                    nFingerMask INTEGER,
                    PRIMARY KEY (nLegajoID, nDedoID)
                )",
                @"CREATE TABLE IF NOT EXISTS LegajoSucursales (
                    nLegajoID INTEGER,
                    nSucursalID INTEGER,
                    lPermiteHuella INTEGER DEFAULT 1,
                    lPermitePin INTEGER DEFAULT 1,
                    lPermiteQr INTEGER DEFAULT 1,
                    PRIMARY KEY (nLegajoID, nSucursalID)
                )",
                @"CREATE TABLE IF NOT EXISTS Terminales (
                    nTerminalID INTEGER PRIMARY KEY,
                    sDescripcion TEXT,
                    nSucursalID INTEGER
                )",
                @"CREATE TABLE IF NOT EXISTS VariablesSistema (
                    sClave TEXT PRIMARY KEY,
                    sValor TEXT
                )",
                @"CREATE TABLE IF NOT EXISTS FichadaQueue (
                    nFichadaLocalID INTEGER PRIMARY KEY AUTOINCREMENT,
                    nLegajoID INTEGER NOT NULL,
                    sNumeroLegajo TEXT,
                    sLegajoNombre TEXT,
                    dRegistro TEXT NOT NULL,
                    sOrigen TEXT,
                    nTerminalID INTEGER,
                    nSucursalID INTEGER,
                    nEmpresaID INTEGER,
                    sEntraSale TEXT,
                    lSincronizada INTEGER DEFAULT 0,
                    dSincronizadaAt TEXT
                )",
                @"CREATE TABLE IF NOT EXISTS CacheMeta (
                    sKey TEXT PRIMARY KEY,
                    sValue TEXT
                )"
            };
            // No explicit transaction wraps these statements, so each CREATE commits on its own.
            foreach (string s in sql)
                using (var cmd = new SQLiteCommand(s, conn)) cmd.ExecuteNonQuery();

            // Migracion: agregar columnas rastro si no existen
            try { using (var cmd = new SQLiteCommand(@"ALTER TABLE FichadaQueue ADD COLUMN sModificadoPor TEXT", conn)) cmd.ExecuteNonQuery(); } catch { }
            // This ALTER, like the one above it, fails with a duplicate-column error once the
            // column exists. The empty catch turns that into a no-op, so both statements can run
            // on every startup.
            try { using (var cmd = new SQLiteCommand(@"ALTER TABLE FichadaQueue ADD COLUMN dModificadoAt TEXT", conn)) cmd.ExecuteNonQuery(); } catch { }
        }

        // ========================================================
        // REFRESH: descarga datos desde SQL Server a SQLite local
        // ========================================================

        /// <summary>Refrescar cache desde SQL Server. Grupo 1: resiliente a columnas faltantes.</summary>
        internal static void RefreshAll()
        {
            // The outer catch logs any failure, including SQL Server errors, and swallows it.
            // Callers never get an exception; they can only tell that a refresh worked from a
            // newer LastRefresh value.
            try
            {
                // The company id is read once, and every server query below is filtered by it.
                int empresaId = Global.Datos.TenantContext.EmpresaId;
                HuellaLog.Write("OFFLINE REFRESH: iniciando para EmpresaId=" + empresaId);

                // The lock stays held for the whole refresh, including the SQL Server round trips.
                // Lookups made during that time wait until it finishes.
                lock (_lock)
                {
                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        // A single transaction covers all seven tables. The deletes and inserts
                        // become visible together, and if any step throws, every table keeps the
                        // contents it had before.
                        using (var tran = conn.BeginTransaction())
                        {
                            try
                            {
                                RefreshLegajos(conn, empresaId);
                                RefreshPines(conn, empresaId);
                                RefreshHuellas(conn, empresaId);
                                RefreshLegajoSucursales(conn, empresaId);
                                RefreshTerminales(conn, empresaId);
                                RefreshVariables(conn, empresaId);
                                RefreshEmpresaConfig(conn, empresaId);

                                // Written inside the transaction, so LastRefresh only changes when
                                // every table was replaced. The "o" round-trip format is what
                                // GetLastRefresh parses back.
                                SetMeta(conn, "LastRefresh", DateTime.Now.ToString("o"));
                                tran.Commit();
                                HuellaLog.Write("OFFLINE REFRESH: completado OK");
                            }
                            catch
                            {
                                // Rolls back the partial deletes and inserts, then rethrows so the
                                // outer catch writes the error to the log.
                                tran.Rollback();
                                throw;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HuellaLog.Write("OFFLINE REFRESH ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies only active rows (lActiva = 1) of the current company. An empty result leaves
        /// Legajos empty, which makes HasCachedData return false.
        /// </summary>
        private static void RefreshLegajos(SQLiteConnection conn, int empresaId)
        {
            // SELECT simple compatible con todos los schema (no usa columnas nuevas)
            var dt = Global.Datos.SQLServer.EjecutarParaSoloLectura(
                "SELECT nLegajoID, sNumeroLegajo, sApellido, sNombre, sQrToken, nEmpresaID " +
                "FROM DONELegajos WHERE nEmpresaID = " + empresaId + " AND lActiva = 1");
            // Full replacement: rows removed or deactivated on the server disappear from the cache
            // on the next refresh.
            Exec(conn, "DELETE FROM Legajos");
            foreach (DataRow r in dt.Rows)
            {
                // A new parameterized command is built for each row. All inserts run on the
                // connection that holds the open transaction.
                using (var cmd = new SQLiteCommand(
                    "INSERT INTO Legajos (nLegajoID, sNumeroLegajo, sApellido, sNombre, sQrToken, nEmpresaID) VALUES (@id, @num, @ap, @nom, @qr, @emp)", conn))
                {
                    cmd.Parameters.AddWithValue("@id", r["nLegajoID"]);
                    cmd.Parameters.AddWithValue("@num", r["sNumeroLegajo"]);
                    cmd.Parameters.AddWithValue("@ap", r["sApellido"]);
                    cmd.Parameters.AddWithValue("@nom", r["sNombre"]);
                    cmd.Parameters.AddWithValue("@qr", r["sQrToken"] == DBNull.Value ? DBNull.Value : r["sQrToken"]);
                    cmd.Parameters.AddWithValue("@emp", r["nEmpresaID"]);
                    cmd.ExecuteNonQuery();
                }
            }
            HuellaLog.Write("OFFLINE REFRESH: Legajos=" + dt.Rows.Count);
        }

        private static void RefreshPines(SQLiteConnection conn, int empresaId)
        {
            // The join with DONELegajos limits PINs to active employees of this company, the same
            // set that RefreshLegajos copies.
            var dt = Global.Datos.SQLServer.EjecutarParaSoloLectura(
                "SELECT p.nLegajoID, p.sPinHash, p.sPinSalt, p.lPinMustChange, p.dPinChangedAt " +
                "FROM DONELegajoPines p INNER JOIN DONELegajos l ON p.nLegajoID = l.nLegajoID " +
                "WHERE l.nEmpresaID = " + empresaId + " AND l.lActiva = 1");
            Exec(conn, "DELETE FROM LegajoPines");
            foreach (DataRow r in dt.Rows)
            {
                using (var cmd = new SQLiteCommand(
                    "INSERT INTO LegajoPines (nLegajoID, sPinHash, sPinSalt, lPinMustChange, dPinChangedAt) VALUES (@id, @hash, @salt, @must, @changed)", conn))
                {
                    cmd.Parameters.AddWithValue("@id", r["nLegajoID"]);
                    cmd.Parameters.AddWithValue("@hash", r["sPinHash"]);
                    cmd.Parameters.AddWithValue("@salt", r["sPinSalt"]);
                    cmd.Parameters.AddWithValue("@must", r["lPinMustChange"]);
                    // A non-null change date is stored as the text returned by ToString() on the
                    // server value. NULL stays NULL.
                    cmd.Parameters.AddWithValue("@changed", r["dPinChangedAt"] != DBNull.Value ? r["dPinChangedAt"].ToString() : (object)DBNull.Value);
                    cmd.ExecuteNonQuery();
                }
            }
            HuellaLog.Write("OFFLINE REFRESH: Pines=" + dt.Rows.Count);
        }

        private static void RefreshHuellas(SQLiteConnection conn, int empresaId)
        {
            // Fingerprint templates for active employees of this company. Each (nLegajoID,
            // nDedoID) pair is the local primary key, so one template is kept per finger.
            var dt = Global.Datos.SQLServer.EjecutarParaSoloLectura(
                "SELECT lh.nLegajoID, lh.nDedoID, lh.bHuella, lh.nFingerMask " +
                "FROM DONELegajoHuellas lh INNER JOIN DONELegajos l ON lh.nLegajoID = l.nLegajoID " +
                "WHERE l.nEmpresaID = " + empresaId + " AND l.lActiva = 1");
            Exec(conn, "DELETE FROM LegajoHuellas");
            foreach (DataRow r in dt.Rows)
            {
                using (var cmd = new SQLiteCommand(
                    "INSERT INTO LegajoHuellas (nLegajoID, nDedoID, bHuella, nFingerMask) VALUES (@id, @dedo, @huella, @mask)", conn))
                {
                    cmd.Parameters.AddWithValue("@id", r["nLegajoID"]);
                    cmd.Parameters.AddWithValue("@dedo", r["nDedoID"]);
                    // The type is set to Binary explicitly so the template bytes are stored as a
                    // BLOB.
                    cmd.Parameters.Add("@huella", DbType.Binary).Value = r["bHuella"];
                    cmd.Parameters.AddWithValue("@mask", r["nFingerMask"]);
                    cmd.ExecuteNonQuery();
                }
            }
            HuellaLog.Write("OFFLINE REFRESH: Huellas=" + dt.Rows.Count);
        }

        private static void RefreshLegajoSucursales(SQLiteConnection conn, int empresaId)
        {
            // Grupo 1: verificar si columnas de permisos existen
            bool hasPermisos = false;
            // Asks SQL Server whether DONELegajoSucursales has an lPermiteHuella column. Only that
            // one column is checked; when it exists, lPermitePin and lPermiteQr are selected as
            // well.
            var cols = Global.Datos.SQLServer.EjecutarParaSoloLectura(
                "SELECT COUNT(*) AS cnt FROM sys.columns WHERE object_id = OBJECT_ID('DONELegajoSucursales') AND name = 'lPermiteHuella'");
            // The COUNT query returns one row; a cnt above 0 selects the richer query below.
            if (cols.Rows.Count > 0 && Convert.ToInt32(cols.Rows[0]["cnt"]) > 0) hasPermisos = true;

            DataTable dt = Global.Datos.SQLServer.EjecutarParaSoloLectura(
                hasPermisos
                    ? "SELECT ls.nLegajoID, ls.nSucursalID, ls.lPermiteHuella, ls.lPermitePin, ls.lPermiteQr " +
                      "FROM DONELegajoSucursales ls INNER JOIN DONELegajos l ON ls.nLegajoID = l.nLegajoID " +
                      "WHERE l.nEmpresaID = " + empresaId + " AND l.lActiva = 1"
                    : "SELECT ls.nLegajoID, ls.nSucursalID " +
                      "FROM DONELegajoSucursales ls INNER JOIN DONELegajos l ON ls.nLegajoID = l.nLegajoID " +
                      "WHERE l.nEmpresaID = " + empresaId + " AND l.lActiva = 1");

            // Cleared and refilled like the other tables, so the cache always follows the server's
            // current branch assignments.
            Exec(conn, "DELETE FROM LegajoSucursales");
            foreach (DataRow r in dt.Rows)
            {
                using (var cmd = new SQLiteCommand(
                    "INSERT INTO LegajoSucursales (nLegajoID, nSucursalID, lPermiteHuella, lPermitePin, lPermiteQr) VALUES (@leg, @suc, @h, @p, @q)", conn))
                {
                    cmd.Parameters.AddWithValue("@leg", r["nLegajoID"]);
                    cmd.Parameters.AddWithValue("@suc", r["nSucursalID"]);
                    // When the server lacks the permission columns, each method is stored as 1
                    // (allowed), which matches the local column defaults.
                    cmd.Parameters.AddWithValue("@h", hasPermisos ? r["lPermiteHuella"] : 1);
                    cmd.Parameters.AddWithValue("@p", hasPermisos ? r["lPermitePin"] : 1);
                    cmd.Parameters.AddWithValue("@q", hasPermisos ? r["lPermiteQr"] : 1);
                    cmd.ExecuteNonQuery();
                }
            }
            HuellaLog.Write("OFFLINE REFRESH: LegajoSucursales=" + dt.Rows.Count + " (permisos=" + hasPermisos + ")");
        }

        private static void RefreshTerminales(SQLiteConnection conn, int empresaId)
        {
            // Terminals are filtered only by company, with no active flag.
            var dt = Global.Datos.SQLServer.EjecutarParaSoloLectura(
                "SELECT nTerminalID, sDescripcion, nSucursalID FROM DONETerminales WHERE nEmpresaID = " + empresaId);
            Exec(conn, "DELETE FROM Terminales");
            foreach (DataRow r in dt.Rows)
            {
                using (var cmd = new SQLiteCommand(
                    "INSERT INTO Terminales (nTerminalID, sDescripcion, nSucursalID) VALUES (@id, @desc, @suc)", conn))
                {
                    cmd.Parameters.AddWithValue("@id", r["nTerminalID"]);
                    cmd.Parameters.AddWithValue("@desc", r["sDescripcion"]);
                    // A NULL branch is stored as 0, the value CheckPermission treats as no branch
                    // and therefore always allows.
                    cmd.Parameters.AddWithValue("@suc", r["nSucursalID"] == DBNull.Value ? (object)0 : r["nSucursalID"]);
                    cmd.ExecuteNonQuery();
                }
            }
            HuellaLog.Write("OFFLINE REFRESH: Terminales=" + dt.Rows.Count);
        }

        private static void RefreshVariables(SQLiteConnection conn, int empresaId)
        {
            // Only these three keys are copied. Any other variable is absent from the local
            // VariablesSistema table.
            var dt = Global.Datos.SQLServer.EjecutarParaSoloLectura(
                "SELECT sClave, sValor FROM DONEVariablesSistema WHERE nEmpresaID = " + empresaId +
                " AND sClave IN ('FichadaModoPIN','FichadaModoDemo','PinExpiraDias')");
            Exec(conn, "DELETE FROM VariablesSistema");
            foreach (DataRow r in dt.Rows)
            {
                using (var cmd = new SQLiteCommand(
                    "INSERT INTO VariablesSistema (sClave, sValor) VALUES (@k, @v)", conn))
                {
                    cmd.Parameters.AddWithValue("@k", r["sClave"]);
                    cmd.Parameters.AddWithValue("@v", r["sValor"]);
                    cmd.ExecuteNonQuery();
                }
            }
            HuellaLog.Write("OFFLINE REFRESH: Variables=" + dt.Rows.Count);
        }

        /// <summary>Refresca segundos de corrección E/S desde DONEEmpresas a CacheMeta.</summary>
        private static void RefreshEmpresaConfig(SQLiteConnection conn, int empresaId)
        {
            // Stored in CacheMeta, not in its own table. If the company row is missing or the
            // value is NULL, SetMeta is skipped and the previous SegundosCorreccionES value stays,
            // because CacheMeta is never cleared.
            var dt = Global.Datos.SQLServer.EjecutarParaSoloLectura(
                "SELECT nSegundosCorreccionES FROM DONEEmpresas WHERE nEmpresaID = " + empresaId);
            if (dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
            {
                // The value is converted to an integer before being stored as text; for example a
                // server value of 30 is stored as "30". A value that cannot be converted throws,
                // which rolls back the whole refresh.
                SetMeta(conn, "SegundosCorreccionES", Convert.ToInt32(dt.Rows[0][0]).ToString());
                HuellaLog.Write("OFFLINE REFRESH: SegundosCorreccionES=" + dt.Rows[0][0]);
            }
        }

        // ========================================================
        // CONSULTAS LOCALES (para modo offline)
        // ========================================================

        /// <summary>Buscar legajo por numero de legajo. Retorna fila o null.</summary>
        internal static DataRow FindLegajoByNumero(string sNumeroLegajo)
        {
            // Each lookup holds the lock only while it opens its own connection and runs a single
            // query.
            lock (_lock)
            {
                using (var conn = new SQLiteConnection(ConnectionString))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand(
                        "SELECT nLegajoID, sNumeroLegajo, sApellido || ', ' || sNombre AS sLegajoNombre FROM Legajos WHERE sNumeroLegajo = @num LIMIT 1", conn))
                    {
                        cmd.Parameters.AddWithValue("@num", sNumeroLegajo);
                        var dt = new DataTable();
                        // Fill copies the results into an in-memory DataTable, so the returned row
                        // can still be read after the connection is disposed.
                        using (var da = new SQLiteDataAdapter(cmd)) da.Fill(dt);
                        return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                    }
                }
            }
        }

        /// <summary>Buscar PIN por LegajoID. Retorna fila o null.</summary>
        internal static DataRow FindPinByLegajoId(int nLegajoID)
        {
            lock (_lock)
            {
                using (var conn = new SQLiteConnection(ConnectionString))
                {
                    conn.Open();
                    // nLegajoID is the primary key of LegajoPines, so this returns at most one
                    // row.
                    using (var cmd = new SQLiteCommand(
                        "SELECT sPinHash, sPinSalt, lPinMustChange, dPinChangedAt FROM LegajoPines WHERE nLegajoID = @id", conn))
                    {
                        cmd.Parameters.AddWithValue("@id", nLegajoID);
                        var dt = new DataTable();
                        using (var da = new SQLiteDataAdapter(cmd)) da.Fill(dt);
                        return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                    }
                }
            }
        }

        /// <summary>Buscar legajo por QR token. Retorna fila o null.</summary>
        internal static DataRow FindLegajoByQrToken(string qrToken)
        {
            lock (_lock)
            {
                using (var conn = new SQLiteConnection(ConnectionString))
                {
                    conn.Open();
                    // Both sides are normalized the same way: dashes removed and uppercase. For
                    // example "ab-12-cd" becomes "AB12CD" and matches a stored "AB-12-CD". A null
                    // qrToken throws here, and rows whose sQrToken is NULL never match.
                    string token = qrToken.Replace("-", "").ToUpperInvariant();
                    using (var cmd = new SQLiteCommand(
                        "SELECT nLegajoID, sNumeroLegajo, sApellido || ', ' || sNombre AS sLegajoNombre FROM Legajos WHERE UPPER(REPLACE(sQrToken, '-', '')) = @token LIMIT 1", conn))
                    {
                        cmd.Parameters.AddWithValue("@token", token);
                        var dt = new DataTable();
                        using (var da = new SQLiteDataAdapter(cmd)) da.Fill(dt);
                        return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                    }
                }
            }
        }

        /// <summary>Cargar TODAS las huellas del cache como DataTable para verificacion 1:N.</summary>
        internal static DataTable GetAllHuellas()
        {
            lock (_lock)
            {
                using (var conn = new SQLiteConnection(ConnectionString))
                {
                    conn.Open();
                    // The aliases sLegajoID, nDedo and iHuella rename the cached columns, and code
                    // reading this table must use those names. The inner join leaves out
                    // fingerprints whose legajo is not in the Legajos table.
                    using (var cmd = new SQLiteCommand(
                        "SELECT h.nLegajoID, l.sNumeroLegajo AS sLegajoID, h.nDedoID AS nDedo, h.bHuella AS iHuella, h.nFingerMask, l.sApellido || ', ' || l.sNombre AS sLegajoNombre " +
                        "FROM LegajoHuellas h INNER JOIN Legajos l ON h.nLegajoID = l.nLegajoID", conn))
                    {
                        var dt = new DataTable();
                        using (var da = new SQLiteDataAdapter(cmd)) da.Fill(dt);
                        return dt;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when a row exists for this employee and branch and its flag for the
        /// given origin is 0. For example "pin" with lPermitePin = 0 is uppercased to "PIN" and
        /// returns false. A non-positive branch, a missing row, an empty origin or an unknown
        /// origin all return true.
        /// </summary>
        internal static bool CheckPermission(int nLegajoID, int nSucursalID, string sOrigen)
        {
            if (nSucursalID <= 0) return true;
            lock (_lock)
            {
                using (var conn = new SQLiteConnection(ConnectionString))
                {
                    conn.Open();
                    using (var cmd = new SQLiteCommand(
                        "SELECT lPermiteHuella, lPermitePin, lPermiteQr FROM LegajoSucursales WHERE nLegajoID = @leg AND nSucursalID = @suc", conn))
                    {
                        cmd.Parameters.AddWithValue("@leg", nLegajoID);
                        cmd.Parameters.AddWithValue("@suc", nSucursalID);
                        using (var r = cmd.ExecuteReader())
                        {
                            // No assignment row for this employee and branch means access is
                            // allowed, not denied.
                            if (!r.Read()) return true;
                            if (string.IsNullOrEmpty(sOrigen)) return true;
                            switch (sOrigen.ToUpperInvariant())
                            {
                                // SQLite integers come back as numbers, and Convert.ToBoolean
                                // treats any nonzero value as true.
                                case "HUELLA": return Convert.ToBoolean(r["lPermiteHuella"]);
                                case "PIN": return Convert.ToBoolean(r["lPermitePin"]);
                                case "QR": return Convert.ToBoolean(r["lPermiteQr"]);
                                default: return true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Fecha del ultimo refresh del cache, o null si no hay.</summary>
        internal static DateTime? GetLastRefresh()
        {
            // Any failure, such as a missing table or a value that cannot be parsed, is caught
            // below and ends in a null return, the same result as a cache that was never
            // refreshed.
            lock (_lock)
            {
                try
                {
                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        using (var cmd = new SQLiteCommand("SELECT sValue FROM CacheMeta WHERE sKey = 'LastRefresh'", conn))
                        {
                            var val = cmd.ExecuteScalar();
                            if (val != null && val != DBNull.Value) return DateTime.Parse(val.ToString());
                        }
                    }
                }
                catch { }
                return null;
            }
        }

        /// <summary>Verificar si hay datos cargados en SQLite.</summary>
        internal static bool HasCachedData()
        {
            // Any error, for example before the schema exists, returns false instead of throwing.
            lock (_lock)
            {
                try
                {
                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        using (var cmd = new SQLiteCommand("SELECT COUNT(*) FROM Legajos", conn))
                            return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                    }
                }
                catch { return false; }
            }
        }

        /// <summary>Cantidad de legajos en cache.</summary>
        internal static int GetCachedLegajosCount()
        {
            // Returns 0 on any error, so the caller cannot tell an empty cache from an unreadable
            // one.
            lock (_lock)
            {
                try
                {
                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        using (var cmd = new SQLiteCommand("SELECT COUNT(*) FROM Legajos", conn))
                            return Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
                catch { return 0; }
            }
        }

        // ========================================================
        // HELPERS
        // ========================================================

        private static void Exec(SQLiteConnection conn, string sql)
        {
            // Runs on the caller's connection. Inside RefreshAll it becomes part of that
            // connection's open transaction, so the deletes roll back along with the inserts.
            using (var cmd = new SQLiteCommand(sql, conn)) cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// INSERT OR REPLACE keeps exactly one row per key, since sKey is the primary key. This
        /// helper takes no lock; RefreshAll calls it while already holding _lock.
        /// </summary>
        private static void SetMeta(SQLiteConnection conn, string key, string value)
        {
            using (var cmd = new SQLiteCommand(
                "INSERT OR REPLACE INTO CacheMeta (sKey, sValue) VALUES (@k, @v)", conn))
            {
                cmd.Parameters.AddWithValue("@k", key);
                cmd.Parameters.AddWithValue("@v", value);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Leer un valor de CacheMeta (Key-Value local).</summary>
        internal static string GetMetaValue(string key)
        {
            lock (_lock)
            {
                try
                {
                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        using (var cmd = new SQLiteCommand("SELECT sValue FROM CacheMeta WHERE sKey = @k", conn))
                        {
                            cmd.Parameters.AddWithValue("@k", key);
                            // ExecuteScalar returns null when the key has no row, and ?. passes
                            // that null through, so a missing key and a failure (caught below)
                            // give the same null result.
                            return cmd.ExecuteScalar()?.ToString();
                        }
                    }
                }
                catch { return null; }
            }
        }

    }
}
