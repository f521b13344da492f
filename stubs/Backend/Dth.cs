// Stand-in for the operator's backend: Cybeno TV (DTH) catalogues, sign-up sale, service orders and account changes.
using System.Text.Json.Nodes;

namespace Backend
{
    public partial class BackendServer
    {
        void MapDth()
        {
            // Catalogues for a new or logged customer: ".../{pais}/NULL/{ver}/NULL/ELREVAN..." or ".../{pais}/{tel}/{ver}/{token}/ELREVAN...".
            void dth(string op, Func<Req, JsonNode, JsonObject> f, string extra = "") =>
                On("GET /director/DTH/" + op + "/{pais}/{tel}/{ver}/{token}/ELREVAN" + extra, r => f(r, State["dth"]));
            dth("obtenertiposid", (r, d) => MT(r).Also(o => o["identificaciones"] = Lista(d["tiposId"], "codIdentificacion")));
            dth("obtenerregiones", (r, d) => MT(r).Also(o => o["regiones"] = Lista(d["regiones"], "codRegion")));
            dth("obtenerprovincias", (r, d) => Region(r, d) is JsonNode reg ? MT(r).Also(o => o["provincias"] = Lista(reg["provincias"], "codProvincia")) : MT(r, NoEncontrado, "La región no existe"), "/{region}");
            dth("obtenerciudades", (r, d) => Provincia(r, d) is JsonNode p ? MT(r).Also(o => o["ciudades"] = Lista(p["ciudades"], "codCiudad")) : MT(r, NoEncontrado, "La provincia no existe"), "/{region}/{provincia}");
            dth("obtenercomunas", (r, d) =>
            {
                var c = Provincia(r, d)?["ciudades"]?.AsArray().FirstOrDefault(x => Str(x, "cod") == r["ciudad"]);
                return c == null ? MT(r, NoEncontrado, "La ciudad no existe") : MT(r).Also(o => o["comunas"] = Lista(c["comunas"], "codComuna"));
            }, "/{region}/{provincia}/{ciudad}");
            dth("obtenertiposplanes", (r, d) => MT(r).Also(o => o["paquetes"] = new JsonArray(d["planes"].AsArray().Select(p => PlanDth(r, p)).ToArray())));
            dth("consultardecos", (r, d) => MT(r).Also(o =>
            {
                o["cantidadMaxima"] = Str(d, "cantidadMaximaDecos");
                o["decos"] = new JsonArray(d["decos"].AsArray().Select(x => (JsonNode)new JsonObject
                {
                    ["tcamtdthconfdecoid"] = Int(x, "id"), ["cod_plan_tarif"] = Str(x, "codPlanTarif"), ["precio"] = Num(x, "precio"), ["titulo"] = Str(x, "titulo"),
                    ["descripcion"] = Str(x, "descripcion"), ["tipo_equipo"] = Str(x, "tipoEquipo"), ["orden"] = Int(x, "id"), ["tcamtpais"] = r.Pais, ["creado_el"] = "",
                    ["creado_por"] = "", ["cod_articulo"] = Int(x, "codArticulo"), ["tipo_deco"] = Str(x, "tipoDeco") ?? "", ["usuario"] = "ELREVAN",
                    ["cod_moneda"] = Str(Pais(r.Pais), "codMon"), ["moneda"] = Moneda(r.Pais)
                }).ToArray());
            }));
            dth("obtenerzonasdecobertura", (r, d) => MT(r).Also(o => o["zonasDeCobertura"] = new JsonArray(d["zonasCobertura"].AsArray().Select(z => (JsonNode)Strings(z)).ToArray())));
            dth("obtenerperiodosfinanciamiento", (r, d) => MT(r).Also(o => o["periodosFinanciamiento"] = new JsonArray(d["periodosFinanciamiento"].AsArray().Select(x => (JsonNode)x.ToString()).ToArray())));
            dth("obtenerordenesdeservicio", (r, d) =>
            {
                var u = FindUser(r["correo"]);
                return MT(r).Also(o => o["ordenesServicio"] = new JsonArray((u?["ordenesServicio"]?.AsArray() ?? new JsonArray()).Select(Clone).ToArray()));
            }, "/{correo}");
            On("GET /director/DTH/obtenerterminoscondiciones/{pais}", r =>
            {
                var num = "CT-" + NextId("contrato");
                Arr(State["dth"], "contratos").Add(new JsonObject { ["numContrato"] = num, ["aceptado"] = false });
                return M().Also(o => { o["condiciones"] = Str(State["dth"], "terminos"); o["numContrato"] = num; });
            }, false);
            On("POST /director/DTH/aceptarTerminosCondiciones", r =>
            {
                var c = Arr(State["dth"], "contratos").FirstOrDefault(x => Str(x, "numContrato") == Str(r.Body, "numContrato"));
                if (c == null) return M(NoEncontrado, "El contrato no existe");
                if (r.Body["aceptaTerminos"] is JsonValue v && !(bool)v) return M("-7002", "Debe aceptar los términos y condiciones");
                c["aceptado"] = true; c["correo"] = Str(r.Body, "correoElectronico");
                return M();
            }, false);
            On("GET /director/DTH/notificasms/{pais}/{tel0}/{ver}/{token0}/ELREVAN/{tel}", r =>
            {
                if (r["tel"].Length != Int(Pais(r.Pais), "maxNumero") || !r["tel"].All(char.IsDigit)) return M("-7003", "El número " + r["tel"] + " no es válido");
                var pin = new Random().Next(1000, 9999).ToString();
                Enviar(r["tel"], "Su PIN de contratación Cybeno TV es " + pin);
                return M().Also(o => { o["estado"] = 1; o["mensajeEnviado"] = "Se envió un PIN al " + r["tel"]; o["telefono"] = r["tel"]; o["pin"] = pin; });
            }, false);

            // Payments of the TV sale and account changes: gateway form (pagopgp) or a saved gateway card (pagotokenpgp); billing as in Pagos.cs.
            On("GET /director/DTH/pagopgp/{pais}/ELREVAN/{ver}/{tipoTarjeta}/{monto}/{correo}/{tel}/{operacion}", r =>
                Pasarela(r, LineaDth(r), "DTH", r["tel"], ParseNum(r["monto"]), false, r["correo"], r["tipoTarjeta"], null, r["operacion"]), false);
            On("GET /director/DTH/pagotokenpgp/{pais}/ELREVAN/{ver}/{monto}/{correo}/{tarjeta}/{tel}", r =>
            {
                var l = LineaDth(r);
                var t = TarjetaPGP(r, r["tarjeta"]);
                if (t.Error != null) return M(TarjetaInvalida, t.Error);
                var log = NuevoLog(l, "DTH", r["tel"], ParseNum(r["monto"]), t, r["correo"]);
                if (!Cobrar(log)) return M(Denegada, "Transacción denegada por el emisor de la tarjeta").Also(o => o["idLogTrans"] = Str(log, "id"));
                return M().Also(o =>
                {
                    o["numAutorizacion"] = Str(log, "numAut"); o["referencia"] = Str(log, "id"); o["idLogTrans"] = Str(log, "id");
                    o["respAcreditacion"] = Acreditacion(log);
                });
            }, false);
            On("POST /director/DTH/pagofinanciadocredix", r =>
            {
                var b = r.Body;
                var error = ValidarTarjeta(Str(b, "numTarjeta"), TipoDeNumero(Str(b, "numTarjeta")), (Str(b, "fechaVencimiento") ?? "").Split('/').FirstOrDefault(),
                                           (Str(b, "fechaVencimiento") ?? "").Split('/').LastOrDefault(), Str(b, "numCVV"));
                if (error != null) return M(TarjetaInvalida, error);
                var log = NuevoLog(LineaDth(r), "CREDIX", Str(b, "numTelefono"), ParseNum(Str(b, "importeTotal")), new Tarjeta { Pan = Mask(Str(b, "numTarjeta")), Tipo = "CREDIX" }, null, Str(b, "numCuotas"));
                if (!Cobrar(log)) return M(Denegada, "Financiamiento denegado por Credix");
                return M().Also(o => { o["numAutorizacion"] = Str(log, "numAut"); o["numReferenciaPago"] = Str(log, "id"); });
            }, false);
            On("POST /director/DTH/ingresarVenta", r =>
            {
                var b = r.Body;
                var d = State["dth"];
                var paquetes = b["paquetes"]?.AsArray() ?? new JsonArray();
                if (paquetes.Count == 0 || paquetes.Any(p => !d["planes"].AsArray().Any(x => Str(x, "cod") == Str(p, "codPaquete"))))
                    return M("-7004", "El plan elegido no existe");
                if ((b["decos"]?.AsArray().Count ?? 0) > Int(d, "cantidadMaximaDecos")) return M("-7005", "Supera la cantidad máxima de decodificadores");
                var correo = Str(b["venta"], "correo") ?? Str(b["pago"], "correo");
                var financiado = !string.IsNullOrEmpty(Str(b, "refPagoFinanciado"));
                var pagado = financiado ? Str(State["pgpLogs"]?[Str(b, "refPagoFinanciado")], "estado") == "APROBADA"
                                        : State["pgpLogs"]?.AsObject().Any(kv => Str(kv.Value, "tipo") == "DTH" && Str(kv.Value, "estado") == "APROBADA"
                                                                            && (Str(kv.Value, "email") == correo || Str(kv.Value, "destino") == Str(b, "numTelefono"))) == true;
                if (!pagado) return M("-7001", "No se encontró un pago aprobado para la venta");
                var venta = NextId("ventaDth").ToString();
                var orden = new JsonObject { ["id_orden_servicio"] = "OS" + NextId("ordenDth"), ["id_venta"] = venta, ["estado"] = "PENDIENTE", ["creado_el"] = DateTime.Now.ToString("dd/MM/yyyy") };
                var u = FindUser(correo);
                if (u != null) Arr(u, "ordenesServicio").Add(orden);
                Arr(d, "ventas").Add(new JsonObject { ["id"] = venta, ["correo"] = correo, ["telefono"] = Str(b, "numTelefono"), ["orden"] = Clone(orden), ["detalle"] = Clone(b) });
                return M("0", "Venta registrada. Orden de servicio " + Str(orden, "id_orden_servicio"));
            }, false);

            // Logged TV customers.
            const string dthTail = "/{pais}/{tel}/{ver}/{token}/ELREVAN/{tel2}";
            On("GET /director/DTH2/obtenerinfoclientedth" + dthTail, r => ConTv(r, (l, tv) => MT(r).Also(o =>
            {
                o["infoNumVirtual"] = new JsonObject
                {
                    ["codCliente"] = Int(l, "codCliente"), ["codCuenta"] = Int(l, "codCuenta"), ["numAbonado"] = Int(l, "numAbonado"), ["numVirtual"] = Int(tv, "numVirtual"),
                    ["segmento"] = 1, ["ventaId"] = Int(tv, "ventaId")
                };
                o["decosContratados"] = new JsonArray(Arr(tv, "decos").Select(x => (JsonNode)Strings(x)).ToArray());
                o["planes"] = new JsonArray(State["dth"]["planes"].AsArray().Where(p => Str(p, "tipo") == Str(l, "tipoClienteDTH")).Select(p => PlanDth(r, p)).ToArray());
                var plan = State["dth"]["planes"].AsArray().FirstOrDefault(p => Str(p, "cod") == Str(tv, "planActivo"));
                o["planActivo"] = new JsonObject { ["codigoPaquete"] = Str(plan, "cod"), ["descPaquete"] = Str(plan, "titulo") };
            })));
            On("GET /director/DTH2/obtenersuscripcionesactivasmth" + dthTail, r => ConTv(r, (l, tv) => MT(r).Also(o => o["suscripcionesActivasMTH"] = new JsonArray(Arr(tv, "suscripciones").Select(s => (JsonNode)new JsonObject
            {
                ["benefitCode"] = Str(s, "benefitCode"), ["phone"] = r["tel"], ["promotion"] = Str(s, "promotion"), ["promotionStartDate"] = Str(s, "inicio"), ["subscriptionStartIn"] = Str(s, "inicio"),
                ["subscriptionValidUntil"] = Str(s, "fin"), ["target"] = "DTH", ["totalDias"] = Int(s, "totalDias"), ["totalDiasConsumidos"] = Int(s, "consumidos"),
                ["totalDiasDisponibles"] = Int(s, "totalDias") - Int(s, "consumidos")
            }).ToArray()))));
            On("GET /director/DTH2/obtenerpaquetesdisponiblespospago" + dthTail, r => ConTv(r, (l, tv) => MT(r).Also(o => o["paquetesDisponibles"] = new JsonArray(State["dth"]["paquetesPospago"].AsArray().Select(x => (JsonNode)Strings(x)).ToArray()))));
            On("GET /director/DTH2/obtenercostocambioviviendaprepagado/{pais}/{tel}/{ver}/{token}/ELREVAN", r => ConTv(r, (l, tv) => MT(r).Also(o => o["costoCambioVivienda"] = Money(Num(State["dth"], "costoCambioVivienda")))));
            On("POST /director/DTH2/cambiodeplan", r => ConTv(r, (l, tv) =>
            {
                var plan = State["dth"]["planes"].AsArray().FirstOrDefault(p => Str(p, "cod") == Str(r.Body, "codPlanNuevo"));
                if (plan == null) return MT(r, NoEncontrado, "El plan elegido no existe");
                if (Str(plan, "cod") == Str(tv, "planActivo")) return MT(r, "-7006", "Ya tiene contratado ese plan");
                // tipoCambio "P": the change waits for the next bill, nothing is charged now.
                var cobro = Str(r.Body, "tipoCambio") == "P" ? null : CobroDth(r.Body["notificaCobro"], Num(plan, "precio"));
                if (cobro != null) return MT(r, "-7001", cobro);
                tv["planActivo"] = Str(plan, "cod");
                return MT(r, "0", "Cambio de plan a " + Str(plan, "titulo") + " registrado");
            }));
            On("POST /director/DTH2/cambiovivienda", r => ConTv(r, (l, tv) =>
            {
                var c = r.Body["cambioVivienda"];
                if (string.IsNullOrWhiteSpace(Str(c, "direccionInstalacion"))) return MT(r, "-7007", "La dirección de instalación es obligatoria");
                var cobro = Str(l, "tipoClienteDTH") == "PREPAGADO" ? CobroDth(c["notificaCobro"], Num(State["dth"], "costoCambioVivienda")) : null;
                if (cobro != null) return MT(r, "-7001", cobro);
                tv["direccion"] = Clone(c);
                tv["direccion"].AsObject().Remove("notificaCobro");
                return MT(r, "0", "Cambio de domicilio registrado");
            }));
            On("POST /director/DTH2/adquirirdecoadicional", r => ConTv(r, (l, tv) =>
            {
                var decos = r.Body["decos"]?.AsArray() ?? new JsonArray();
                if (decos.Count == 0) return MT(r, "-7008", "Debe elegir al menos un decodificador");
                if (Arr(tv, "decos").Count + decos.Count > Int(State["dth"], "cantidadMaximaDecos")) return MT(r, "-7005", "Supera la cantidad máxima de decodificadores");
                var cobro = CobroDth(r.Body["notificaCobro"], decos.Sum(x => ParseNum(Str(x, "impTarifa"))));
                if (cobro != null) return MT(r, "-7001", cobro);
                foreach (var x in decos)
                    Arr(tv, "decos").Add(new JsonObject
                    {
                        ["codArticulo"] = Str(x, "codArticulo"), ["estado"] = "PENDIENTE INSTALACION", ["tipoEquipo"] = Str(x, "tipoEquipo"), ["tipoStb"] = Str(x, "tipoDeco"),
                        ["descripcion"] = "Decodificador adicional", ["fechaInstalacion"] = "", ["numAbonado"] = Str(l, "numAbonado"), ["numVirtual"] = Str(tv, "numVirtual"),
                        ["numeroSC"] = "", ["numeroStb"] = ""
                    });
                var os = "OS" + NextId("ordenDth");
                return MT(r, "0", "Compra registrada. Orden " + os).Also(o => o["oSiD"] = os);
            }));
            // The app reads only the card (its token) the automatic debit is on.
            On("POST /director/DTH2/obtenerafiliacionda", r => ConTv(r, (l, tv) => M().Also(o =>
            {
                if (tv["debitoAutomatico"] is JsonNode da) o["cliente"] = new JsonObject { ["token"] = Str(da, "token") };
            })));
            On("POST /director/DTH2/modificartokenda", r => ConTv(r, (l, tv) =>
            {
                var p = r.Body["pago"];
                if (p == null || string.IsNullOrEmpty(Str(p, "token"))) return MT(r, TarjetaInvalida, "Debe elegir una tarjeta");
                tv["debitoAutomatico"] = new JsonObject { ["token"] = Str(p, "token") };
                return MT(r, "0", "Débito automático actualizado");
            }));
        }

        static JsonArray Lista(JsonNode items, string codigo) =>
            new JsonArray(items.AsArray().Select(x => (JsonNode)new JsonObject { [codigo] = Str(x, "cod"), ["descripcion"] = Str(x, "descripcion") }).ToArray());

        static JsonNode Region(Req r, JsonNode d) => d["regiones"].AsArray().FirstOrDefault(x => Str(x, "cod") == r["region"]);
        static JsonNode Provincia(Req r, JsonNode d) => Region(r, d)?["provincias"]?.AsArray().FirstOrDefault(x => Str(x, "cod") == r["provincia"]);

        JsonNode PlanDth(Req r, JsonNode p) => new JsonObject
        {
            ["tcamtdthpaquetesid"] = Int(p, "id"), ["cod_paquete"] = Str(p, "cod"), ["tipo_paquete"] = Str(p, "tipo"), ["precio_paquete"] = Num(p, "precio"), ["titulo"] = Str(p, "titulo"),
            ["descripcion"] = Str(p, "descripcion"), ["cantidad_canales"] = Int(p, "canales"), ["url_canales"] = "http://" + r.Host + "/web/canales/" + Str(p, "cod"),
            ["tcamtpais"] = r.Pais, ["creado_el"] = "", ["creado_por"] = "", ["cod_moneda"] = Str(Pais(r.Pais), "codMon"), ["moneda"] = Moneda(r.Pais)
        };

        /// <summary>The line of a TV request when there is one (a new customer has none: a placeholder carries the country).</summary>
        JsonObject LineaDth(Req r)
        {
            var tel = r["tel"] ?? r["numTelefono"];
            return Lineas[tel ?? ""]?.AsObject() ?? new JsonObject { ["numTelefono"] = tel ?? "0", ["pais"] = r.Pais > 0 ? r.Pais : int.TryParse(Str(r.Body, "codPais"), out var p) ? p : 0 };
        }

        JsonObject ConTv(Req r, Func<JsonObject, JsonObject, JsonObject> f) => ConLinea(r, l =>
            l["dth"] is JsonObject tv ? f(l, tv) : MT(r, NoDisponible, "La línea no es cliente Cybeno TV"));

        /// <summary>A TV change paid by card must name an approved charge (tipoCobro "C" with numAut); "E" is paid in cash at a store.</summary>
        string CobroDth(JsonNode cobro, double monto)
        {
            if (monto <= 0 || Str(cobro, "tipoCobro") == "E") return null;
            var aut = Str(cobro, "numAut");
            var ok = !string.IsNullOrEmpty(aut) && State["pgpLogs"]?.AsObject().Any(kv => Str(kv.Value, "numAut") == aut && Str(kv.Value, "estado") == "APROBADA") == true;
            return ok ? null : "No se encontró un pago aprobado";
        }
    }
}
