namespace Scripts.DataModels
{
   using iBoxDB.LocalServer;
   using Scripts.MyLibs;
   using System;
   using System.Collections.Generic;

   /// <summary>
   /// The tipo opciones model.
   /// </summary>
   public class TipoOpcionesModel
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="TipoOpcionesModel"/> class.
      /// </summary>
      public TipoOpcionesModel()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="TipoOpcionesModel"/> class.
      /// </summary>
      /// <param name="nombre">
      /// The nombre.
      /// </param>
      /// <param name="tipo">
      /// The tipo.
      /// </param>
      public TipoOpcionesModel(string nombre, int tipo)
      {
         // Starts from the session's country and a code of 0, so a name and type with no stored
         // row still give a usable object with code 0.
         this.nombre = nombre;
         this.codPais = Session.codPais;
         this.codTipoOpcion = 0;
         this.tipo = tipo;

         try
         {
            var db = Scripts.Data.iBoxConnector.getConnection();
            // If several rows match this country, type and name, the last row read wins, because
            // every pass overwrites all four fields.
            foreach (TipoOpcionesModel t in db.Select<TipoOpcionesModel>(
                                                                           @"from tipo_opciones
										  where codPais == ? &
										  tipo == ? &
										  nombre == ?
										 ",
                                                                           Session.codPais,
                                                                           this.tipo,
                                                                           this.nombre))
            {
               // The stored code is negated here, so a row stored as 5 gives codTipoOpcion -5, and
               // hijos then looks up options whose opcionPadre is -5.
               this.codTipoOpcion = t.codTipoOpcion * -1;
               this.codPais = t.codPais;
               this.nombre = t.nombre;
               this.tipo = t.tipo;                                                                                                                
            }
         }
         catch (Exception e)
         {                        
            // A failed lookup is only logged, leaving the object with the name, type, session
            // country and code 0 set above.
            MyHelpers.WriteLog(e);                                                
         }

         // A stored row with codPais 0 would otherwise leave the object with no country, so it
         // falls back to the session country.
         if (this.codPais == 0)
         {
            this.codPais = Session.codPais;
         }

         // The stored row can carry a null name, so it is turned into an empty string to keep
         // callers from getting null.
         if (this.nombre == null)
         {
            this.nombre = string.Empty;
         }
      }

      #region Properties

      /// <summary>
      /// The table name.
      /// </summary>
      private static string TABLENAME = "tipo_opciones";
      /// <summary>
      /// Gets or sets the cod tipo opcion.
      /// </summary>
      public int codTipoOpcion { get; set; }

      /// <summary>
      /// Gets or sets the cod pais.
      /// </summary>
      public int codPais { get; set; }

      /// <summary>
      /// Gets or sets the nombre.
      /// </summary>
      public string nombre { get; set; }

      /// <summary>
      /// Gets or sets the tipo.
      /// </summary>
      public int tipo { get; set; }

      /// <summary>
      /// Gets the hijos.
      /// </summary>
      public List<OpcionesModel> hijos
      {
         get
         {
            // Always returns a list, empty when nothing matches or the query throws, so callers
            // never get null.
            List<OpcionesModel> hijos = new List<OpcionesModel>();

            try
            {
               var db = Scripts.Data.iBoxConnector.getConnection();
               // The children are filtered by the session country, not by this object's codPais,
               // so they follow the country currently chosen.
               foreach (OpcionesModel o in db.Select<OpcionesModel>(
                                                                      @"from opciones 
									  where codPais == ? &
									  opcionPadre == ? 
									  order by orden asc, etiqueta asc",
                                                                      Session.codPais,
                                                                      this.codTipoOpcion))
               {
                  hijos.Add(o);
               }
            }
            catch (Exception e)
            {
                MyHelpers.WriteLog(e);                                               
            }

            return hijos;
         }
      }
      #endregion

      #region Functions

      /// <summary>
      /// The insert.
      /// </summary>
      public void insert()
      {
         try
         {
            var db = Scripts.Data.iBoxConnector.getConnection();
            db.Insert<TipoOpcionesModel>(TABLENAME, this);
         }
         catch (Exception e)
         {
            // The exception is wrapped in a new one holding only its text, so callers see a plain
            // Exception and not the database's own type.
            throw new Exception(e.ToString());                                    
         }
      }

      /// <summary>
      /// The delete all.
      /// </summary>
      /// <param name="cod_pais">
      /// The cod_pais.
      /// </param>
      public static void deleteAll(int cod_pais)
      {
         try
         {
            var db = Scripts.Data.iBoxConnector.getConnection();
            // Each row is deleted by the key pair (codTipoOpcion, codPais), so the key order
            // passed to Delete must match the table's key order.
            foreach (TipoOpcionesModel t in db.Select<TipoOpcionesModel>("from tipo_opciones where codPais == ?", cod_pais))
            {
               db.Delete(TABLENAME, t.codTipoOpcion, t.codPais);
            }
         }
         catch (Exception e)
         {            
            throw new Exception(e.ToString());            
         }
      }

      /// <summary>
      /// The delete all.
      /// </summary>
      public static void deleteAll()
      {
         try
         {
            var db = Scripts.Data.iBoxConnector.getConnection();
            // Clears every country's rows, unlike the overload that takes a country code.
            foreach (TipoOpcionesModel t in db.Select<TipoOpcionesModel>("from tipo_opciones"))
            {
               db.Delete(TABLENAME, t.codTipoOpcion, t.codPais);
            }
         }
         catch (Exception e)
         {            
            throw new Exception(e.ToString());                        
         }
      }

      #endregion

      #region JSON Classes
      /// <summary>
      /// The root object.
      /// </summary>
      public class RootObject
      {
         /// <summary>
         /// Gets or sets the records.
         /// </summary>
         public List<TipoOpcionesModel> RECORDS { get; set; }
      }
      #endregion
   }
}
