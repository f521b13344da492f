/*
 * Refreshes the locally stored advertising items for the current country and device from a server
 * catalog. startUpdate picks one grouping name from the screen size and running platform. It
 * converts each retorno entry whose nombreAgrupacion equals that name into a NovedadesModel. It
 * then replaces the stored set for catalogo.codPais and catalogo.codEquipo with the new list. The
 * catalogo record is deleted only after a pass without exceptions, and webRequestParsedCallback
 * fires the caller's callback once.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;
using Scripts.DataModels;
using iBoxDB.LocalServer;


namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionPublicidad : RequestActualizacion
    {
        #region roots
        public class Retorno
        {
            public string areaPais { get; set; }
            public string nombrePais { get; set; }
            public string nombreAgrupacion { get; set; }
            public string nombrePublicidad { get; set; }
            public string url { get; set; }
            public string animacion { get; set; }
            public string caduca { get; set; }
            public string inicio { get; set; }
            public string fin { get; set; }
            public string vinculo { get; set; }

        }

        public class RootObject
        {
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
        }
        #endregion

        /// <summary>
        /// Código del equipo cuyo nombre representa el dispositivo.
        /// </summary>
        public int codEquipo { get; set; }

        public CatalogoActualizacionPublicidad(string uri, Action callback)
            : base(uri, callback, string.Empty)
        {
            init<RootObject>();
        }
        
        public override void startUpdate()
        {
            if (rootObject != null)
            {
                try
                {
                    var novedades = (RootObject)rootObject;
                    if (novedades != null && novedades.retorno != null)
                    {
                        string agrupacion = string.Empty;
                        // The size buckets are checked in order. Small is up to 320x480; medium is
                        // width 321 to 699 with height 481 to 999; large is at least 700x1000. For
                        // example, 640x960 on Android falls in medium and gives "androidMedium".
                        // Sizes between buckets, such as 750x900 or a landscape 480x320, match
                        // none, and only iPhone then gets a fallback.
                        int screenWidth = UnityEngine.Screen.width;
                        int screenHeight = UnityEngine.Screen.height;
                        if (screenWidth > 0 && screenWidth <= 320 && screenHeight > 0 && screenHeight <= 480)
                        {//small
                            // Inside a bucket, the Unity editor is grouped with Android. Any
                            // platform other than Android, the editor, iPhone or BBZ10 leaves the
                            // grouping empty.
                            if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor)
                                agrupacion = "androidSmall";
                            else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone)
                                agrupacion = "iosSmall";
                            else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.BBZ10)
                                agrupacion = "blackberry10Small";
                        }
                        else if (screenWidth > 320 && screenWidth < 700 && screenHeight > 480 && screenHeight < 1000)
                        {//medium
                            if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor)
                                agrupacion = "androidMedium";
                            else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone)
                                agrupacion = "iosMedium";
                            else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.BBZ10)
                                agrupacion = "blackberry10Medium";
                        }
                        else if (screenWidth >= 700 && screenHeight >= 1000)//large
                        {
                            if(Platform.ActualRunningPlatform == Platform.RunningPlatform.Android || Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor)
                                agrupacion = "androidLarge";
                            else if(Platform.ActualRunningPlatform==Platform.RunningPlatform.Iphone)
                                agrupacion="iosLarge";
                            else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.BBZ10)
                                agrupacion = "blackberry10Large";
                        }
                        else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone)
                        {
                            agrupacion = "iosLarge";
                        }

                        // With an empty grouping, nothing is deleted or inserted. The pass still
                        // counts as complete, so the catalogo record is removed.
                        if (agrupacion.Trim().Length > 0)
                        {
                            // All matching entries are converted before anything is deleted. A
                            // parse error in any of them therefore leaves the previously stored
                            // items intact.
                            var nuevas = new List<NovedadesModel>();
                            foreach (var novedad in novedades.retorno)
                            {
                                // The match is exact and case-sensitive. An entry with a null
                                // nombreAgrupacion throws here and fails the whole update.
                                if (novedad.nombreAgrupacion.Equals(agrupacion))
                                {
                                    NovedadesModel nm = new NovedadesModel();
                                    nm.codEquipo = catalogo.codEquipo;
                                    nm.codPais = catalogo.codPais;
                                    nm.url = novedad.url;
                                    // animacion, inicio and fin arrive as text. A value that is
                                    // not a plain integer throws and aborts the update before the
                                    // delete.
                                    nm.animacion = int.Parse(novedad.animacion);
                                    nm.vinculo = novedad.vinculo;
                                    // Only the exact text "SI" makes fin the expiry. Any other
                                    // value, including "si", stores the fixed constant below
                                    // instead. A null caduca throws.
                                    if (novedad.caduca.Equals("SI"))
                                        nm.vence = long.Parse(novedad.fin);
                                    else
                                        nm.vence = long.Parse("30000101000000");
                                    nm.inicio = long.Parse(novedad.inicio);
                                    nm.nombre = novedad.nombrePublicidad;
                                    nm.activo = 1;
                                    // The channel is taken from the session. Any esCybenoTv state
                                    // other than noCybenoTv gives "DTH", and noCybenoTv gives
                                    // "ELREVAN".
                                    nm.canal = Session.esCybenoTv != esCybenoTvState.noCybenoTv ? "DTH" : "ELREVAN";
                                    nuevas.Add(nm);
                                }
                            }
                            // Deletion is limited to the country and device code taken from
                            // catalogo, so items for other countries or devices are untouched. If
                            // a grouping was found but no entry matched it, this still clears the
                            // stored set and inserts nothing.
                            NovedadesModel.deleteAll(catalogo.codPais, catalogo.codEquipo);
                            foreach (var nueva in nuevas)
                            {
                                nueva.insert();
                            }
                        }
                    }
                    updateCompleted = true;
                }
                catch (Exception e)
                {
                    updateCompleted = false;
                }
            }
            //en caso de éxito eliminar el cátalogo
            if (updateCompleted)
                catalogo.delete();
        }

        public override void webRequestParsedCallback()
        {//se ejecuta on main thread
            if (callback != null)
            {
                callback();
                // Clearing callback after use means the caller is notified at most once.
                callback = null;
            }
        }

    }
}
