/*
 * Stores products in the local equipos table under the composite key (codEquipo, codPais) and
 * lists them by country. insertOrUpdate rethrows failures, while the lister returns an empty list
 * on error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scripts.DataModels
{
    public class ProductosModel
    {
        private static string TABLENAME = "equipos";

        public int codEquipo { get; set; }
        public int codPais { get; set; }
        public string nombre { get; set; }
        public int estado { get; set; }

        public ProductosModel() { }

        public void insertOrUpdate()
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                // The key parts are passed as codEquipo then codPais. This order matches the key
                // array given to Update below.
                ProductosModel equipo = connection.SelectKey<ProductosModel>(TABLENAME, this.codEquipo, this.codPais);

                if (equipo == null)
                {
                    connection.Insert<ProductosModel>(TABLENAME, this);
                }
                else
                {
                    // Only nombre and estado change on an existing row, since the key fields
                    // identify it.
                    equipo.nombre = this.nombre;
                    equipo.estado = this.estado;

                    connection.Update(TABLENAME, new object[] { this.codEquipo, this.codPais }, equipo);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static List<ProductosModel> getProductosByCodPais(int codPais)
        {
            List<ProductosModel> listado = new List<ProductosModel>();
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                listado = connection.Select<ProductosModel>("from equipos where codPais == ?", codPais);

            }
            catch (Exception ex)
            {
            }
            return listado;
        }

        /// <summary>
        /// Wrapper holding a batch of product rows in its RECORDS list.
        /// </summary>
        public class RootObject
        {
            public List<ProductosModel> RECORDS { get; set; }
        }
    }
}
