using System.Linq;
using Dapper;

namespace FendeLia.Services
{
    /// <summary>Huellas de un legajo en DONELegajoHuellas; dedo es el indice 0-9.</summary>
    internal static class HuellaService
    {
        /// <summary>Guarda el template del dedo, reemplazando el anterior de ese dedo.</summary>
        public static void Guardar(int legajoId, int dedo, byte[] template)
        {
            using (var cn = Db.Open())
            using (var tx = cn.BeginTransaction())
            {
                var p = new { LegajoId = legajoId, Dedo = dedo, Huella = template, Mascara = 1 << dedo };
                cn.Execute("DELETE FROM DONELegajoHuellas WHERE nLegajoID = @LegajoId AND nDedoID = @Dedo", p, tx);
                cn.Execute("INSERT INTO DONELegajoHuellas (nLegajoID, nDedoID, bHuella, nFingerMask) VALUES (@LegajoId, @Dedo, @Huella, @Mascara)", p, tx);
                tx.Commit();
            }
        }

        public static void Eliminar(int legajoId, int dedo)
        {
            using (var cn = Db.Open())
                cn.Execute("DELETE FROM DONELegajoHuellas WHERE nLegajoID = @LegajoId AND nDedoID = @Dedo", new { LegajoId = legajoId, Dedo = dedo });
        }

        /// <summary>Bit n encendido por cada dedo n guardado.</summary>
        public static int ObtenerMascaraDedos(int legajoId)
        {
            using (var cn = Db.Open())
                return cn.Query<int>("SELECT nDedoID FROM DONELegajoHuellas WHERE nLegajoID = @LegajoId", new { LegajoId = legajoId })
                         .Aggregate(0, (mask, dedo) => mask | (1 << dedo));
        }
    }
}
