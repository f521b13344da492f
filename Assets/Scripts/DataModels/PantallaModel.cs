/*
 * Loads the labels (etiquetas) for one screen from the local etiquetas table and serves them by
 * name. Rows are filtered by the session's device and country when those are nonzero, and always
 * by canal 0. The query text and its parameter array are built in two matching passes, so
 * placeholders and values must be added in the same order and under the same conditions.
 * getEtiqueta never returns null, and exists checks a raw screen code against the CodPantalla
 * enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scripts.DataModels
{
    public class PantallaModel
    {
        public List<EtiquetasModel> etiquetas { get; set; }
        public PantallaModel(CodPantalla codPantallaEnum)
        {
            // Converts the enum to its underlying int value so the query compares numbers.
            int codPantalla = (int)Convert.ChangeType(codPantallaEnum, typeof(int));
            this.etiquetas = new List<EtiquetasModel>();
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                // Example: with codEquipo 5 and codPais 3, the parameters become {codPantalla, 5,
                // 1, 3, 0}, five in all. With both session values at 0, only {codPantalla, 0} is
                // bound.
                int cantidadParametros = 1;
                string whereSql = "from etiquetas where codPantalla == ? ";

                if (Session.codEquipo != 0)
                {
                    whereSql += " & (codEquipo == ? | codEquipo == ?)";
                    cantidadParametros += 2;
                }
                if (Session.codPais != 0)
                {
                    whereSql += " & codPais == ? ";
                    cantidadParametros += 1;
                }

                whereSql += " & canal == ? ";
                cantidadParametros += 1;

                var parametros = new object[cantidadParametros];
                int x = 0;

                parametros[x++] = codPantalla;

                if (Session.codEquipo != 0)
                {
                    parametros[x++] = Session.codEquipo;
                    parametros[x++] = 1; // todos los equipos;
                }
                if (Session.codPais != 0)
                {
                    parametros[x++] = Session.codPais;
                }

                parametros[x++] = 0; // Canal Oficial

                var result = connection.Select<EtiquetasModel>(whereSql, parametros);
                foreach (EtiquetasModel item in result)
                {
                    etiquetas.Add(item);
                }
            }
            catch (Exception ex)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(ex);
            }
        }

        /// <summary>
        /// A missing name yields a fresh placeholder whose valor is a single space, so text
        /// displays stay non-null. The placeholder is not added to etiquetas.
        /// </summary>
        public EtiquetasModel getEtiqueta(string nombre)
        {
            EtiquetasModel etiqueta = etiquetas.Find(byNombre(nombre));
            if (etiqueta == null)
            {
                etiqueta = new EtiquetasModel();
                etiqueta.valor = " ";
                etiqueta.orden = 0;
                etiqueta.nombre = string.Empty;
            }
            return etiqueta;
        }

        private static Predicate<EtiquetasModel> byNombre(string nombre)
        {
            return delegate(EtiquetasModel obj)
            {
                return obj.nombre.Equals(nombre);
            };
        }

        public static bool exists(int codPantalla)
        {
            try
            {
                // Casting an int to the enum never throws, and IsDefined returns false for numbers
                // with no named member. For such numbers the method returns false.
                return Enum.IsDefined(typeof(CodPantalla), (CodPantalla)codPantalla);
            }
            catch (Exception ex)
            {
            }
            return false;
        }
    }
}
