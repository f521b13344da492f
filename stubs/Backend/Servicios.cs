// Stand-in for the operator's backend: line services, favourite numbers, notifications, referrals, benefits, Cybeno code,
// data sharing and "planes a la medida".
using System.Globalization;
using System.Text.Json.Nodes;

namespace Backend
{
    public partial class BackendServer
    {
        void MapServicios()
        {
            const string tail = "ELREVAN/{ver}/{token}";
            // Services of the line (HLR switches and MTH services); in El Salvador a navigation block answers -3303 first.
            On("GET /director/micuenta/consultarservicios/{pais}/{tel}/" + tail, r => ConLinea(r, l =>
            {
                if (r.Pais == 503 && Str(l, "aplicaBloqueoNav") == "true") return MT(r, "-3303", "Su línea tiene la navegación bloqueada");
                return MT(r).Also(o => o["servicios"] = new JsonArray(Arr(l, "servicios").Select(s => (JsonNode)new JsonObject
                {
                    ["codServicio"] = Str(s, "codigo"), ["descServicio"] = Str(s, "descripcion"), ["estado"] = Str(s, "estado"), ["estadoTransaccion"] = Str(s, "visible") ?? "1",
                    ["tipo"] = Str(s, "tipo") ?? "HLR", ["url"] = HostIn(Str(s, "url"), r) ?? ""
                }).ToArray()));
            }));
            On("GET /director/micuenta/activardesactivarservicios/{pais}/{tel}/{servicio}/{estado}/{canal}/{ver}/{token}", r => ConLinea(r, l =>
            {
                var s = Arr(l, "servicios").FirstOrDefault(x => Str(x, "codigo") == r["servicio"]);
                if (s == null) return MT(r, NoEncontrado, "El servicio " + r["servicio"] + " no existe en su línea");
                if (r["estado"] == "2") Movimiento(l, "SERVICIO", 0, "Reinicio de " + Str(s, "descripcion"));
                else s["estado"] = r["estado"] == "1" ? "ACTIVO" : "INACTIVO";
                var aut = NextId("autorizacion").ToString();
                return MT(r, "0", "Solicitud aplicada al servicio " + Str(s, "descripcion")).Also(o => o["numAutorizacion"] = aut);
            }));
            On("GET /director/misservicios/bloqueonavegacion/{pais}/{tel}/" + tail, r => ConLinea(r, l =>
            {
                if (Str(l, "aplicaBloqueoNav") != "true") return MT(r, NoDisponible, "Su línea no tiene la navegación bloqueada");
                l["aplicaBloqueoNav"] = "false";
                return MT(r, "0", "Navegación desbloqueada").Also(o => o["numAutorizacion"] = NextId("autorizacion").ToString());
            }));

            // Favourite numbers, kept per list.
            On("GET /director/misservicios/numerosfavoritos/{pais}/{tel}/" + tail, r => ConLinea(r, l => MT(r).Also(o => o["listado"] = new JsonArray(Arr(l, "favoritos").Select(f =>
            {
                var lista = ListaFavoritos(Str(f, "codLista"));
                return (JsonNode)new JsonObject
                {
                    ["codGrupo"] = Str(lista, "grupo"), ["grupo"] = Str(lista, "nombreGrupo"), ["desGrupo"] = Str(lista, "nombreGrupo"), ["desLista"] = Str(lista, "descripcion"),
                    ["codLista"] = Str(lista, "codigo"), ["lista"] = Str(lista, "nombre"), ["numero"] = Str(f, "numero"), ["puedeModificar"] = "1", ["puedeEliminar"] = "1"
                };
            }).ToArray()))));
            On("GET /director/misservicios/validarlistasnumfav/{pais}/{tel}/" + tail, r => ConLinea(r, l => MT(r).Also(o => o["listaNumFavoritos"] = new JsonArray(State["listasFavoritos"].AsArray()
                .Where(x => Arr(l, "favoritos").Count(f => Str(f, "codLista") == Str(x, "codigo")) < Int(x, "maximo"))
                .Select(x => (JsonNode)new JsonObject { ["codigoLista"] = Str(x, "codigo"), ["nombre"] = Str(x, "nombre"), ["descripcion"] = Str(x, "descripcion") }).ToArray()))));
            On("GET /director/misservicios/ingresonumfav/{pais}/{tel}/{numero}/{lista}/" + tail, r => ConLinea(r, l =>
            {
                var error = ValidarFavorito(r, l, r["numero"], r["lista"]);
                if (error != null) return error;
                Arr(l, "favoritos").Add(new JsonObject { ["codLista"] = r["lista"], ["numero"] = r["numero"] });
                return MT(r, "0", "Número " + r["numero"] + " agregado").Also(o => o["numAutorizacion"] = NextId("autorizacion").ToString());
            }));
            On("GET /director/misservicios/modificarnumfav/{pais}/{tel}/{anterior}/{numero}/{lista}/" + tail, r => ConLinea(r, l =>
            {
                var f = Arr(l, "favoritos").FirstOrDefault(x => Str(x, "numero") == r["anterior"] && Str(x, "codLista") == r["lista"]);
                if (f == null) return MT(r, NoEncontrado, "El número " + r["anterior"] + " no está en la lista");
                var error = ValidarFavorito(r, l, r["numero"], r["lista"], f);
                if (error != null) return error;
                f["numero"] = r["numero"];
                return MT(r, "0", "Número modificado").Also(o => o["numAutorizacion"] = NextId("autorizacion").ToString());
            }));
            On("GET /director/misservicios/eliminarnumfav/{pais}/{tel}/{numero}/{lista}/" + tail, r => ConLinea(r, l =>
            {
                var f = Arr(l, "favoritos").FirstOrDefault(x => Str(x, "numero") == r["numero"] && Str(x, "codLista") == r["lista"]);
                if (f == null) return MT(r, NoEncontrado, "El número " + r["numero"] + " no está en la lista");
                Arr(l, "favoritos").Remove(f);
                return MT(r, "0", "Número " + r["numero"] + " eliminado").Also(o => o["numAutorizacion"] = NextId("autorizacion").ToString());
            }));

            // Notifications inbox (admon, no token).
            On("GET /admon/serviciosadmon/listadoNotificaciones/{pais}/{tel}", r => ConNotificaciones(r, l => A(new JsonArray(Arr(l, "notificaciones").Select(n => (JsonNode)new JsonObject
            {
                ["areaPais"] = r["pais"], ["nombrePais"] = Str(Pais(r.Pais), "nombre"), ["tcamtpushnotid"] = Str(n, "id"), ["asunto"] = Str(n, "asunto"),
                ["leido"] = Str(n, "leido") ?? "NO", ["fechaProgramada"] = Str(n, "fecha")
            }).ToArray()))));
            On("GET /admon/serviciosadmon/listadoNotificacionesV2/{pais}/{tel}", r => ConNotificaciones(r, l => A(new JsonArray(Arr(l, "notificaciones")
                .Where(n => Str(n, "popup") != null && (Str(n, "leido") ?? "NO") == "NO").Select(n => (JsonNode)new JsonObject
                {
                    ["areaPais"] = r["pais"], ["nombrePais"] = Str(Pais(r.Pais), "nombre"), ["tcamtpushnotid"] = Str(n, "id"), ["num_telefono"] = r["tel"], ["asunto"] = Str(n, "asunto"),
                    ["cuerpo"] = Str(n, "cuerpo"), ["leido"] = "NO", ["fechaProgramada"] = Str(n, "fecha"), ["img64"] = "", ["mensaje_notificacion"] = Str(n, "cuerpo"),
                    ["url"] = HostIn(Str(n, "url"), r) ?? "", ["tipo_push_notificacion"] = Str(n, "popup"), ["valor_notificacion"] = HostIn(Str(n, "valor"), r) ?? ""
                }).ToArray()))));
            On("GET /admon/serviciosadmon/leerNotificacion/{pais}/{tel}/{id}", r => ConNotificaciones(r, l =>
            {
                var n = Arr(l, "notificaciones").FirstOrDefault(x => Str(x, "id") == r["id"]);
                if (n == null) return A(null, -1, "La notificación no existe");
                n["leido"] = "SI";
                return A(new JsonObject
                {
                    ["areaPais"] = r["pais"], ["nombrePais"] = Str(Pais(r.Pais), "nombre"), ["tcamtpushnotid"] = Str(n, "id"), ["asunto"] = Str(n, "asunto"), ["leido"] = "SI",
                    ["tipo"] = Str(n, "popup") ?? "BUZON", ["fechaProgramada"] = Str(n, "fecha"), ["cuerpo"] = Str(n, "cuerpo") ?? "",
                    ["img64"] = Str(n, "imagen") == null ? "" : BlankPng, ["url"] = HostIn(Str(n, "url"), r) ?? ""
                });
            }));
            On("GET /admon/serviciosadmon/eliminaNotificacion/{pais}/{tel}/{id}", r => ConNotificaciones(r, l =>
            {
                var n = Arr(l, "notificaciones").FirstOrDefault(x => Str(x, "id") == r["id"]);
                if (n == null) return A(null, -1, "La notificación no existe");
                Arr(l, "notificaciones").Remove(n);
                return A();
            }));

            // Referrals and benefits.
            On("GET /director/beneficiopromocion/consultabeneficios/{pais}/{tel}/" + tail, r => ConLinea(r, l => MT(r).Also(o => o["premioResponse"] = new JsonArray(State["premiosReferidos"].AsArray()
                .Select(p => (JsonNode)new JsonObject { ["descripcion"] = Str(p, "descripcion"), ["tcreferidopremioid"] = Str(p, "id") }).ToArray()))));
            On("GET /director/beneficiopromocion/consultareferidos/{pais}/{tel}/" + tail, r => ConLinea(r, l => MT(r).Also(o => o["wsReferido"] = new JsonArray(Arr(l, "referidos").Select(x => (JsonNode)new JsonObject
            {
                ["estado"] = Str(x, "estado"), ["fecha_Creacion"] = Str(x, "fecha"), ["fechaPortabilidad"] = Str(x, "fechaPortabilidad") ?? "", ["fechaPremiacion"] = Str(x, "fechaPremiacion") ?? "",
                ["nomReferido"] = Str(x, "nombre"), ["numBeneficiado"] = r["tel"], ["numReferido"] = Str(x, "numero"), ["premioId"] = Str(x, "premio"),
                ["tcPortTransacEstado"] = Str(x, "estado"), ["tcWsReferidoId"] = Str(x, "id")
            }).ToArray()))));
            On("GET /director/beneficiopromocion/ingresoreferidos/{pais}/{tel}/{beneficiado}/{referido}/{nombre}/{premio}/{producto}/" + tail, r => ConLinea(r, l =>
            {
                if (Lineas[r["referido"]] != null) return MT(r, "-6001", "El número " + r["referido"] + " ya es cliente Cybeno");
                if (Arr(l, "referidos").Any(x => Str(x, "numero") == r["referido"])) return MT(r, "-6002", "El número " + r["referido"] + " ya fue referido");
                if (!State["premiosReferidos"].AsArray().Any(p => Str(p, "id") == r["premio"])) return MT(r, "-6003", "El premio elegido no existe");
                Arr(l, "referidos").Add(new JsonObject
                {
                    ["id"] = NextId("referido").ToString(), ["numero"] = r["referido"], ["nombre"] = r["nombre"], ["premio"] = r["premio"], ["producto"] = r["producto"],
                    ["beneficiado"] = r["beneficiado"], ["estado"] = "INGRESADO", ["fecha"] = DateTime.Now.ToString("dd/MM/yyyy")
                });
                return MT(r, "0", "Referido " + r["nombre"] + " registrado");
            }));
            On("GET /admon/serviciosadmon/beneficio/{pais}/{tel}/{nombre}/{beneficio}", r =>
            {
                var l = Lineas[r["tel"]]?.AsObject();
                if (l == null || Arr(l, "beneficiosSolicitados").Any(b => b.ToString() == r["beneficio"])) return A(null, -1, "El beneficio ya fue solicitado");
                Arr(l, "beneficiosSolicitados").Add(r["beneficio"]);
                return A();
            });

            // Cybeno code (a short alias of the line).
            On("GET /director/misservicios/consultacodcybeno/{pais}/{tel}/{x}/{y}/" + tail, r => ConLinea(r, l => MT(r).Also(o =>
            {
                o["codigoCybeno"] = Str(l, "codigoCybeno") ?? ""; o["terminos"] = Str(State, "terminosCodigoCybeno");
            })));
            On("GET /director/misservicios/asigmodifcodcybeno/{pais}/{tel}/{codigo}/{x}/{y}/" + tail, r => ConLinea(r, l =>
            {
                var c = r["codigo"].Trim();
                // The app sends a blank code to ask for a new one and the line's own code to change it: both get a new code.
                if (c.Length == 0 || c == Str(l, "codigoCybeno"))
                    do c = "CYB" + NextId("codigoCybeno"); while (Lineas.Any(kv => string.Equals(Str(kv.Value, "codigoCybeno"), c, StringComparison.OrdinalIgnoreCase)));
                if (c.Length < 4 || c.Length > 12 || !c.All(char.IsLetterOrDigit)) return MT(r, "-6201", "El código debe tener de 4 a 12 letras o números");
                if (Lineas.Any(kv => kv.Key != r["tel"] && string.Equals(Str(kv.Value, "codigoCybeno"), c, StringComparison.OrdinalIgnoreCase)))
                    return MT(r, "-6202", "El código " + c + " ya está en uso");
                l["codigoCybeno"] = c;
                return MT(r, "0", "Código asignado").Also(o => o["codigoCybeno"] = c);
            }));

            // Data sharing: a shared bonus split among secondary numbers.
            On("GET /director/midatasharing/estasuscrito/{pais}/{tel}/" + tail, r => ConLinea(r, l =>
            {
                return MT(r).Also(o => o["estaSuscrito"] = l["dataSharing"] != null);
            }));
            On("GET /director/midatasharing/obtdatasharinginfo/{pais}/{tel}/" + tail, r => ConDataSharing(r, (l, ds) => MT(r).Also(o =>
            {
                o["multiploDistribucion"] = Int(ds, "multiplo");
                o["postPaidInfoDataSharing"] = new JsonObject { ["everythingMigrated"] = true, ["postPaid"] = Str(l, "codUso") != "3", ["step"] = Int(ds, "multiplo") };
                o["infoDataSharing"] = new JsonObject
                {
                    ["modalityId"] = Str(ds, "modalidad") == "MULTIDISPOSITIVO" ? "1" : "2", ["userAmount"] = Int(ds, "maxUsuarios").ToString(),
                    ["bonusList"] = new JsonArray(Arr(ds, "bolsas").Select(b => (JsonNode)new JsonObject
                    {
                        ["active"] = Distribuciones(b, "ACTIVE"), ["pending"] = Distribuciones(b, "PENDING"), ["amount"] = Qty(Num(b, "amount")), ["amountType"] = Str(b, "amountType"),
                        ["bonus"] = Str(b, "id"), ["id"] = Str(b, "id"), ["name"] = Str(b, "nombre")
                    }).ToArray())
                };
            })));
            foreach (var op in new[] { "obtnumcliente", "obtlistnumsecundario" })
                On("GET /director/midatasharing/" + op + "/{pais}/{tel}/" + tail, r => ConDataSharing(r, (l, ds) => MT(r).Also(o => o["phoneDto"] = new JsonArray(
                    (op == "obtlistnumsecundario" ? Arr(ds, "secundarios").Select(s => s.ToString())
                        : Lineas.Where(kv => Str(kv.Value, "codCliente") == Str(l, "codCliente") && kv.Key != r["tel"]).Select(kv => kv.Key))
                    .Select(t => (JsonNode)new JsonObject { ["phone"] = t, ["subscriberId"] = Str(Lineas[t], "numAbonado") ?? "0" }).ToArray()))));
            On("GET /director/midatasharing/validarnumero/{pais}/{tel}/{numero}/" + tail, r => ConDataSharing(r, (l, ds) =>
            {
                var n = Lineas[r["numero"]];
                var ok = n != null && Int(n, "pais") == r.Pais && r["numero"] != r["tel"];
                return MT(r, ok ? "0" : DestinoInvalido, ok ? null : "El número " + r["numero"] + " no puede recibir datos compartidos").Also(o =>
                {
                    o["subscriberId"] = ok ? Int(n, "numAbonado") : 0;
                    if (ok && !Arr(ds, "secundarios").Any(s => s.ToString() == r["numero"])) Arr(ds, "secundarios").Add(r["numero"]);
                });
            }));
            On("POST /director/midatasharing/validabolsaafectada", r => ConDataSharing(r, (l, ds) =>
            {
                var telefonos = (r.Body["telefonos"]?.AsArray() ?? new JsonArray()).Select(t => t.ToString()).ToList();
                return MT(r).Also(o => o["bolsasValidadas"] = new JsonArray(Arr(ds, "bolsas").Select(b => (JsonNode)new JsonObject
                {
                    ["idBolsa"] = Str(b, "id"), ["afectada"] = Arr(b, "distribuciones").Any(d => telefonos.Contains(Str(d, "phone")))
                }).ToArray()));
            }));
            foreach (var op in new[] { "distribuirbolsamanual", "distribuirbolsaauto" })
                On("POST /director/midatasharing/" + op, r => ConDataSharing(r, (l, ds) =>
                {
                    var reparto = (r.Body["distribucion"]?.AsArray() ?? new JsonArray()).GroupBy(d => Str(d, "bonusId")).ToList();
                    foreach (var g in reparto)
                    {
                        var b = Arr(ds, "bolsas").FirstOrDefault(x => Str(x, "id") == g.Key);
                        if (b == null) return MT(r, NoEncontrado, "La bolsa " + g.Key + " no existe");
                        // A shared bonus (distributionTypeId 1) gives each line the whole bonus; a split one (2) shares it out.
                        var compartida = Str(r.Body, "distributionTypeId") == "1";
                        if ((compartida ? g.Max(d => ParseNum(Str(d, "quota"))) : g.Sum(d => ParseNum(Str(d, "quota")))) > Num(b, "amount"))
                            return MT(r, "-6101", "La distribución excede la bolsa " + Str(b, "nombre"));
                    }
                    foreach (var g in reparto)
                    {
                        var b = Arr(ds, "bolsas").First(x => Str(x, "id") == g.Key);
                        b["distribuciones"] = new JsonArray(g.Select(d => (JsonNode)new JsonObject
                        {
                            ["phone"] = Str(d, "phone"), ["subscriberId"] = Str(d, "subscriberId"), ["quota"] = ParseNum(Str(d, "quota")), ["quotaType"] = Str(d, "quotaType") ?? Str(b, "amountType"),
                            ["estado"] = "PENDING", ["tipo"] = Str(r.Body, "distributionTypeId")
                        }).ToArray());
                    }
                    return MT(r, "0", "Distribución registrada").Also(o => o["bolsasValidadas"] = new JsonArray(reparto.Select(g => (JsonNode)new JsonObject { ["idBolsa"] = g.Key, ["afectada"] = true }).ToArray()));
                }));

            // "Planes a la medida": a group balance split among the group's lines.
            On("GET /director/misservicios/grptelasocplanmedida/{pais}/{tel}/{tel2}/{modo}/" + tail, r => ConPlanMedida(r, (l, pm) => MT(r).Also(o =>
            {
                o["saldoDisponibleAsignacionSaldos"] = Num(pm, "disponible");
                o["grupoPlanMedida"] = new JsonArray(Arr(pm, "grupos").Select(g => (JsonNode)new JsonObject
                {
                    ["codGrupo"] = Str(g, "codigo"), ["descripcion"] = Str(g, "descripcion"), ["saldo_bolsa"] = Money(Num(g, "saldo")),
                    ["detalleNumero"] = new JsonArray(Arr(g, "numeros").Select(n => (JsonNode)new JsonObject
                    {
                        ["telefono"] = Str(n, "telefono"), ["saldoDistribuido"] = Money(Num(n, "saldo")), ["fechaUltimaModificacion"] = Str(n, "fecha") ?? "", ["usuario"] = Str(n, "usuario") ?? "ELREVAN"
                    }).ToArray())
                }).ToArray());
            })));
            On("GET /director/misservicios/asignacionsaldos/{pais}/{tel}/{tel2}/{destino}/{monto}/" + tail, r => ConPlanMedida(r, (l, pm) =>
            {
                var monto = ParseNum(r["monto"]);
                var g = Arr(pm, "grupos").FirstOrDefault(x => Arr(x, "numeros").Any(y => Str(y, "telefono") == r["destino"]));
                var n = g == null ? null : Arr(g, "numeros").First(x => Str(x, "telefono") == r["destino"]);
                if (n == null) return MT(r, DestinoInvalido, "El número " + r["destino"] + " no pertenece a sus grupos");
                if (monto == 0 || monto > Num(pm, "disponible") || Num(n, "saldo") + monto < 0) return MT(r, SaldoInsuficiente, "El monto excede el saldo disponible");
                pm["disponible"] = Math.Round(Num(pm, "disponible") - monto, 2);
                n["saldo"] = Math.Round(Num(n, "saldo") + monto, 2);
                // The assigned balance goes into the group's bonus with the line's share.
                g["saldo"] = Math.Round(Num(g, "saldo") + monto, 2);
                n["fecha"] = Now();
                return MT(r, "0", "Saldo asignado al número " + r["destino"]);
            }));
            On("POST /director/misservicios/distribucionsaldos", r => ConPlanMedida(r, (l, pm) =>
            {
                var partes = (Str(r.Body, "saldosDistribuidos") ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries);
                var g = Arr(pm, "grupos").FirstOrDefault(x => Str(x, "codigo") == partes.FirstOrDefault());
                if (g == null) return MT(r, NoEncontrado, "El grupo no existe");
                var nuevos = new Dictionary<string, double>();
                foreach (var p in partes.Skip(1))
                {
                    var i = p.LastIndexOf('-');
                    if (i <= 0 || !double.TryParse(p.Substring(i + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) return MT(r, "-6301", "Distribución no válida: " + p);
                    nuevos[p.Substring(0, i)] = v;
                }
                if (nuevos.Values.Sum() > Num(g, "saldo") + 0.001) return MT(r, SaldoInsuficiente, "La distribución excede el saldo del grupo");
                foreach (var kv in nuevos)
                {
                    var n = Arr(g, "numeros").FirstOrDefault(x => Str(x, "telefono") == kv.Key);
                    if (n == null) return MT(r, DestinoInvalido, "El número " + kv.Key + " no pertenece al grupo");
                    n["saldo"] = kv.Value; n["fecha"] = Now();
                }
                return MT(r, "0", "Distribución aplicada");
            }));

            On("GET /director/openchat/prueba/{pais}/ELREVAN/registroIngresoChatInbenta/{tel}/{equipo}/{evento}/{ip}/{ver}/{x}", r =>
            {
                var id = NextId("chat").ToString();
                Arr(State, "ingresosChat").Add(new JsonObject { ["id"] = id, ["telefono"] = r["tel"], ["equipo"] = r["equipo"], ["fecha"] = Now() });
                return new JsonObject { ["logid"] = id };
            }, false);
            On("GET /chat", r => new Raw { ContentType = "text/html; charset=utf-8", Bytes = System.Text.Encoding.UTF8.GetBytes("<html><body><h1>Chat Cybeno</h1><p>" + r.Query["numero"] + "</p></body></html>") }, false);
        }

        JsonObject ListaFavoritos(string codigo) => State["listasFavoritos"].AsArray().FirstOrDefault(x => Str(x, "codigo") == codigo)?.AsObject();

        JsonObject ValidarFavorito(Req r, JsonObject l, string numero, string codLista, JsonNode actual = null)
        {
            var lista = ListaFavoritos(codLista);
            if (lista == null) return MT(r, NoEncontrado, "La lista " + codLista + " no existe");
            if (numero.Length != Int(Pais(r.Pais), "maxNumero") || !numero.All(char.IsDigit)) return MT(r, "-6401", "El número " + numero + " no es válido");
            if (numero == r["tel"]) return MT(r, "-6402", "No puede agregar su propio número");
            if (Arr(l, "favoritos").Any(f => f != actual && Str(f, "numero") == numero)) return MT(r, "-6403", "El número " + numero + " ya es favorito");
            if (actual == null && Arr(l, "favoritos").Count(f => Str(f, "codLista") == codLista) >= Int(lista, "maximo")) return MT(r, "-6404", "La lista " + Str(lista, "nombre") + " está llena");
            return null;
        }

        /// <summary>Runs a handler on the line of {tel} for the admon routes (notifications, bill alert, subscriptions, offers); an unknown number answers -9411.</summary>
        JsonObject ConNotificaciones(Req r, Func<JsonObject, JsonObject> f)
        {
            var l = Lineas[r["tel"]]?.AsObject();
            return l == null ? A(null, NumeroNoExiste, "El número " + r["tel"] + " no existe") : f(l);
        }

        JsonObject ConDataSharing(Req r, Func<JsonObject, JsonObject, JsonObject> f) => ConLinea(r, l =>
            l["dataSharing"] is JsonObject ds ? f(l, ds) : MT(r, NoDisponible, "Su plan no incluye Data Sharing"));

        JsonObject ConPlanMedida(Req r, Func<JsonObject, JsonObject, JsonObject> f) => ConLinea(r, l =>
            l["planMedida"] is JsonObject pm && Str(l, "aplicaPlanMedida") == "true" ? f(l, pm) : MT(r, NoDisponible, "Su plan no es un plan a la medida"));

        static JsonArray Distribuciones(JsonNode b, string estado) => new JsonArray(Arr(b, "distribuciones").Where(d => (Str(d, "estado") ?? "ACTIVE") == estado).Select((d, i) => (JsonNode)new JsonObject
        {
            ["bonusId"] = Str(b, "id"), ["distributionType"] = Str(d, "tipo") ?? "1", ["id"] = (i + 1).ToString(), ["phone"] = Str(d, "phone"),
            ["quota"] = Qty(Num(d, "quota")), ["quotaType"] = Str(d, "quotaType"), ["subscriberId"] = Str(d, "subscriberId")
        }).ToArray());
    }
}
