/*
 * Exercises the punch clock. It covers online punches through RRHHFichadas, PIN and QR checks and
 * PIN changes through the static helpers on FrmFichar and FrmPIN, fingerprint identification, and
 * the offline cache and queue. Each class gets its own folder from StandInDatabase. Writing a file
 * named sqlserver-standin.db.down there makes SQLServer calls fail until it is deleted, which is
 * how these tests take the server away. Results are checked by reading DONEFichadas and
 * DONELegajoPines through SQLServer directly. EmergencyModeTests fills its offline cache from the
 * server in the constructor, and queued punches reach the server only when SyncPending runs.
 */
using System;
using System.Data;
using System.IO;
using Acceso;
using Acceso.Clases.Datos.RRHH;
using Global.Datos;
using TEntradaSalida.Offline;
using Xunit;

namespace Tests
{
    public class FichadorTests : StandInDatabase
    {
        /// <summary>
        /// Rows come back ordered by nFichadaID, so a row index follows ID order.
        /// </summary>
        private static DataTable Fichadas(int legajo) => SQLServer.Ejecutar(
            "SELECT sTipo, sOrigen, nTerminalID, nSucursalID, sModificadoPor FROM DONEFichadas WHERE nLegajoID = " + legajo + " ORDER BY nFichadaID");

        private static RRHHFichadas Fichar(int legajo, DateTime cuando, string origen = "PIN")
        {
            var f = new RRHHFichadas { nLegajoID = legajo, sLegajoID = "100" + legajo, dRegistro = cuando, sOrigen = origen, nTerminalId = 1, nSucursalID = 1 };
            Assert.True(f.Actualizar());
            return f;
        }

        [Fact]
        public void PunchesAlternateWithinTheDayAndForbiddenOriginsAreDenied()
        {
            // 08:00 gives E and 17:00 the same day gives S. At 08:00 the next day it is E again,
            // so the alternation restarts each day.
            var hoy = DateTime.Today.AddHours(8);
            Assert.Equal("E", Fichar(1, hoy).sEntraSale);
            Assert.Equal("S", Fichar(1, hoy.AddHours(9), "QR").sEntraSale);
            Assert.Equal("E", Fichar(1, hoy.AddDays(1)).sEntraSale);
            var fichadas = Fichadas(1);
            Assert.Equal(3, fichadas.Rows.Count);
            Assert.Equal("QR", fichadas.Rows[1]["sOrigen"]);
            Assert.Equal(1, Convert.ToInt32(fichadas.Rows[1]["nSucursalID"]));

            // Legajo 2 is denied for PIN and no row is written. The same instant with HUELLA is
            // accepted as E, so the allowed origins are set per legajo.
            Assert.Equal("DENEGADO", Fichar(2, hoy).sEntraSale);
            Assert.Empty(Fichadas(2).Rows);
            Assert.Equal("E", Fichar(2, hoy, "HUELLA").sEntraSale);
        }

        [Fact]
        public void ACorrectedPunchChangesItsTypeAndTheNextFollowsIt()
        {
            var f = Fichar(1, DateTime.Now.AddMinutes(-1));
            Assert.True(f.CorregirTipo("S", "1001"));
            Assert.Equal("S", Fichadas(1).Rows[0]["sTipo"]);
            Assert.Equal("1001", Fichadas(1).Rows[0]["sModificadoPor"]);
            Assert.Equal("E", Fichar(1, DateTime.Now).sEntraSale);
        }

        [Fact]
        public void ServerFailureIsReportedAndTheConnectionCheckFollowsTheServer()
        {
            Assert.True(SQLServer.ChequearConexion());
            // A query succeeds before the marker appears, yet the check then turns false, so its
            // result follows the server's present state, not an earlier success.
            SQLServer.Ejecutar("SELECT 1");
            var marker = Path.Combine(Folder, "sqlserver-standin.db.down");
            File.WriteAllText(marker, "");
            Assert.False(SQLServer.ChequearConexion());
            // With the server down, a punch reports failure by returning false.
            Assert.False(new RRHHFichadas { nLegajoID = 1, dRegistro = DateTime.Now, sOrigen = "PIN" }.Actualizar());
            File.Delete(marker);
            Assert.True(SQLServer.ChequearConexion());
        }

        [Fact]
        public void OnlinePinIsCheckedByTheOfflineRule()
        {
            // A null result means the PIN was accepted; failures return message keys. The out
            // values carry the ID and the name in "surname, given name" form.
            Assert.Null(FrmFichar.VerificarPin("1001", "1234", out var id, out var nombre));
            Assert.Equal(1, id);
            Assert.Equal("Gomez, Ana", nombre);
            Assert.Equal("legajo.pin_incorrecto", FrmFichar.VerificarPin("1001", "9999", out id, out nombre));
            // 1004 and 1005 give their correct PINs but are still refused, one because a change is
            // required and one because the PIN has expired.
            Assert.Equal("legajo.admin_requiere_cambio", FrmFichar.VerificarPin("1004", "1111", out id, out nombre));
            Assert.Equal("legajo.pin_expirado_cambiar", FrmFichar.VerificarPin("1005", "2222", out id, out nombre));
            // 1003 is unknown here, and so is 2001, which the company search in FendeLiaTests also
            // does not find.
            Assert.Equal("legajo.no_encontrado", FrmFichar.VerificarPin("1003", "1234", out id, out nombre));
            Assert.Equal("legajo.no_encontrado", FrmFichar.VerificarPin("2001", "1234", out id, out nombre));
            // Removing legajo 2's PIN rows yields sin_pin, a result distinct from not found.
            SQLServer.EjecutarSPInsertUpdateBool("DELETE FROM DONELegajoPines WHERE nLegajoID = 2", null, false);
            Assert.Equal("legajo.sin_pin", FrmFichar.VerificarPin("1002", "5678", out id, out nombre));
        }

        [Fact]
        public void ANewPinIsStoredByThePunchRule()
        {
            // CambiarPin works from the legajo number with the current, new and repeated PIN.
            // After it succeeds, the old PIN is refused.
            Assert.Null(FrmPIN.CambiarPin("1005", "2222", "4321", "4321"));
            Assert.Null(FrmFichar.VerificarPin("1005", "4321", out var id, out var nombre));
            Assert.Equal("legajo.pin_incorrecto", FrmFichar.VerificarPin("1005", "2222", out id, out nombre));
            Assert.Null(FrmPIN.Guardar(4, "1111", "98765", "98765", false));
            Assert.Null(FrmFichar.VerificarPin("1004", "98765", out id, out nombre));
            // Even a sin_pin refusal fills id, and Guardar then uses it with a null current PIN to
            // store a first PIN.
            Assert.Equal("legajo.sin_pin", FrmFichar.VerificarPin("1006", "1357", out id, out nombre));
            Assert.Null(FrmPIN.Guardar(id, null, "1357", "1357", false));
            Assert.Null(FrmFichar.VerificarPin("1006", "1357", out id, out nombre));
        }

        [Fact]
        public void APinChangeIsRefusedWithItsReason()
        {
            Assert.Equal("pin.ingrese_legajo", FrmPIN.CambiarPin("", "1234", "4321", "4321"));
            Assert.Equal("legajo.no_encontrado", FrmPIN.CambiarPin("2001", "1234", "4321", "4321"));
            Assert.Equal("pin.ingrese_actual", FrmPIN.CambiarPin("1001", "", "4321", "4321"));
            Assert.Equal("pin.actual_incorrecto", FrmPIN.CambiarPin("1001", "9999", "4321", "4321"));
            Assert.Equal("pin.actual_incorrecto", FrmPIN.CambiarPin("1006", "1234", "4321", "4321"));
            Assert.Equal("pin.nuevo_min_length", FrmPIN.CambiarPin("1001", "1234", "123", "123"));
            Assert.Equal("pin.nuevo_min_length", FrmPIN.CambiarPin("1001", "1234", "1234567", "1234567"));
            Assert.Equal("pin.nuevo_min_length", FrmPIN.CambiarPin("1001", "1234", "12a4", "12a4"));
            Assert.Equal("pin.nuevos_no_match", FrmPIN.CambiarPin("1001", "1234", "4321", "4322"));
            Assert.Equal("pin.debe_diferente", FrmPIN.CambiarPin("1001", "1234", "1234", "1234"));
            // Guardar reports the same faults under its own keys, pin.min_length and pin.no_match.
            Assert.Equal("pin.min_length", FrmPIN.Guardar(5, "2222", "12", "12", false));
            Assert.Equal("pin.no_match", FrmPIN.Guardar(5, "2222", "4321", "1234", false));
            Assert.Equal("pin.debe_diferente", FrmPIN.Guardar(5, "2222", "2222", "2222", false));
            // With the server down, the save returns pin.save_error. Afterwards 1001 still has
            // 1234 and 1005 is still expired, so none of the refused or failed calls changed
            // anything.
            File.WriteAllText(Path.Combine(Folder, "sqlserver-standin.db.down"), "");
            Assert.Equal("pin.save_error", FrmPIN.Guardar(5, "2222", "4321", "4321", false));
            File.Delete(Path.Combine(Folder, "sqlserver-standin.db.down"));
            Assert.Null(FrmFichar.VerificarPin("1001", "1234", out var id, out var nombre));
            Assert.Equal("legajo.pin_expirado_cambiar", FrmFichar.VerificarPin("1005", "2222", out id, out nombre));
        }

        [Fact]
        public void QrTokenIsLookedUpInThisCompany()
        {
            // The token resolves to ID 1 and number 1001. A token from another company gives
            // qr.no_empresa, and an unknown GUID gives qr.no_reconocido.
            Assert.Null(FrmFichar.BuscarPorQrToken("6F1C2A9E3B4D4E5F8A7B1C2D3E4F5A61", out var id, out var legajo, out var nombre));
            Assert.Equal(1, id);
            Assert.Equal("1001", legajo);
            Assert.Equal("qr.no_empresa", FrmFichar.BuscarPorQrToken("c4d5e6f7-a8b9-4c0d-8e1f-2a3b4c5d6e06", out id, out legajo, out nombre));
            Assert.Equal("qr.no_reconocido", FrmFichar.BuscarPorQrToken(Guid.NewGuid().ToString(), out id, out legajo, out nombre));
        }

        [Fact]
        public void FingerIsIdentifiedOneToMany()
        {
            // Each row holds the legajo ID, the finger, the template and the mask 1 << finger:
            // finger 3 gives 8 and finger 4 gives 16.
            SQLServer.EjecutarSPInsertUpdateBool("INSERT INTO DONELegajoHuellas VALUES (2, 3, x'0A0B0C', 8)", null, false);
            SQLServer.EjecutarSPInsertUpdateBool("INSERT INTO DONELegajoHuellas VALUES (2, 4, x'0A', 16)", null, false);
            SQLServer.EjecutarSPInsertUpdateBool("INSERT INTO DONELegajoHuellas VALUES (6, 3, x'0D', 8)", null, false);

            // The sample bytes {10, 11, 12} equal legajo 2's finger-3 template, whose row is
            // returned. The finger-4 template {10} is only a prefix of the sample.
            var fila = FrmFichar.IdentificarHuella(new DPFP.Sample(new byte[] { 10, 11, 12 }), FrmFichar.HuellasOnline());
            Assert.Equal(2, Convert.ToInt32(fila["nLegajoID"]));
            Assert.Equal("1002", fila["sLegajoID"]);
            Assert.Equal("Perez, Juan", fila["sLegajoNombre"]);
            // {13} equals legajo 6's template, yet nothing is returned; ID 6 is also unreachable
            // through Obtener in LegajoTests.
            Assert.Null(FrmFichar.IdentificarHuella(new DPFP.Sample(new byte[] { 13 }), FrmFichar.HuellasOnline()));
        }
    }

    public class EmergencyModeTests : StandInDatabase
    {
        public EmergencyModeTests()
        {
            OfflineCache.EnsureDatabase(Path.Combine(Folder, "cache.db"));
            OfflineCache.RefreshAll();
        }

        [Fact]
        public void CacheChecksPinsAndFindsQrTokensFromTheServerCopy()
        {
            Assert.Equal(5, OfflineCache.GetCachedLegajosCount());
            // The offline check returns a bool plus an expirado flag. 1005's correct PIN succeeds
            // with expirado true, where the online check returns an error key.
            Assert.True(OfflineManager.VerificarPinOffline("1001", "1234", out var id, out var legajo, out var nombre, out var expirado));
            Assert.Equal(1, id);
            Assert.False(expirado);
            Assert.False(OfflineManager.VerificarPinOffline("1001", "9999", out id, out legajo, out nombre, out expirado));
            Assert.True(OfflineManager.VerificarPinOffline("1005", "2222", out id, out legajo, out nombre, out expirado));
            Assert.True(expirado);
            Assert.Equal("30", OfflineCache.GetMetaValue("SegundosCorreccionES"));
            // The token is given here in hyphenated form and still resolves to 1001.
            Assert.True(OfflineManager.BuscarPorQrTokenOffline("6F1C2A9E-3B4D-4E5F-8A7B-1C2D3E4F5A61", out id, out legajo, out nombre));
            Assert.Equal("1001", legajo);
            Assert.Equal("Gomez, Ana", nombre);
        }

        [Fact]
        public void QueuedPunchesAlternateAndLandOnTheServer()
        {
            // Punches alternate inside the queue before any sync. The denied PIN punch for legajo
            // 2 is not queued, which leaves two pending.
            Assert.Equal("E", OfflineManager.RegistrarFichadaOffline(1, "1001", "Gomez, Ana", "PIN", 1, 1, 1).EntraSale);
            Assert.Equal("S", OfflineManager.RegistrarFichadaOffline(1, "1001", "Gomez, Ana", "QR", 1, 1, 1).EntraSale);
            var denegada = OfflineManager.RegistrarFichadaOffline(2, "1002", "Perez, Juan", "PIN", 1, 1, 1);
            Assert.Equal("DENEGADO", denegada.EntraSale);
            Assert.Equal(2, OfflineQueue.GetPendingCount());

            // SyncPending returns how many it sent. The server then holds E and S in order, the QR
            // origin is kept, and there is still nothing for legajo 2.
            Assert.Equal(2, OfflineQueue.SyncPending());

            Assert.Equal(0, OfflineQueue.GetPendingCount());
            var fichadas = SQLServer.Ejecutar("SELECT sTipo, sOrigen FROM DONEFichadas WHERE nLegajoID = 1 ORDER BY nFichadaID");
            Assert.Equal(new[] { "E", "S" }, new[] { fichadas.Rows[0]["sTipo"], fichadas.Rows[1]["sTipo"] });
            Assert.Equal("QR", fichadas.Rows[1]["sOrigen"]);
            Assert.Empty(SQLServer.Ejecutar("SELECT * FROM DONEFichadas WHERE nLegajoID = 2").Rows);
        }

        [Fact]
        public void ACorrectedQueuedPunchLandsCorrected()
        {
            var local = OfflineManager.RegistrarFichadaOffline(1, "1001", "Gomez, Ana", "PIN", 1, 1, 1);
            // The local punch is corrected through its FichadaLocalID before sync. The synced row
            // carries the new type, the modifier and a modification time.
            Assert.True(OfflineQueue.CorregirTipo(local.FichadaLocalID, "S", "1001"));

            Assert.Equal(1, OfflineQueue.SyncPending());

            var fichada = SQLServer.Ejecutar("SELECT sTipo, sModificadoPor, dModificadoAt FROM DONEFichadas WHERE nLegajoID = 1").Rows[0];
            Assert.Equal("S", fichada["sTipo"]);
            Assert.Equal("1001", fichada["sModificadoPor"]);
            Assert.NotEqual(DBNull.Value, fichada["dModificadoAt"]);
        }
    }
}
