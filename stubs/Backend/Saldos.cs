// Stand-in for the operator's backend: balances, consumption, bills, top-ups from balance, transfers, SOS credit and packages.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Backend
{
    public partial class BackendServer
    {
        const string SaldoInsuficiente = "-4010", NoDisponible = "-4001", NoEncontrado = "-4020", DestinoInvalido = "-4040";

        void MapSaldos()
        {
            const string tail = "ELREVAN/{ver}/{token}";
            foreach (var p in new[] { "/{pais}/{tel}/" + tail, "/{pais}/{tel}/{fecha}/{a}/{b}/" + tail })
                On("GET /director/consultasaldos/consultasaldoprepago" + p, r => ConLinea(r, l => SaldoPrepago(r, l)));
            foreach (var p in new[] { "/{pais}/{tel}/{fecha}/{a}/{b}/" + tail, "/{pais}/{tel}/{fecha}/{a}/{b}/" + tail + "/{tipoDth}" })
                On("GET /director/consultasaldos/consultafacturas" + p, r => ConLinea(r, l => Facturas(r, l, true)));
            On("GET /director/consultasaldos/consultadocumentos/{pais}/{tel}/" + tail, r => ConLinea(r, l => Facturas(r, l, false)));
            On("GET /director/consultasaldos/consultaCargos/{pais}/{tel}/{proceso}/" + tail, r => ConLinea(r, l =>
            {
                var f = Arr(l, "facturas").FirstOrDefault(x => Str(x, "numProceso") == r["proceso"]);
                if (f == null) return MT(r, NoEncontrado, "La factura " + r["proceso"] + " no existe");
                return MT(r).Also(o => o["cargo"] = new JsonArray(Arr(f, "cargos").Select(c => (JsonNode)new JsonObject
                {
                    ["codConcepto"] = Str(c, "codConcepto"), ["desConcepto"] = Str(c, "desConcepto"), ["cantidad"] = Str(c, "cantidad") ?? "1",
                    ["monto"] = Money(Num(c, "monto")), ["moneda"] = Moneda(r.Pais), ["descuento"] = Money(Num(c, "descuento")),
                    ["tipoConcepto"] = Str(c, "tipoConcepto") ?? "CARGO", ["unidadMedida"] = Str(c, "unidadMedida") ?? ""
                }).ToArray()));
            }));
            On("GET /director/consultasaldos/visualizacionenviodescargafactbitacora/{pais}/{tel}/{proceso}/{correo}/" + tail, r => ConLinea(r, l =>
            {
                if (!Arr(l, "facturas").Any(x => Str(x, "numProceso") == r["proceso"])) return MT(r, NoEncontrado, "La factura " + r["proceso"] + " no existe");
                if (!r["correo"].Contains('@')) return MT(r, "-4021", "El correo " + r["correo"] + " no es válido");
                Enviar(r["correo"], "Factura " + r["proceso"] + " de la línea " + r["tel"]);
                return MT(r);
            }));
            On("GET /director/miconsumo/saldopospagoprepagado/{pais}/{tel}/" + tail, r => ConLinea(r, l =>
            {
                if (Str(l, "pospagoPrep") != "true") return MT(r, NoDisponible, "La línea no es pospago prepagado");
                var pend = Arr(l, "facturas").Where(f => Num(f, "saldo") > 0).ToList();
                return MT(r).Also(o => o["saldoPospagoPrep"] = new JsonObject
                {
                    ["mesDesde"] = Str(pend.FirstOrDefault(), "periodo") ?? "", ["mesHasta"] = Str(pend.LastOrDefault(), "periodo") ?? "",
                    ["montoPagar"] = Money(pend.Sum(f => Num(f, "saldo"))), ["fechaVencimiento"] = Iso(Str(pend.FirstOrDefault(), "vencimiento")),
                    ["moneda"] = Moneda(r.Pais), ["codCliente"] = Str(l, "codCliente")
                });
            }));
            On("GET /admon/serviciosadmon/suscripcionAlertaFacturas/{pais}/{so}/{cliente}/{abonado}/{tel}/{estado}/{dispositivo}/{push}/{equipo}/{dias}", r => ConNotificaciones(r, l =>
            {
                l["alertaFacturas"] = r["estado"] == "ALTA" ? new JsonObject { ["dias"] = r["dias"], ["dispositivo"] = r["dispositivo"], ["push"] = r["push"] } : null;
                return A();
            }));
            On("GET /director/micuenta/cuentaconsumo/{pais}/{tel}/" + tail, r => ConLinea(r, l =>
            {
                var pend = Arr(l, "facturas").Where(f => Str(f, "tipo") == "FACTURA CICLO").Sum(f => Num(f, "saldo"));
                var o = MT(r);
                o["nombreCliente"] = Str(l, "nombreCliente"); o["direccionCliente"] = Str(l, "direccion") ?? ""; o["correoCliente"] = Str(l, "correo") ?? Str(l, "usuario") ?? "";
                o["planTarifario"] = Str(l, "desPlan"); o["codPlanTarifario"] = Str(l, "codPlan"); o["fechaActivacion"] = Str(l, "fechaActivacion") ?? "";
                o["descTerminal"] = Str(l, "descTerminal") ?? ""; o["codCuenta"] = Str(l, "codCuenta"); o["codCliente"] = Str(l, "codCliente");
                o["fechaUltRenov"] = Str(l, "fechaUltRenov") ?? ""; o["mesesContrato"] = Str(l, "mesesContrato") ?? "0";
                o["saldoPendiente"] = Amount(r.Pais, pend); o["saldoMora"] = Amount(r.Pais, Mora(l));
                o["saldoPrepago"] = Str(l, "codUso") == "2" ? "" : Amount(r.Pais, Saldo(l));
                o["consumos"] = new JsonArray(Arr(l, "consumos").Select(c => (JsonNode)new JsonObject
                {
                    ["tipoConsumo"] = Str(c, "etiqueta"), ["cantidadInicial"] = Qty(Num(c, "inicial")), ["cantidadConsumida"] = Qty(Num(c, "consumido")),
                    ["cantidadExcedente"] = Qty(Num(c, "excedente")), ["formatoCantidadExcedente"] = Fmt(r, c, Num(c, "excedente")),
                    ["formatoCantidadInicial"] = Fmt(r, c, Num(c, "inicial")), ["formatoCantidadConsumida"] = Fmt(r, c, Num(c, "consumido"))
                }).ToArray());
                var fin = l["financiamiento"];
                o["saldoFinanciamiento"] = fin == null ? "" : Amount(r.Pais, Num(fin, "saldo"));
                o["numCuota"] = Str(fin, "numCuota") ?? "";
                return o;
            }));
            foreach (var p in new[] { "/{pais}/{tel}/" + tail, "/{pais}/{tel}/{fecha}/{a}/{b}/{empresa}/" + tail })
                On("GET /director/miconsumo/consumogeneral" + p, r => ConLinea(r, l => MT(r).Also(o =>
                    o["consumoGeneral"] = new JsonArray(Arr(l, "consumos").Select(c => ConsumoGeneral(r, l, c)).ToArray()))));
            On("GET /director/miconsumo/consumopass/{pais}/{tel}/" + tail, r => ConLinea(r, l => MT(r).Also(o => o["listado"] = new JsonArray(Arr(l, "serviciosAdicionales").Select(s => (JsonNode)new JsonObject
            {
                ["tipoConsumo"] = Str(s, "nombre"), ["cantidadInicial"] = Qty(Num(s, "inicial")), ["cantidadConsumida"] = Qty(Num(s, "consumido")), ["cantidadExcedente"] = Qty(Num(s, "excedente")),
                ["formatoCantidadInicial"] = Qty(Num(s, "inicial")) + " " + Str(s, "unidad"), ["formatoCantidadConsumida"] = Qty(Num(s, "consumido")) + " " + Str(s, "unidad"),
                ["formatoCantidadExcedente"] = Qty(Num(s, "excedente")) + " " + Str(s, "unidad")
            }).ToArray()))));
            On("GET /director/recargas/ultimasrecargas/{pais}/{tel}/" + tail, r => ConLinea(r, l => MT(r).Also(o => o["recargas"] = new JsonArray(Arr(l, "recargas")
                .OrderByDescending(x => DateTime.ParseExact(Str(x, "fecha"), "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)).Take(10).Select(x => (JsonNode)new JsonObject
            {
                ["codRecarga"] = Str(x, "id"), ["fechaRecarga"] = Str(x, "fecha"), ["descRecarga"] = Str(x, "descripcion"), ["montoRecarga"] = Amount(r.Pais, Num(x, "monto"))
            }).ToArray()))));
            On("GET /director/micuenta/detallellamadas/{pais}/{tel}/" + tail, r => ConLinea(r, l => MT(r).Also(o => o["evento"] = new JsonArray(Arr(l, "llamadas").Select(x => (JsonNode)new JsonObject
            {
                ["destino"] = Str(x, "destino"), ["fechaEvento"] = Str(x, "fecha"), ["horaEvento"] = Str(x, "hora"), ["formatoCantidad"] = Str(x, "duracion")
            }).ToArray()))));

            // Emergency credit: a free amount (codes for Panamá's scoring options below), one loan at a time.
            On("GET /director/recargas/realizarrecargasos/{pais}/{tel}/{monto}/" + tail, r => ConLinea(r, l =>
            {
                var monto = ParseNum(r["monto"]);
                if (Str(l, "codUso") == "2") return MT(r, NoDisponible, "La recarga SOS es solo para líneas prepago");
                if (Num(l, "deudaSOS") > 0) return MT(r, "-4030", "Tiene un préstamo SOS pendiente de " + Amount(r.Pais, Num(l, "deudaSOS")));
                if (monto < Num(l, "montoMinRecargaSOS") || monto > Num(l, "montoMaxRecargaSOS"))
                    return MT(r, "-4031", "El monto debe estar entre " + Amount(r.Pais, Num(l, "montoMinRecargaSOS")) + " y " + Amount(r.Pais, Num(l, "montoMaxRecargaSOS")));
                return Sos(r, l, monto, monto * 0.1);
            }));
            On("GET /director/sos/getScoring/{pais}/ELREVAN/{tel}/{ver}/{token}", r => ConLinea(r, l =>
            {
                if (Str(l, "codUso") == "2") return MT(r, "-8799", "La recarga SOS es solo para líneas prepago");
                if (Num(l, "deudaSOS") > 0) return MT(r, "-8701", "Ya tiene un adelanto de saldo de " + Amount(r.Pais, Num(l, "deudaSOS")) + " pendiente");
                var opciones = State["sosOpciones"].AsArray().Where(x => Num(x, "monto") <= Num(l, "montoMaxRecargaSOS")).ToList();
                return MT(r).Also(o =>
                {
                    o["montoLimite"] = Money(Num(l, "montoMaxRecargaSOS")); o["currency"] = Moneda(r.Pais);
                    o["opcionesSOS"] = new JsonArray(opciones.Select(x => (JsonNode)new JsonObject
                    {
                        ["id"] = Int(x, "id"), ["monto"] = Int(x, "monto"), ["costoTransaccion"] = Int(x, "costo"), ["descripcion"] = Str(x, "descripcion"),
                        ["tipo"] = Str(x, "tipo") ?? "SALDO", ["montoFormateado"] = Money(Num(x, "monto"))
                    }).ToArray());
                });
            }));
            On("GET /director/sos/trySosTopUp/{pais}/ELREVAN/{tel}/{opcion}/{ver}/{token}", r => ConLinea(r, l =>
            {
                var x = State["sosOpciones"].AsArray().FirstOrDefault(o => Str(o, "id") == r["opcion"]);
                if (x == null || Num(x, "monto") > Num(l, "montoMaxRecargaSOS")) return MT(r, "-8702", "La opción de adelanto no es válida");
                if (Num(l, "deudaSOS") > 0) return MT(r, "-8701", "Ya tiene un adelanto de saldo pendiente");
                return Sos(r, l, Num(x, "monto"), Num(x, "costo"));
            }));

            On("GET /director/recargas/pasasaldo/{pais}/{tel}/{destino}/{monto}/" + tail, r => ConLinea(r, l =>
            {
                var monto = ParseNum(r["monto"]);
                var dest = Lineas[r["destino"]]?.AsObject();
                if (dest == null || Int(dest, "pais") != r.Pais || Str(dest, "codUso") == "2" || r["destino"] == r["tel"])
                    return MT(r, DestinoInvalido, "El número " + r["destino"] + " no puede recibir saldo");
                if (monto <= 0) return MT(r, "-4041", "El monto no es válido");
                var bolsa = Arr(l, "bolsas").FirstOrDefault(b => Str(b, "codBolsa") == (Str(l, "codBolsaPasoSaldo") ?? "1")) ?? Arr(l, "bolsas").FirstOrDefault();
                var total = monto + Num(l, "costoPasaSaldo");
                if (bolsa == null || Num(bolsa, "saldo") < total) return MT(r, SaldoInsuficiente, "Saldo insuficiente para transferir " + Amount(r.Pais, monto));
                bolsa["saldo"] = Math.Round(Num(bolsa, "saldo") - total, 2);
                Acreditar(dest, monto, "Saldo recibido de " + r["tel"]);
                Movimiento(l, "PASA SALDO", -total, "Envío a " + r["destino"]);
                return MT(r, "0", "Se transfirieron " + Amount(r.Pais, monto) + " al número " + r["destino"]);
            }));

            // Packages: bought from balance or bill (keyword sms_cargo / clave_factura), as a gift, scheduled, or from an offer.
            On("GET /director/paquetes/comprapaquete/{pais}/{tel}/{paquete}/{clave}/{canal}/{ver}/{token}", r => ConLinea(r, l =>
            {
                var p = Paquete(r["paquete"]);
                if (p == null) return MT(r, NoEncontrado, "El paquete " + r["paquete"] + " no existe");
                string medio = r["clave"] == Str(p, "smsCargo") ? "SALDO" : r["clave"] == Str(p, "claveFactura") ? "FACTURA" : null;
                if (medio == null) return MT(r, "-4011", "La palabra clave " + r["clave"] + " no es válida para el paquete");
                return ComprarPaquete(r, l, p, medio, r["clave"]);
            }));
            On("GET /director/paquetes/comprapaquetetercero/{pais}/{tel}/{paquete}/{tercero}/" + tail, r => ConLinea(r, l =>
            {
                var p = Paquete(r["paquete"]);
                var dest = Lineas[r["tercero"]]?.AsObject();
                if (p == null) return MT(r, NoEncontrado, "El paquete " + r["paquete"] + " no existe");
                if (Int(p, "snTerceros") != 1) return MT(r, NoDisponible, "El paquete no se puede regalar");
                if (dest == null || Int(dest, "pais") != r.Pais || r["tercero"] == r["tel"]) return MT(r, DestinoInvalido, "El número " + r["tercero"] + " no puede recibir el paquete");
                if (!Debitar(l, Num(p, "precio"))) return MT(r, SaldoInsuficiente, "Saldo insuficiente para comprar " + Str(p, "titulo"));
                Activar(dest, p, Str(p, "claveTercero"));
                Compra(l, p, "REGALO A " + r["tercero"]);
                var aut = NextId("autorizacion").ToString();
                return MT(r, "0", "Paquete " + Str(p, "titulo") + " enviado a " + r["tercero"] + ". Autorización " + aut).Also(o => o["numAutorizacion"] = aut);
            }));
            On("GET /director/paquetes/configurarPaquete/{id}/{pais}/{paquete}/{cliente}/{abonado}/{tel}/{uso}/{estado}/{recurrencia}/{dia}/{hora}/{obviar}/" + tail, r => ConLinea(r, l => Suscripcion(r, l, null)));
            On("GET /director/paquetes/configurarPaquete/{id}/{pais}/{paquete}/{cliente}/{abonado}/{tel}/{uso}/{estado}/{recurrencia}/{dia}/{hora}/{obviar}/" + tail + "/{tarjeta}/{correo}", r => ConLinea(r, l => Suscripcion(r, l, r["tarjeta"])));
            On("GET /admon/serviciosadmon/suscripcionPaquetes/{pais}/{tel}", r => ConNotificaciones(r, l =>
            {
                return A(new JsonArray(Arr(l, "suscripcionesPaquetes").Select(s =>
                {
                    var p = Paquete(Str(s, "codPaquete"));
                    return (JsonNode)new JsonObject
                    {
                        ["tcamtsuscripcionpaqueteid"] = Int(s, "id"), ["area"] = r["pais"], ["tcamtpaqueteid"] = Int(s, "codPaquete"),
                        ["nombre_paquete"] = Str(p, "titulo"), ["descripcion_paquete"] = Str(p, "descripcion"), ["preciof"] = Amount(r.Pais, Num(p, "precio")),
                        ["estado_paquete"] = "ALTA", ["num_celular"] = Int(l, "numTelefono"), ["estado"] = Str(s, "estado"), ["tipo_recurrencia"] = Int(s, "tipoRecurrencia"),
                        ["dia_recurrencia"] = Int(s, "dia"), ["fecha_proxima_ejecucion"] = Str(s, "proxima"),
                        ["dias_restantes"] = DateTime.TryParseExact(Str(s, "proxima"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var px) ? (px - DateTime.Today).Days : 0,
                        ["nombre_tipo_paquete"] = Str(State["tiposPaquete"].AsArray().FirstOrDefault(t => Str(t, "id") == Str(p, "tipo")), "nombre"),
                        ["sn_compra_recurrente"] = Int(p, "snRecurrente"), ["hora_recurrencia"] = Int(s, "hora"), ["tipo_compra_paquete"] = Int(p, "tipoCompra"),
                        ["token_tarjeta_afiliada"] = Str(s, "tarjeta") ?? "null", ["nombre_subtipo_paquete"] = Str(p, "nombreSubtipo") ?? ""
                    };
                }).ToArray()));
            }));
            On("GET /admon/serviciosadmon/historialCompras/{pais}/{tel}", r => ConNotificaciones(r, l =>
            {
                return A(new JsonArray(Arr(l, "historialCompras").Reverse().Select(h => (JsonNode)new JsonObject
                {
                    ["area"] = r["pais"], ["nombre_pais"] = Str(Pais(r.Pais), "nombre"), ["tcamtsuscripcionpaqueteid"] = Int(h, "suscripcion"), ["tcamtpaqueteid"] = Int(h, "codPaquete"),
                    ["nombre_paquete"] = Str(h, "nombre"), ["num_celular"] = Int(l, "numTelefono"), ["tipo_recurrencia"] = Int(h, "tipoRecurrencia"), ["hora_recurrencia"] = 0,
                    ["des_recurrencia"] = Str(h, "medio"), ["fecha_ejecucion"] = Str(h, "fecha"), ["costo_paquete"] = Amount(r.Pais, Num(h, "precio")), ["estado"] = Str(h, "estado") ?? "EXITOSO"
                }).ToArray()));
            }));
            On("GET /admon/serviciosadmon/ofertaPersonalizada/{pais}/ELREVAN/{tel}/{planScl}/{planAA}", r => ConNotificaciones(r, l =>
            {
                return A(new JsonArray(Arr(l, "ofertas").Where(o => Str(o, "estado") == "ACTIVA").Select(o => (JsonNode)new JsonObject
                {
                    ["area"] = r["pais"], ["tcamtofertapersonalizadaid"] = Int(o, "id"), ["nombre"] = Str(o, "nombre"), ["descripcion"] = Str(o, "descripcion"),
                    ["tipo_oferta"] = Int(o, "tipo"), ["bono_mth"] = Str(o, "bono") ?? "", ["estado"] = "ACTIVA", ["orden"] = Int(o, "id"), ["fecha_finaliza"] = Str(o, "fin") ?? "",
                    ["creado_el"] = "", ["creado_por"] = "", ["modificado_el"] = "", ["modificado_por"] = "", ["cod_plan"] = Str(o, "codPlan") ?? "", ["suscripcion"] = 0,
                    ["boton_rechazar"] = Int(o, "botonRechazar"), ["caduca"] = 0, ["img64"] = BlankPng, ["num_celular"] = Int(l, "numTelefono"),
                    ["claves"] = new JsonArray((o["claves"]?.AsArray() ?? new JsonArray()).Select(c => (JsonNode)new JsonObject
                        { ["tcamtofertaclavesid"] = Int(o, "id") * 10 + 1, ["tcamtofertapersonalizadaid"] = Int(o, "id"), ["palabra_clave"] = c.ToString(), ["creado_el"] = "", ["creado_por"] = "", ["nombre"] = c.ToString(), ["descripcion"] = Str(o, "nombre") }).ToArray()),
                    ["detalle"] = new JsonArray((o["detalle"]?.AsArray() ?? new JsonArray()).Select((d, i) => (JsonNode)new JsonObject
                        { ["tcamtofertadetalleid"] = Int(o, "id") * 10 + i, ["tcamtofertapersonalizadaid"] = Int(o, "id"), ["tipo_valor"] = Str(d, "tipo"), ["valor_actual"] = Str(d, "actual"), ["valor_sugerido"] = Str(d, "sugerido"), ["creado_el"] = "", ["creado_por"] = "" }).ToArray())
                }).ToArray()));
            }));
            On("GET /director/paquetes/comprapaqueteclave/{pais}/{tel}/{oferta}/{resultado}/{clave}/{plan}/" + tail, r => ConLinea(r, l =>
            {
                var o = Arr(l, "ofertas").FirstOrDefault(x => Str(x, "id") == r["oferta"] && Str(x, "estado") == "ACTIVA");
                if (o == null) return MT(r, NoEncontrado, "La oferta ya no está disponible");
                if (r["resultado"] == "RECHAZADO") { o["estado"] = "RECHAZADA"; return MT(r); }
                var aut = NextId("autorizacion").ToString();
                o["estado"] = "ACEPTADA";
                if (Str(o, "codPaquete") is string cp && Paquete(cp) is JsonObject p)
                {
                    if (Str(l, "codUso") == "3" && !Debitar(l, Num(o, "precio"))) { o["estado"] = "ACTIVA"; return MT(r, SaldoInsuficiente, "Saldo insuficiente para aceptar la oferta"); }
                    Activar(l, p, r["clave"].Trim());
                    Compra(l, p, "OFERTA");
                }
                if (Str(o, "nuevoPlan") is string plan) { l["codPlan"] = plan; l["desPlan"] = Str(o, "nombre"); }
                return MT(r, "0", "Oferta " + Str(o, "nombre") + " aplicada. Autorización " + aut).Also(x => x["numAutorizacion"] = aut);
            }));

            // Smart Control: data <-> money conversion (tipo 1 = money to data, 2 = data to money).
            On("GET /director/recargas/getsaldodatoportar/{pais}/{tel}/" + tail, r => ConLinea(r, l =>
            {
                if (Str(l, "aplicaPortSaldos") != "true") return MT(r, NoDisponible, "Servicio no disponible para su plan");
                return MT(r).Also(o => o["saldoDatosPortar"] = new JsonObject
                {
                    ["disponibleDatos"] = Qty(Disponible(l, "DATOS")), ["disponibleDinero"] = Money(Saldo(l)), ["moneda"] = Moneda(r.Pais), ["unidadMedida"] = "MB"
                });
            }));
            foreach (var op in new[] { "calcularaprovisionamientoport", "realizarajusteport" })
                On("GET /director/recargas/" + op + "/{pais}/{tel}/ELREVAN/{ver}/{tipo}/{cantidad}/{token}", r => ConLinea(r, l =>
                {
                    var cant = ParseNum(r["cantidad"]);
                    var tasa = Num(State["smartControl"], "mbPorUnidad");
                    bool aDatos = r["tipo"] == "1";
                    if (cant <= 0) return MT(r, "-4041", "La cantidad no es válida");
                    if (aDatos ? Saldo(l) < cant : Disponible(l, "DATOS") < cant) return MT(r, SaldoInsuficiente, "Saldo insuficiente para la conversión");
                    var acreditar = aDatos ? cant * tasa : Math.Round(cant / tasa, 2);
                    if (op == "calcularaprovisionamientoport")
                        return MT(r).Also(o => o["aprovisionamientoPortacion"] = new JsonObject
                        {
                            ["cantidadAcreditar"] = Qty(acreditar), ["unidadAcreditar"] = aDatos ? "MB" : Moneda(r.Pais),
                            ["cantidadRestante"] = Qty(aDatos ? Saldo(l) - cant : Disponible(l, "DATOS") - cant), ["unidadRestante"] = aDatos ? Moneda(r.Pais) : "MB"
                        });
                    var datos = Arr(l, "consumos").FirstOrDefault(c => Str(c, "tipoConsumo") == "DATOS");
                    if (aDatos) { Debitar(l, cant); if (datos != null) datos["inicial"] = Num(datos, "inicial") + acreditar; }
                    else { if (datos != null) datos["consumido"] = Num(datos, "consumido") + cant; Acreditar(l, acreditar, "Conversión de datos"); }
                    Movimiento(l, "SMART CONTROL", aDatos ? -cant : acreditar, aDatos ? "Saldo a datos" : "Datos a saldo");
                    return MT(r, "0", "Conversión realizada");
                }));
        }

        /// <summary>Runs a handler on the line of {tel} (or the body's numTelefono); an unknown number answers -4020.</summary>
        JsonObject ConLinea(Req r, Func<JsonObject, JsonObject> f)
        {
            var tel = r["tel"] ?? r["numTelefono"];
            var l = tel == null ? null : Lineas[tel]?.AsObject();
            if (l == null) return MT(r, NumeroNoExiste.ToString(), "El número " + tel + " no existe");
            return f(l);
        }

        JsonObject SaldoPrepago(Req r, JsonObject l)
        {
            int pais = Int(l, "pais");
            var o = MT(r);
            if (Str(l, "codUso") == "2") return MT(r, NoDisponible, "La consulta de saldo es solo para líneas prepago e híbridas");
            o["bolsas"] = new JsonArray(Arr(l, "bolsas").Select(b => (JsonNode)new JsonObject
            { ["codBolsa"] = Str(b, "codBolsa"), ["descBolsa"] = Str(b, "descBolsa"), ["saldo"] = Amount(pais, Num(b, "saldo")), ["fecVencimiento"] = Str(b, "vence") ?? "" }).ToArray());
            o["saldoTotal"] = Amount(pais, Saldo(l));
            return o;
        }

        /// <summary>Cycle bills (consultafacturas) or other documents (consultadocumentos) of a postpaid or hybrid line.</summary>
        JsonObject Facturas(Req r, JsonObject l, bool ciclo)
        {
            if (Str(l, "codUso") == "3" && Str(l, "tipoClienteDTH") != "PREPAGADO") return MT(r, NoDisponible, "La consulta de facturas es solo para líneas pospago e híbridas");
            var lista = Arr(l, "facturas").Where(f => (Str(f, "tipo") == "FACTURA CICLO") == ciclo).ToList();
            var o = MT(r);
            o["factura"] = new JsonArray(lista.Select(f => (JsonNode)new JsonObject
            {
                ["numFactura"] = Str(f, "numFactura"), ["numProceso"] = Str(f, "numProceso"), ["fechaEmision"] = Str(f, "emision"), ["fechaVencimiento"] = Str(f, "vencimiento"),
                ["tipoDocumento"] = Str(f, "tipo"), ["monto"] = Amount(r.Pais, Num(f, "monto")), ["moneda"] = Moneda(r.Pais),
                ["estado"] = Num(f, "saldo") > 0 ? "PENDIENTE" : "PAGADA", ["saldo"] = Amount(r.Pais, Num(f, "saldo"))
            }).ToArray());
            o["saldoPagar"] = Amount(r.Pais, lista.Sum(f => Num(f, "saldo")));
            o["saldoMora"] = Amount(r.Pais, Mora(l));
            return o;
        }

        /// <summary>A dd/MM/yyyy date as yyyy-MM-dd, the form the app's culture-dependent DateTime.TryParse reads on any phone.</summary>
        static string Iso(string fecha) =>
            DateTime.TryParseExact(fecha, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d.ToString("yyyy-MM-dd") : "";

        /// <summary>Unpaid balance of bills already past their due date (dd/MM/yyyy).</summary>
        static double Mora(JsonObject l) => Arr(l, "facturas").Where(f => Num(f, "saldo") > 0 &&
            DateTime.TryParseExact(Str(f, "vencimiento"), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) && d < DateTime.Today).Sum(f => Num(f, "saldo"));

        /// <summary>Money balance of a line: the sum of its bolsas (what the app adds up too).</summary>
        static double Saldo(JsonObject l) => Math.Round(Arr(l, "bolsas").Sum(b => Num(b, "saldo")), 2);

        static double Disponible(JsonObject l, string tipo) =>
            Arr(l, "consumos").Where(c => Str(c, "tipoConsumo") == tipo).Sum(c => Math.Max(0, Num(c, "inicial") - Num(c, "consumido")));

        /// <summary>Takes money from the bolsas, main bolsa first; false (nothing taken) when they do not reach.</summary>
        static bool Debitar(JsonObject l, double monto)
        {
            if (Saldo(l) + 0.0001 < monto) return false;
            foreach (var b in Arr(l, "bolsas"))
            {
                var quita = Math.Min(Num(b, "saldo"), monto);
                b["saldo"] = Math.Round(Num(b, "saldo") - quita, 2);
                monto -= quita;
                if (monto <= 0) break;
            }
            return true;
        }

        /// <summary>Adds money to the main bolsa and records it as a top-up.</summary>
        void Acreditar(JsonObject l, double monto, string descripcion)
        {
            var b = Arr(l, "bolsas").FirstOrDefault();
            if (b == null) Arr(l, "bolsas").Add(b = new JsonObject { ["codBolsa"] = "1", ["descBolsa"] = "Saldo principal", ["saldo"] = 0, ["vence"] = "" });
            b["saldo"] = Math.Round(Num(b, "saldo") + monto, 2);
            Arr(l, "recargas").Add(new JsonObject { ["id"] = NextId("recarga").ToString(), ["fecha"] = DateTime.Now.ToString("dd/MM/yyyy HH:mm"), ["descripcion"] = descripcion, ["monto"] = monto });
        }

        void Movimiento(JsonObject l, string tipo, double monto, string descripcion) =>
            Arr(l, "movimientos").Add(new JsonObject { ["tipo"] = tipo, ["monto"] = monto, ["descripcion"] = descripcion, ["fecha"] = Now() });

        JsonObject Sos(Req r, JsonObject l, double monto, double costo)
        {
            Acreditar(l, monto, "Recarga SOS");
            l["deudaSOS"] = monto + costo;
            var aut = NextId("autorizacion").ToString();
            return MT(r, "0", "Se acreditaron " + Amount(r.Pais, monto) + " de saldo SOS. Autorización " + aut).Also(o => o["numAutorizacion"] = aut);
        }

        JsonObject Paquete(string id) => State["paquetes"].AsArray().FirstOrDefault(p => Str(p, "id") == id)?.AsObject();

        /// <summary>Buys a package for a line: from its balance (prepaid/hybrid) or on its bill (postpaid/hybrid), or paid by card.</summary>
        JsonObject ComprarPaquete(Req r, JsonObject l, JsonObject p, string medio, string clave)
        {
            if (p["codUso"] is JsonArray usos && !usos.Any(u => u.ToString() == Str(l, "codUso"))) return MT(r, NoDisponible, "El paquete no está disponible para su plan");
            if (medio == "SALDO")
            {
                if (Str(l, "codUso") == "2") return MT(r, NoDisponible, "Las líneas pospago no tienen saldo: use el cargo a factura");
                if (!Debitar(l, Num(p, "precio"))) return MT(r, SaldoInsuficiente, "Saldo insuficiente para comprar " + Str(p, "titulo"));
            }
            else if (medio == "FACTURA")
            {
                if (Str(l, "codUso") == "3") return MT(r, NoDisponible, "Las líneas prepago no tienen factura");
                Arr(l, "cargosPorFacturar").Add(new JsonObject { ["descripcion"] = Str(p, "titulo"), ["monto"] = Num(p, "precio"), ["fecha"] = Now() });
            }
            Activar(l, p, clave);
            Compra(l, p, medio);
            var aut = NextId("autorizacion").ToString();
            return MT(r, "0", "Compra exitosa del paquete " + Str(p, "titulo") + ". Autorización " + aut).Also(o => { o["numAutorizacion"] = aut; o["autorizacionMTH"] = aut; o["transactionId"] = aut; });
        }

        /// <summary>Puts a package on a line: it shows in the contracted packages and adds its bonuses to the consumption.</summary>
        void Activar(JsonObject l, JsonObject p, string clave)
        {
            var bonos = new JsonArray((p["bonos"]?.AsArray() ?? new JsonArray()).Select(b => (JsonNode)new JsonObject
            {
                ["descripcion"] = Str(b, "descripcion"), ["tipoConsumo"] = Str(b, "tipoConsumo"), ["cantidad"] = Num(b, "cantidad"), ["consumido"] = 0, ["unidad"] = Str(b, "unidad")
            }).ToArray());
            Arr(l, "paquetesContratados").Add(new JsonObject
            {
                ["codPaquete"] = Str(p, "id"), ["nombre"] = Str(p, "titulo"), ["fechaCompra"] = DateTime.Now.ToString("dd/MM/yyyy"),
                ["fechaVence"] = DateTime.Now.AddDays(Num(p, "dias") > 0 ? Num(p, "dias") : 1).ToString("dd/MM/yyyy"), ["palabraClave"] = clave, ["bonos"] = bonos
            });
            foreach (var b in bonos)
            {
                var c = Arr(l, "consumos").FirstOrDefault(x => Str(x, "tipoConsumo") == Str(b, "tipoConsumo"));
                if (c != null) c["inicial"] = Num(c, "inicial") + Num(b, "cantidad");
            }
        }

        void Compra(JsonObject l, JsonObject p, string medio, int suscripcion = 0, string tipoRecurrencia = "0") =>
            Arr(l, "historialCompras").Add(new JsonObject
            {
                ["codPaquete"] = Str(p, "id"), ["nombre"] = Str(p, "titulo"), ["precio"] = Num(p, "precio"), ["medio"] = medio, ["fecha"] = DateTime.Now.ToString("dd/MM/yyyy HH:mm"),
                ["suscripcion"] = suscripcion, ["tipoRecurrencia"] = int.TryParse(tipoRecurrencia, out var t) ? t : 0, ["estado"] = "EXITOSO"
            });

        static bool Vigente(JsonNode p) =>
            !DateTime.TryParseExact(Str(p, "fechaVence"), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) || d >= DateTime.Today;

        /// <summary>
        /// Schedules, edits or cancels a package subscription. A new or re-activated one first answers -5555
        /// (whether to buy it today too); the retry says 1 (buy now) or 2 (only schedule).
        /// </summary>
        JsonObject Suscripcion(Req r, JsonObject l, string tarjeta)
        {
            var p = Paquete(r["paquete"]);
            if (p == null) return MT(r, NoEncontrado, "El paquete " + r["paquete"] + " no existe");
            var subs = Arr(l, "suscripcionesPaquetes");
            var s = r["id"] == "-999" ? null : subs.FirstOrDefault(x => Str(x, "id") == r["id"])?.AsObject();
            if (r["id"] != "-999" && s == null) return MT(r, NoEncontrado, "La suscripción " + r["id"] + " no existe");
            var alta = r["estado"] == "ALTA";
            if (alta && r["obviar"] == "0")
                return MT(r, "-5555", "¿Desea comprar también hoy el paquete " + Str(p, "titulo") + " por " + Amount(r.Pais, Num(p, "precio")) + "?");
            if (s == null) subs.Add(s = new JsonObject { ["id"] = NextId("suscripcion"), ["codPaquete"] = Str(p, "id") });
            s["estado"] = r["estado"]; s["tipoRecurrencia"] = r["recurrencia"]; s["dia"] = int.TryParse(r["dia"], out var d) ? d : 0;
            s["hora"] = int.TryParse(r["hora"], out var h) ? h : 0; s["tarjeta"] = tarjeta == "null" ? null : tarjeta;
            s["proxima"] = ProximaEjecucion(r["recurrencia"], Int(s, "dia")).ToString("yyyy-MM-dd");
            bool aplicada = false, falta = false;
            if (alta && r["obviar"] == "1")
            {
                falta = Str(l, "codUso") == "3" && Saldo(l) < Num(p, "precio");
                if (!falta && (Str(l, "codUso") == "2" || Debitar(l, Num(p, "precio"))))
                {
                    aplicada = true;
                    Activar(l, p, Str(p, "smsCargo"));
                    Compra(l, p, "RECURRENTE", Int(s, "id"), r["recurrencia"]);
                }
            }
            return MT(r).Also(o =>
            {
                o["compraAplicada"] = aplicada; o["faltaDeSaldo"] = falta;
                o["paquete"] = new JsonObject { ["fecha_proxima_ejecucion"] = Str(s, "proxima") };
            });
        }

        /// <summary>
        /// Next run of a subscription (package, top-up or bill payment): daily every {dia} days; weekly (1) and fortnightly (2)
        /// on weekday {dia} (1 = Sunday); monthly (3) on day {dia} of the month.
        /// </summary>
        static DateTime ProximaEjecucion(string recurrencia, int dia)
        {
            var d = DateTime.Today.AddDays(1);
            if (recurrencia == "0") return DateTime.Today.AddDays(Math.Max(1, dia));
            if (recurrencia == "3") while (d.Day != Math.Clamp(dia, 1, DateTime.DaysInMonth(d.Year, d.Month))) d = d.AddDays(1);
            else while ((int)d.DayOfWeek != Math.Clamp(dia, 1, 7) - 1) d = d.AddDays(1);
            return d;
        }

        /// <summary>One consumption entry with its detail: the plan's part and each active package's bonus of the same kind.</summary>
        JsonNode ConsumoGeneral(Req r, JsonObject l, JsonNode c)
        {
            double ini = Num(c, "inicial"), con = Num(c, "consumido"), disp = Math.Max(0, ini - con), exc = Math.Max(0, con - ini);
            bool inf = c["infinito"] is JsonValue v && (bool)v;
            JsonObject detalle(string nombre, double i, double u, string vence, string grupo) => new JsonObject
            {
                ["tipoConsumo"] = nombre, ["tipo"] = Str(c, "tipoConsumo"), ["tipoAgrupacion"] = grupo,
                ["cantidadInicial"] = Qty(i), ["cantidadConsumida"] = Qty(u), ["cantidadExcedente"] = "0", ["cantidadAcumuladoDisponible"] = Qty(Math.Max(0, i - u)),
                ["cantidadDisponible"] = Qty(Math.Max(0, i - u)), ["formatoCantidadExcedente"] = Fmt(r, c, 0), ["formatoCantidadInicial"] = Fmt(r, c, i),
                ["formatoCantidadConsumida"] = Fmt(r, c, u), ["formatoCantidadAcumuladoDisponible"] = Fmt(r, c, Math.Max(0, i - u)), ["formatoCantidadDisponible"] = Fmt(r, c, Math.Max(0, i - u)),
                ["flagInfinito"] = inf ? "1" : "0", ["flagGratuito"] = "0", ["flagDefaultInfinito"] = "0", ["fechaVencimiento"] = vence,
                ["codigosTipBonos"] = "", ["fechaRenovacion"] = Str(c, "renovacion") ?? "1", ["flagRecurrente"] = "0", ["consumoDetalle"] = new JsonArray()
            };
            var paquetes = Arr(l, "paquetesContratados").Where(Vigente).SelectMany(p => Arr(p, "bonos").Where(b => Str(b, "tipoConsumo") == Str(c, "tipoConsumo"))
                .Select(b => (JsonNode)detalle(Str(p, "nombre"), Num(b, "cantidad"), Num(b, "consumido"), Str(p, "fechaVence"), "2"))).ToList();
            var plan = ini - paquetes.Sum(x => ParseNum(Str(x, "cantidadInicial")));
            var det = new JsonArray(new JsonNode[] { detalle(Str(l, "desPlan"), plan, Math.Min(con, plan), "", "2") }.Concat(paquetes).ToArray());
            return new JsonObject
            {
                ["etiqueta"] = Str(c, "etiqueta"), ["tipoConsumo"] = Str(c, "tipoConsumo"), ["tipoAgrupacion"] = "1",
                ["cantidadInicial"] = Qty(ini), ["cantidadConsumida"] = Qty(con), ["cantidadExcedente"] = Qty(exc), ["cantidadDisponible"] = Qty(disp), ["cantidadAcumuladoDisponible"] = Qty(disp),
                ["formatoCantidadExcedente"] = Fmt(r, c, exc), ["formatoCantidadInicial"] = Fmt(r, c, ini), ["formatoCantidadConsumida"] = Fmt(r, c, con),
                ["formatoCantidadDisponible"] = inf ? "Ilimitado" : Fmt(r, c, disp), ["formatoCantidadAcumuladoDisponible"] = Fmt(r, c, disp),
                ["flagInfinito"] = inf ? "1" : "0", ["flagGratuito"] = "0", ["contratadoLineaPrincipal"] = Qty(ini), ["contratadoLineaSecundaria"] = "0",
                ["formatoContratadoLineaPrincipal"] = Fmt(r, c, ini), ["formatoContratadoLineaSecundaria"] = Fmt(r, c, 0), ["tipoDistribucion"] = "0",
                ["rangoDistribucionDatos"] = 100, ["rangoDistribucionSMS"] = 10, ["rangoDistribucionVoz"] = 10, ["rangoDistribucionDinero"] = 1,
                ["consumoDetalle"] = det, ["lineasSecundarias"] = new JsonArray()
            };
        }

        static string Qty(double v) => v.ToString(v == Math.Floor(v) ? "0" : "0.00", CultureInfo.InvariantCulture);

        /// <summary>A quantity with its unit as the app shows it ("4096 MB", "120 MIN", "Q 10.00").</summary>
        string Fmt(Req r, JsonNode c, double v) => Str(c, "tipoConsumo") == "DINERO" ? Amount(r.Pais, v) : Qty(v) + " " + Str(c, "unidad");
    }
}
