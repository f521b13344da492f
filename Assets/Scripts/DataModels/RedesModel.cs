/*
 * Stores social-network links per country in redes_sociales, with idRed drawn from an iBoxDB
 * auto-increment sequence. It removes a country's links together with any image files saved
 * locally for them. deleteAll must delete the images first, because deleteImages finds the files
 * through the same rows that are deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Scripts.DataModels
{
    public class RedesModel
    {
        /// <summary>
        /// The sequence number handed to NewId for this table's ids. Any other table using the same
        /// number would draw from the same counter.
        /// </summary>
        public static readonly byte IncTableID = 2;

        private static string TABLENAME = "redes_sociales";

        public int idRed { get; set; }
        public string nombre { get; set; }
        public string imagen { get; set; }
        public string link { get; set; }
        public int codPais { get; set; }

        public static List<RedesModel> getRedes(int codPais)
        {
            List<RedesModel> redes = new List<RedesModel>();

            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                redes = connection.Select<RedesModel>("from redes_sociales where codPais == ?", codPais);
            }
            catch (Exception ex)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(ex);
            }
            return redes;
        }

        public void insert()
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                // Takes the next value of sequence 2 with a step of 1 and narrows it from long to
                // int before the row is stored under it.
                this.idRed = (int)connection.NewId(IncTableID, 1);

                connection.Insert<RedesModel>(TABLENAME, this);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static void deleteAll(int cod_pais)
        {
            // Runs before the rows are removed, since it needs them to find the image paths. Its
            // failures are swallowed, so row deletion goes ahead regardless.
            deleteImages(cod_pais);
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                var redes = connection.Select<RedesModel>("from redes_sociales where codPais == ?", cod_pais);

                foreach (RedesModel item in redes)
                {
                    connection.Delete(TABLENAME, item.idRed);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private static void deleteImages(int cod_pais)
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                var redes = connection.Select<RedesModel>("from redes_sociales where codPais == ?", cod_pais);

                foreach (RedesModel item in redes)
                {
                    // Paths starting with "http" are skipped as remote images. Other paths are
                    // joined to persistentDataPath by plain concatenation, with no separator
                    // added.
                    if (item != null && item.imagen != null && !item.imagen.StartsWith("http") && System.IO.File.Exists(UnityEngine.Application.persistentDataPath + item.imagen))
                    {
                        // Each delete has its own try, so one file that cannot be removed does not
                        // stop the rest.
                        try
                        {
                            System.IO.File.Delete(UnityEngine.Application.persistentDataPath + item.imagen);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Wrapper holding a batch of social-network rows in its RECORDS list.
        /// </summary>
        public class RootObject
        {
            public List<RedesModel> RECORDS { get; set; }
        }
    }
}
