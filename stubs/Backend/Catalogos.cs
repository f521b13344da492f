// Stand-in for the operator's backend: the catalogues of the "admon" server (first update, labels, countries, servers, packages, images, surveys).
using System.Text.Json.Nodes;

namespace Backend
{
    public partial class BackendServer
    {
        /// <summary>The catalogue services the version list hands out, by catalogue name.</summary>
        static readonly string[] Catalogos = { "PAISES", "SERVIDORES", "TIPOFAQ", "FAQ", "OPCIONESETIQUETAS", "PRODUCTO", "SERVICIOSHLR",
                                               "TARJETASVALIDAS", "TIPOPAQUETE", "PUBLICIDAD", "REDES", "PORTALAPLICACIONES" };

        void MapCatalogos()
        {
            On("GET /admon/serviciosadmon/catalogosverV2/{pais}/{*fecha}", r => VersionCatalogos(r, "ELREVAN"));
            On("GET /admon/serviciosadmon/catalogosverV3/{pais}/{canal}/{*fecha}", r => VersionCatalogos(r, r["canal"]));
            On("GET /admon/serviciosadmon/catalogo/{nombre}/{pais}", r => Catalogo(r, null));
            On("GET /admon/serviciosadmon/catalogo/{nombre}/{pais}/{parte}", r => Catalogo(r, r["parte"]));
            On("GET /admon/serviciosadmon/montorecarga/{pais}", r => A(new JsonArray(State["montosRecarga"][r["pais"]]?.AsArray()
                .Select(m => (JsonNode)new JsonObject { ["tcamtrecargaid"] = Str(m, "id"), ["nombrePais"] = Str(Pais(r.Pais), "nombre"), ["areaPais"] = r["pais"],
                    ["montoRecarga"] = Str(m, "monto"), ["caduca"] = "NO", ["inicio"] = "", ["fin"] = "" }).ToArray() ?? new JsonNode[0])));
            On("GET /admon/serviciosadmon/horasSuscripcion/{pais}", r => A(new JsonArray(State["horasPaquetes"].AsArray()
                .Select(h => (JsonNode)new JsonObject { ["hora_recurrencia"] = Int(h, "hora"), ["formato_hora_ampm"] = Str(h, "formato"), ["activo"] = 1 }).ToArray())));
            On("GET /admon/moduloseguridad/obtenerConfiguracion/{pais}", r =>
            {
                var c = Pais(r.Pais)?["clave"];
                if (c == null) return A(null, -1, "País no configurado");
                return A(new JsonObject
                {
                    ["clave_requiere_numero"] = Int(c, "numero"), ["clave_requiere_letra"] = Int(c, "letra"), ["clave_requiere_mayuscula"] = Int(c, "mayuscula"),
                    ["clave_requiere_minuscula"] = Int(c, "minuscula"), ["clave_requiere_especial"] = Int(c, "especial"),
                    ["clave_longitud_min"] = Int(c, "min"), ["clave_longitud_max"] = Int(c, "max"), ["area"] = r["pais"]
                });
            });
            On("GET /admon/serviciosadmon/obtenerTiemposCache", r => A(new JsonArray(State["tiemposCache"].AsObject().Select(kv => (JsonNode)new JsonObject
                { ["nombre"] = kv.Key, ["tiempo_expiracion_cache"] = (int)kv.Value }).ToArray())));
            On("GET /admon/serviciosadmon/versionapp", r => A(new JsonArray(State["versionesApp"].AsArray().Select((v, i) => (JsonNode)new JsonObject
            {
                ["tcamtsisopid"] = i + 1, ["sistemaOperativo"] = Str(v, "sistemaOperativo"), ["version"] = Str(v, "version"), ["descripcion"] = Str(v, "sistemaOperativo"), ["url"] = HostIn(Str(v, "url"), r)
            }).ToArray())));
            On("GET /admon/serviciosadmon/paquetesV5/{pais}/{canal}/{so}/{x}/{equipo}/{prestacion}/{plan}", CatalogoPaquetes);
            On("GET /director/migration/getMigrationURLPlayStore/{pais}", r => new JsonObject { ["urlPais"] = new JsonObject { ["urlMigracion"] = Str(Pais(r.Pais), "migracion") ?? "0" } }, false);
            On("GET /img/{nombre}", r => new Raw { ContentType = "image/png", Bytes = Convert.FromBase64String(BlankPng) });
            // The static map of the stores page (its host is mapped here): the centre asked for is kept, the map is the blank image.
            On("GET /maps/api/staticmap", r =>
            {
                // Only the center query value is read and recorded here. The Google Static Maps
                // API draws the map that the center, zoom, size and markers parameters describe,
                // and it refuses a request that has no size or no key. This stub answers any
                // request with the same blank image.
                Arr(State, "mapas").Add((string)r.Query["center"]);
                return new Raw { ContentType = "image/png", Bytes = Convert.FromBase64String(BlankPng) };
            });

            // Survey after a payment: one survey per subscriber, offered until it is answered.
            On("GET /admon/serviciosadmon/realizarEncuesta/{pais}/{abonado}", r =>
            {
                var enc = State["encuesta"];
                var hecha = Arr(State, "encuestasRespondidas").Any(x => x.ToString() == r["pais"] + "/" + r["abonado"]);
                return A(new JsonArray(new JsonObject { ["area"] = r["pais"], ["nombre"] = Str(enc, "nombre"), ["realizar_encuesta"] = hecha ? 0 : 1, ["tcamtencuestaid"] = Int(enc, "id") }));
            });
            On("GET /admon/serviciosadmon/detalleEncuesta/{pais}", r =>
            {
                var enc = State["encuesta"];
                var preguntas = enc["preguntas"].AsArray().Select((p, i) => (JsonNode)new JsonObject
                {
                    ["tcamtpreguntaid"] = Int(p, "id"), ["orden"] = (i + 1).ToString(), ["descripcion"] = Str(p, "descripcion"), ["tipo_dato"] = Str(p, "tipo_dato"),
                    ["expresion_regular"] = Str(p, "expresion_regular") ?? "",
                    // An open question carries one answer entry: the id its free text is saved under.
                    ["respuestas"] = new JsonArray((p["respuestas"]?.AsArray() is JsonArray rs && rs.Count > 0 ? rs.Select(x => x.ToString()) : Str(p, "tipo_dato") == "ABIERTO" ? new[] { "" } : new string[0]).Select((x, j) => (JsonNode)new JsonObject
                        { ["tcamtrespuestaid"] = Int(p, "id") * 10 + j + 1, ["orden"] = (j + 1).ToString(), ["descripcion"] = x }).ToArray())
                }).ToArray();
                return A(new JsonArray(new JsonObject { ["area"] = r["pais"], ["nombre"] = Str(enc, "nombre"), ["tcamtencuestaid"] = Int(enc, "id"), ["preguntas"] = new JsonArray(preguntas) }));
            });
            On("GET /admon/serviciosadmon/guardarEncuesta/{pais}/{encuesta}/{cliente}/{abonado}/{nombre}/{tel}/{situacion}/{*respuestas}", r =>
            {
                if (r["encuesta"] != Str(State["encuesta"], "id")) return A(null, -1, "Encuesta no encontrada");
                Arr(State, "encuestasRespondidas").Add(r["pais"] + "/" + r["abonado"]);
                Arr(State, "respuestasEncuesta").Add(new JsonObject { ["telefono"] = r["tel"], ["abonado"] = r["abonado"], ["respuestas"] = r["respuestas"], ["fecha"] = Now() });
                return A();
            }, false);
            On("GET /admon/serviciosadmon/valoracionApp/{pais}/{tel}/{valoracion}/{so}/{versionSO}/{marca}/{modelo}/{version}", r =>
            {
                Arr(State, "valoraciones").Add(new JsonObject { ["telefono"] = r["tel"], ["valoracion"] = r["valoracion"], ["so"] = r["so"], ["fecha"] = Now() });
                return A();
            }, false);
        }

        /// <summary>
        /// The list of catalogues newer than the date the app sends (digits only; anything older than
        /// fechaCatalogos gets every catalogue). Labels come one catalogue per screen, news one per line type.
        /// </summary>
        JsonObject VersionCatalogos(Req r, string canal)
        {
            var pais = Pais(r.Pais);
            if (pais == null) return A(null, -1, "País no válido");
            var version = Str(State, "fechaCatalogos");
            var fecha = new string((r["fecha"] ?? "").Where(char.IsDigit).ToArray());
            var lista = new JsonArray();
            void add(string nombre, string url, int uso = 0) => lista.Add(new JsonObject
            {
                ["nombrePais"] = Str(pais, "nombre"), ["areaPais"] = r["pais"], ["nombreCatalogo"] = nombre, ["servicioCatalogo"] = url, ["cod_uso"] = uso.ToString()
            });
            if (!canal.Equals("ELREVAN", StringComparison.OrdinalIgnoreCase) || (fecha.Length == 14 && string.CompareOrdinal(fecha, version) >= 0))
                return A(lista, 0).Also(o => o["fecha"] = version);
            foreach (var nombre in Catalogos)
            {
                var baseUrl = "/admon/serviciosadmon/catalogo/" + nombre + "/" + r["pais"];
                if (nombre == "OPCIONESETIQUETAS")
                    foreach (var pantalla in State["etiquetas"].AsObject()) add(nombre, baseUrl + "/" + pantalla.Key);
                else if (nombre == "PUBLICIDAD")
                    foreach (var uso in State["publicidad"].AsArray().Select(p => Int(p, "codUso")).Distinct()) add(nombre, baseUrl + "/" + uso, uso);
                else if (nombre == "FAQ")
                    foreach (var tipo in State["faq"].AsArray()) add(nombre, baseUrl + "/" + Int(tipo, "id"));
                else add(nombre, baseUrl);
            }
            return A(lista).Also(o => o["fecha"] = version);
        }

        /// <summary>One catalogue service, its rows built from the state in the fields the app's catalogue class reads.</summary>
        JsonObject Catalogo(Req r, string parte)
        {
            var pais = Pais(r.Pais);
            var codPais = r["pais"];
            var nombrePais = Str(pais, "nombre");
            JsonNode[] rows;
            switch (r["nombre"].ToUpperInvariant())
            {
                case "PAISES":
                    rows = State["paises"].AsArray().Select(p => (JsonNode)new JsonObject
                    {
                        ["areaPais"] = Str(p, "codPais"), ["nombrePais"] = Str(p, "nombre"), ["longitud_numero"] = Str(p, "maxNumero"),
                        ["url_condiciones"] = HostIn(Str(p, "url"), r), ["cantVencimiento"] = Str(p, "cantVencimiento"), ["registro"] = Str(p, "registro"), ["porc_encuesta"] = Str(p, "porcEncuesta")
                    }).ToArray();
                    break;
                case "SERVIDORES":
                    // Both servers (tipo 0 and 1) point back at this server, as the client reached it.
                    rows = new[] { 0, 1 }.Select(t => (JsonNode)new JsonObject { ["ip"] = "http://" + r.Host, ["tipo"] = t }).ToArray();
                    break;
                case "OPCIONESETIQUETAS":
                    rows = Etiquetas(r, parte);
                    break;
                case "TIPOFAQ":
                    rows = State["faq"].AsArray().Select(t => (JsonNode)new JsonObject
                    { ["areapais"] = codPais, ["tcamtfaqtipoid"] = Int(t, "id"), ["nombretipo"] = Str(t, "nombre"), ["tipo_vista"] = Str(t, "tipo") }).ToArray();
                    break;
                case "FAQ":
                    var tipoFaq = State["faq"].AsArray().FirstOrDefault(t => Str(t, "id") == parte);
                    rows = tipoFaq == null ? new JsonNode[0] : tipoFaq["opciones"].AsArray().Select(o => FaqNodo(o, tipoFaq, codPais, nombrePais, null)).ToArray();
                    break;
                case "PRODUCTO":
                    rows = State["productos"].AsArray().Select((p, i) => (JsonNode)new JsonObject
                    { ["areaPais"] = codPais, ["nombrePais"] = nombrePais, ["nombreProducto"] = Str(p, "nombre"), ["estado"] = "ALTA", ["coduso"] = Str(p, "codUso") }).ToArray();
                    break;
                case "SERVICIOSHLR":
                    rows = State["serviciosHlr"].AsArray().Select(s => (JsonNode)new JsonObject
                    {
                        ["tcamtserviciohlrid"] = Str(s, "id"), ["areaPais"] = codPais, ["nombrePais"] = nombrePais, ["codigoServicio"] = Str(s, "codigo"),
                        ["descripcionServicio"] = Str(s, "descripcion"), ["nombreServicio"] = Str(s, "nombre"), ["accion"] = Str(s, "accion")
                    }).ToArray();
                    break;
                case "TARJETASVALIDAS":
                    rows = State["tarjetasValidas"].AsArray().Select(t => (JsonNode)new JsonObject
                    {
                        ["areapais"] = codPais, ["tcamttarjetacreditoid"] = Str(t, "id"), ["nombre"] = Str(t, "nombre"),
                        ["estado"] = "ALTA", ["longitud_tarjeta"] = Str(t, "longitud"), ["longitud_cvv"] = Str(t, "cvv")
                    }).ToArray();
                    break;
                case "TIPOPAQUETE":
                    rows = State["tiposPaquete"].AsArray().Select(t => (JsonNode)new JsonObject
                    {
                        ["areaPais"] = codPais, ["nombrePais"] = nombrePais, ["tcElrevanTipoPaqueteId"] = Str(t, "id"), ["nombre"] = Str(t, "nombre"),
                        ["descripcion"] = Str(t, "descripcion"), ["img64"] = BlankPng, ["orden"] = Int(t, "orden")
                    }).ToArray();
                    break;
                case "PUBLICIDAD":
                    var uso = int.Parse(parte ?? "0");
                    rows = State["publicidad"].AsArray().Where(p => Int(p, "codUso") == uso)
                        .SelectMany(p => new[] { "androidSmall", "androidMedium", "androidLarge", "iosSmall", "iosMedium", "iosLarge" }.Select(g => (JsonNode)new JsonObject
                        {
                            ["areaPais"] = codPais, ["nombrePais"] = nombrePais, ["nombreAgrupacion"] = g, ["nombrePublicidad"] = Str(p, "nombre"),
                            ["url"] = "http://" + r.Host + "/img/" + Str(p, "imagen") + ".png", ["animacion"] = "0", ["caduca"] = "NO",
                            ["inicio"] = "20200101000000", ["fin"] = "30000101000000", ["vinculo"] = HostIn(Str(p, "vinculo"), r)
                        })).ToArray();
                    break;
                case "REDES":
                    rows = State["redes"].AsArray().Select((x, i) => (JsonNode)new JsonObject
                    {
                        ["area"] = codPais, ["nombre"] = nombrePais, ["tcamtredesid"] = i + 1, ["nombre_red"] = Str(x, "nombre"), ["descripcion"] = Str(x, "nombre"),
                        ["url_imagen"] = "http://" + r.Host + "/img/" + Str(x, "imagen") + ".png", ["url"] = HostIn(Str(x, "url"), r)
                    }).ToArray();
                    break;
                case "PORTALAPLICACIONES":
                    rows = State["aplicaciones"].AsArray().Select((x, i) => (JsonNode)new JsonObject
                    {
                        ["area"] = codPais, ["nombre"] = nombrePais, ["tcamtportalappid"] = i + 1, ["nombre_app"] = Str(x, "nombre"),
                        ["icono"] = "http://" + r.Host + "/img/" + Str(x, "icono") + ".png", ["descripcion"] = Str(x, "descripcion"), ["orden"] = i + 1,
                        ["bundles"] = new JsonArray(new JsonObject { ["nombre_sisop"] = "ANDROID", ["bundle"] = Str(x, "bundle"), ["tienda"] = HostIn(Str(x, "tienda"), r) })
                    }).ToArray();
                    break;
                default:
                    return A(null, -1, "Catálogo no existe");
            }
            return A(new JsonArray(rows));
        }

        /// <summary>
        /// The labels of one screen. Each label's value is data (by default its own name); a value may be a
        /// string or {valor, activoLateral}; "{host}" in a value becomes this server's address.
        /// </summary>
        JsonNode[] Etiquetas(Req r, string pantalla)
        {
            var codPantalla = Int(State["pantallas"], pantalla);
            var etiquetas = State["etiquetas"][pantalla]?.AsObject();
            if (etiquetas == null || codPantalla == 0) return new JsonNode[0];
            return etiquetas.Select((kv, i) =>
            {
                var valor = HostIn(kv.Value is JsonObject o ? Str(o, "valor") : kv.Value.ToString(), r);
                return (JsonNode)new JsonObject
                {
                    ["areapais"] = r["pais"], ["nombrecanal"] = "ELREVAN", ["id_dispositivo_pantalla"] = codPantalla, ["nombrepantalla"] = pantalla,
                    ["id_dispositivo"] = (codPantalla * 1000 + i + 1).ToString(), ["nombre"] = kv.Key, ["activo"] = "SI",
                    ["activoLateral"] = (kv.Value is JsonObject o2 ? Str(o2, "activoLateral") : null) ?? "NO",
                    ["listadoProducto"] = new JsonArray(new JsonObject { ["cod_uso"] = 1, ["etiqueta"] = valor, ["orden"] = (i + 1).ToString() })
                };
            }).ToArray();
        }

        /// <summary>A FAQ/stores/roaming node; a child names its parent's id in tcamtfaqid_padre (roots have none: the app hangs them under the type).</summary>
        static JsonNode FaqNodo(JsonNode o, JsonNode tipo, string codPais, string nombrePais, int? padre)
        {
            var hijos = (o["hijos"]?.AsArray() ?? new JsonArray()).Select(h => FaqNodo(h, tipo, codPais, nombrePais, Int(o, "id"))).ToArray();
            var n = new JsonObject
            {
                ["areapais"] = codPais, ["tcamtfaqtipoid"] = Int(tipo, "id"), ["nombretipo"] = Str(tipo, "nombre"),
                ["tcamtfaqid"] = Int(o, "id"), ["nombre"] = Str(o, "nombre"), ["descripcion"] = Str(o, "descripcion") ?? "", ["tipo_vista"] = Int(tipo, "tipo"),
                ["listadoTotalHijos"] = hijos.Length, ["orden"] = Int(o, "orden"), ["latitud"] = Str(o, "latitud") ?? "", ["longitud"] = Str(o, "longitud") ?? "",
                ["listadoHijos"] = new JsonArray(hijos)
            };
            if (padre != null) n["tcamtfaqid_padre"] = padre;
            return n;
        }

        /// <summary>
        /// Packages on sale for the line type (codEquipo) and channel asked for. Only a line with a balance
        /// (prepaid 3, hybrid 10) buys with it (tipo_compra_paquete 1) and only a line with a bill (postpaid 2, hybrid 10) on it.
        /// </summary>
        JsonObject CatalogoPaquetes(Req r)
        {
            int equipo = int.TryParse(r["equipo"], out var e) ? e : 0;
            var canal = r["canal"].Replace("FS", "");
            var rows = State["paquetes"].AsArray()
                .Where(p => (Str(p, "canal") ?? "ELREVAN").Equals(canal, StringComparison.OrdinalIgnoreCase)
                            && (p["codUso"] == null || p["codUso"].AsArray().Any(u => (int)u == equipo)))
                .Select(p =>
                {
                    var bolsas = (p["bolsas"]?.AsArray() ?? new JsonArray()).Select(b => (JsonNode)new JsonObject { ["cod_bolsa"] = (int)b }).ToArray();
                    return (JsonNode)new JsonObject
                    {
                        ["tcamttipopaqueteid"] = Int(p, "tipo"),
                        ["tcamtsubtipopaqueteid"] = p["subtipo"] == null ? null : Int(p, "subtipo"), ["nombre_subtipo"] = Str(p, "nombreSubtipo") ?? "",
                        ["orden_subtipo"] = Int(p, "ordenSubtipo"), ["tcamtpaqueteid"] = Int(p, "id"), ["titulo"] = Str(p, "titulo"), ["descripcion"] = Str(p, "descripcion"),
                        ["sms_cargo"] = Str(p, "smsCargo") ?? "", ["precio"] = Num(p, "precio"), ["preciof"] = Amount(r.Pais, Num(p, "precio")),
                        ["nivel_bolsa"] = Int(p, "nivelBolsa"), ["orden"] = Int(p, "orden"), ["tipo_compra_paquete"] = equipo == 2 && Int(p, "tipoCompra") == 1 ? 0 : Int(p, "tipoCompra"),
                        ["sn_recurrente"] = Int(p, "snRecurrente"), ["sn_terceros"] = Int(p, "snTerceros"), ["sn_credito"] = Int(p, "snCredito"),
                        ["sn_recurrente_credito"] = Int(p, "snRecurrenteCredito"), ["sn_factura"] = equipo == 3 ? 0 : Int(p, "snFactura"),
                        ["listadoBolsa"] = new JsonArray(bolsas),
                        ["clave_tercero"] = Str(p, "claveTercero") ?? "", ["clave_factura"] = Str(p, "claveFactura") ?? "", ["clave_credito"] = Str(p, "claveCredito") ?? ""
                    };
                }).ToArray();
            return A(new JsonArray(rows));
        }

        /// <summary>The one blank placeholder image (a white 64x32 PNG) for every banner, icon, base64 image and map.</summary>
        const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAEAAAAAgCAIAAAAt/+nTAAAAM0lEQVR42u3PMQ0AAAwDoPo33WrYuQQckD4XAQEBAQEBAQEBAQEBAQEBAQEBAQEBAYGrAX6h6VrZbbgHAAAAAElFTkSuQmCC";
    }

    static class JsonExt
    {
        public static JsonObject Also(this JsonObject o, Action<JsonObject> a) { a(o); return o; }
    }
}
