/*
 * Stores promotional items per country and device code in the local "novedades" table.
 * getNovedades filters them to active rows of the current channel whose time window contains the
 * present moment. Rows are added with insert and removed with deleteAll. deleteAll also removes
 * any locally stored image files first. Errors are logged and not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iBoxDB.LocalServer;
using Scripts.Data;
using UnityEngine;

namespace Scripts.DataModels
{
    public class NovedadesModel
    {
        private static string TABLENAME = "novedades";

        /// <summary>
        /// Sequence identifier passed to NewId when generating codNovedad values.
        /// </summary>
        public static readonly byte IncTableID = 1;

        public int codNovedad { get; set; }

        public int codPais { get; set; }

        public string path { get; set; }

        public string url { get; set; }

        public string nombre { get; set; }

        public int activo { get; set; }

        public int animacion { get; set; }

        /// <summary>
        /// vence and inicio hold timestamps as yyyyMMddHHmmss digits read as a number, so numeric
        /// order matches time order.
        /// </summary>
        public long vence { get; set; }

        public long inicio { get; set; }

        public string vinculo { get; set; }

        public int codEquipo { get; set; }

        public string canal { get; set; }

        public static List<NovedadesModel> getNovedades(int codPais, int codEquipo)
        {
            List<NovedadesModel> novedadesDisponibles = new List<NovedadesModel>();
            DateTime dateNow = DateTime.Now;
            string auxHoy = dateNow.ToString("yyyyMMddHHmmss");
            // Channel is "DTH" when esCybenoTv is nonzero, otherwise "ELREVAN"; only rows of that
            // channel are returned.
            string auxCanal = Session.esCybenoTv != 0 ? "DTH" : "ELREVAN";


            try
            {
                // The current time in the same digit layout as inicio and vence, so the window
                // test below is a plain integer comparison that includes both ends.
                long fecha = long.Parse(auxHoy);
                DB.AutoBox db = iBoxConnector.getConnection();
                List<NovedadesModel> novedades = new List<NovedadesModel>();
                foreach (var novedad in db.Select<NovedadesModel>("from novedades where codPais == ? & codEquipo == ? & activo == ? & canal == ?", codPais, codEquipo, 1, auxCanal))
                {
                    novedades.Add(novedad);
                }

                List<NovedadesModel> novedadesGetDispo = novedades.Where(novedad => fecha >= novedad.inicio && fecha <= novedad.vence)
                    .ToList();

                foreach (var novedad in novedadesGetDispo)
                {
                    // Only rows with a path that does not begin with "http:" are returned; null
                    // paths are dropped too.
                    if (novedad.path != null &&
                        !novedad.path.StartsWith("http:"))
                    {

                        if (novedad.vinculo == null || novedad.vinculo.Trim().Length == 0)
                        {
                            novedad.vinculo = "http://www.cybeno.com.gt";
                        }
                        else if (novedad.vinculo != null && novedad.vinculo.StartsWith("http") == false)
                        {
                            novedad.vinculo = "http://" + novedad.vinculo;
                        }

                        novedadesDisponibles.Add(novedad);
                    }
                }
            }
            catch (Exception e)
            {
                MyLibs.MyHelpers.WriteLog(e);
            }

            return novedadesDisponibles;
        }

        /// <summary>
        /// Images are removed first because deleteImages finds the file paths by reading the rows
        /// this method then deletes.
        /// </summary>
        public static void deleteAll(int codPais, int codEquipo)
        {
            deleteImages(codPais, codEquipo);
            try
            {
                DB.AutoBox db = iBoxConnector.getConnection();
                var listResult = db.Select<NovedadesModel>("from novedades where codPais == ? & codEquipo == ?", codPais, codEquipo);
                foreach (var current in listResult)
                {
                    db.Delete(TABLENAME, current.codNovedad);
                }
            }
            catch (Exception e)
            {
                MyLibs.MyHelpers.WriteLog(e);
            }
        }

        public void insert()
        {
            try
            {
                DB.AutoBox db = iBoxConnector.getConnection();
                // Takes the next number from the database's sequence for IncTableID as the primary
                // key before inserting.
                codNovedad = (int)db.NewId(IncTableID);
                db.Insert<NovedadesModel>(TABLENAME, this);
            }
            catch (Exception e)
            {
                MyLibs.MyHelpers.WriteLog(e);
            }
        }

        private static void deleteImages(int codPais, int codEquipo)
        {
            try
            {
                DB.AutoBox db = iBoxConnector.getConnection();
                var listResult = db.Select<NovedadesModel>("from novedades where codPais == ? & codEquipo == ?", codPais, codEquipo);
                foreach (var current in listResult)
                {
                    // Paths are treated as relative to Application.persistentDataPath. Entries
                    // starting with "http" or empty paths are skipped. A failed file delete is
                    // ignored so the remaining files are still tried.
                    if (current.path != null && !current.path.StartsWith("http") &&
                        current.path.Length > 0 && File.Exists(Application.persistentDataPath + current.path))
                    {
                        try
                        {
                            File.Delete(Application.persistentDataPath + current.path);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            catch (Exception e)
            {
                MyLibs.MyHelpers.WriteLog(e);
            }
        }
    }
}
