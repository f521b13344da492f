/*
 * Reads and writes the hour rows stored per country in the local "horas_paquetes" table. Each row
 * is keyed by country code and hour and carries a format string. getHoras returns a country's rows
 * sorted by hour, and deleteAll removes all of them. Each method opens the shared connection from
 * iBoxConnector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using iBoxDB.LocalServer;
using Scripts.Data;

namespace Scripts.DataModels
{
    public class HorasPaquetesModel
    {
        public int codPais { get; set; }

        public int hora { get; set; }

        public string formato { get; set; }

        public void insert()
        {
            try
            {
                DB.AutoBox db = iBoxConnector.getConnection();
                // On failure the database error is rethrown wrapped, with its text prefixed by
                // "INSERT".
                db.Insert<HorasPaquetesModel>("horas_paquetes", this);
            }
            catch (Exception e)
            {
                throw new Exception("INSERT" + e.ToString());
            }
        }

        public static void deleteAll(int codPais)
        {
            try
            {
                DB.AutoBox db = iBoxConnector.getConnection();
                var entities = db.Select<HorasPaquetesModel>("from horas_paquetes where codPais == ?", codPais);
                foreach (HorasPaquetesModel entity in entities)
                {
                    // Rows are deleted by the two-part key codPais plus hora; errors in this
                    // method are swallowed without logging.
                    db.Delete("horas_paquetes", entity.codPais, entity.hora);
                }
            }
            catch (Exception e)
            {
            }
        }

        public static List<HorasPaquetesModel> getHoras(int codPais)
        {
            List<HorasPaquetesModel> res = new List<HorasPaquetesModel>();

            try
            {
                DB.AutoBox db = iBoxConnector.getConnection();
                // Sorted ascending by hora in memory; on error an empty or partial list is
                // returned rather than an exception.
                res.AddRange(db.Select<HorasPaquetesModel>("from horas_paquetes where codPais == ?", codPais).OrderBy(x => x.hora));
            }
            catch (Exception e)
            {
            }

            return res;
        }
    }
}
