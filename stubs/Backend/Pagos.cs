// Stand-in for the operator's backend: billing. Card payments, top-ups and packages by card, the card gateway ("PGP")
// page and its log, saved cards and recurrent charges. Every card charge is declined unless PayCards is set.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Backend
{
    public partial class BackendServer
    {
        const string Denegada = "-4050", TarjetaInvalida = "-4051", Verificar = "-4006", VerificarTarjetaGuardada = "-2203";
        const string UrlRetorno = "http://www.portal.example/pgp/";
        static readonly string Secreto = "stand-in-secret";

        void MapPagos()
        {
            const string tail = "ELREVAN/{ver}/{token}";
            // Panamá: card number in the path.
            foreach (var op in new[] { "pagarcuenta", "pagarcuentasinverificar" })
                On("GET /director/consultasaldos/" + op + "/{pais}/{tel}/{destino}/{importe}/{numero}/{titular}/{mes}/{anio}/{cvv}/{tipoTarjeta}/{ip}/" + tail, r => ConLinea(r, l =>
                    CobroDirecto(r, l, "FACTURA", r["destino"], ParseNum(r["importe"]), TarjetaNueva(r), op == "pagarcuenta", "PagoFactura")));
            foreach (var op in new[] { "comprarecarga", "comprarecargasinverificar" })
                On("GET /director/recargas/" + op + "/{pais}/{tel}/{destino}/{monto}/{numero}/{titular}/{mes}/{anio}/{cvv}/{tipoTarjeta}/{ip}/" + tail, r => ConLinea(r, l =>
                    CobroDirecto(r, l, "RECARGA", r["destino"], MontoRecarga(r.Pais, r["monto"]), TarjetaNueva(r), op == "comprarecarga", "CompraSaldo")));
            // Panamá: saved cards (JSON body).
            foreach (var op in new[] { "pagofacturaidtc", "pagofacturaidtcsinverificar" })
                On("POST /director/consultasaldos/" + op, r => ConLinea(r, l =>
                    CobroDirecto(r, l, "FACTURA", Str(r.Body, "numTelefonoDestino"), ParseNum(Str(r.Body, "monto")), TarjetaGuardada(r, Str(r.Body["tarjetaCredito"], "tokenTarjeta")), op == "pagofacturaidtc", "PagoFactura", VerificarTarjetaGuardada)));
            foreach (var op in new[] { "comprarecargaidtc", "comprarecargaidtcsinverificar" })
                On("POST /director/recargas/" + op, r => ConLinea(r, l =>
                    CobroDirecto(r, l, "RECARGA", Str(r.Body, "numTelefonoDestino"), MontoRecarga(Int(l, "pais"), Str(r.Body, "codRecarga")), TarjetaGuardada(r, Str(r.Body["tarjetaCredito"], "tokenTarjeta")), op == "comprarecargaidtc", "CompraSaldo")));
            On("POST /director/paquetes/comprapaqueteidtc", r => ConLinea(r, l =>
            {
                var p = Paquete(Str(r.Body, "codPaquete"));
                if (p == null) return MT(r, NoEncontrado, "El paquete no existe");
                return CobroDirecto(r, l, "PAQUETE", Str(r.Body, "numTelefono"), Num(p, "precio"), TarjetaGuardada(r, Str(r.Body["tarjetaCredito"], "tokenTarjeta")), false, "CompraPaquete", null, Str(p, "id"));
            }));
            // Other countries: saved gateway cards charged by token.
            On("GET /director/consultasaldos/pagoParcialTotalTokenPGP/{pais}/{tel}/{destino}/{importe}/ELREVAN/{ver}/{cliente}/{correo}/{tarjeta}/{token}/{verificar}", r => ConLinea(r, l =>
                CobroDirecto(r, l, "FACTURA", r["destino"], ParseNum(r["importe"]), TarjetaPGP(r, r["tarjeta"]), r["verificar"] == "1", "PagoFactura")));
            On("GET /director/recargas/compraRecargasTokenPGPVerificar/{pais}/{tel}/{destino}/{monto}/ELREVAN/{ver}/{correo}/{tarjeta}/{token}/{verificar}", r => ConLinea(r, l =>
                CobroDirecto(r, l, "RECARGA", r["destino"], MontoRecarga(r.Pais, r["monto"]), TarjetaPGP(r, r["tarjeta"]), r["verificar"] == "1", "CompraSaldo")));
            On("GET /director/paquetes/comprapaquetetokenpgp/{pais}/{tel}/{paquete}/ELREVAN/{ver}/{correo}/{tarjeta}/{token}", r => ConLinea(r, l =>
            {
                var p = Paquete(r["paquete"]);
                if (p == null) return MT(r, NoEncontrado, "El paquete no existe");
                return CobroDirecto(r, l, "PAQUETE", r["tel"], Num(p, "precio"), TarjetaPGP(r, r["tarjeta"]), false, "CompraPaquete", null, Str(p, "id"));
            }));
            // Other countries: a new card goes through the gateway page in the phone's web view.
            On("GET /director/consultasaldos/pagarcuenta/{pais}/{tel}/{destino}/{importe}/ELREVAN/{ver}/{cliente}/{correo}/{tipoTarjeta}/{token}/{verificar}", r => ConLinea(r, l =>
                Pasarela(r, l, "FACTURA", r["destino"], ParseNum(r["importe"]), r["verificar"] == "1", r["correo"], r["tipoTarjeta"])));
            On("GET /director/recargas/comprarecarga/{pais}/{tel}/{destino}/{monto}/ELREVAN/{ver}/{correo}/{tipoTarjeta}/{token}/{verificar}", r => ConLinea(r, l =>
                Pasarela(r, l, "RECARGA", r["destino"], MontoRecarga(r.Pais, r["monto"]), r["verificar"] == "1", r["correo"], r["tipoTarjeta"])));
            On("POST /director/misservicios/registratarjetaafiliacion", r => ConLinea(r, l =>
                Pasarela(r, l, "AFILIACION", r["numTelefono"], 0, false, Str(r.Body, "emailUsuario"), Str(r.Body, "tipoTarjeta"), Str(r.Body, "desToken"))));
            On("POST /pgp/pago", PaginaPasarela, false);
            On("GET /director/pgpws/obtenerLog/{id}/{pais}/{tel}/{correo}", r =>
            {
                var log = State["pgpLogs"]?[r["id"]];
                if (log == null || (Str(log, "telefono") != r["tel"] && !string.Equals(Str(log, "email"), r["correo"], StringComparison.OrdinalIgnoreCase)))
                    return M(NoEncontrado, "La transacción " + r["id"] + " no existe");
                return M().Also(o => o["respuestaCobroPGP"] = new JsonObject
                {
                    ["codResolucion"] = Str(log, "codResolucion") ?? "", ["numAut"] = Str(log, "numAut") ?? "", ["desResolucion"] = Str(log, "estado"), ["pan"] = Str(log, "pan") ?? "",
                    ["mensaje_error"] = Str(log, "estado") == "PENDIENTE" ? "Transacción no completada" : Str(log, "mensaje_error")
                });
            }, false);
            On("GET /director/commons/getParameter/{pais}/{piloto}/ELREVAN/{ver}/{agrupacion}/{nombre}", r =>
            {
                var v = State["parametros"]?[r["agrupacion"] + "/" + r["nombre"]];
                return v == null ? M(NoEncontrado, "Parámetro no definido") : M().Also(o => o["value"] = v.ToString());
            }, false);

            // Saved cards: Panamá keeps them here, the other countries in the gateway (PGP).
            On("POST /director/misservicios/consultartarjetasafiliadas", r => ConUsuario(r, u => MT(r).Also(o => o["tarjetas"] = new JsonArray(Arr(u, "tarjetas")
                .Where(t => Str(t, "estado") != "ELIMINADA").Select(t => (JsonNode)new JsonObject
                {
                    ["numeroTarjeta"] = Str(t, "numero"), ["tokenTarjeta"] = Str(t, "token"), ["mascaraTarjeta"] = Str(t, "alias"), ["estado"] = Str(t, "estado"),
                    ["tipoTarjeta"] = Str(t, "tipo"), ["nombreTitular"] = Str(t, "titular")
                }).ToArray()))));
            On("POST /director/misservicios/afiliartarjetacredito", r => ConUsuario(r, u =>
            {
                var t = r.Body["tarjetaCredito"];
                var error = ValidarTarjeta(Str(t, "numeroTarjeta"), TipoDeNumero(Str(t, "numeroTarjeta")), Str(t, "mesExpira"), Str(t, "anoExpira"), Str(t, "cvv"));
                if (error != null) return MT(r, TarjetaInvalida, error);
                // Affiliating a card is billing (the issuer verifies it): declined unless PayCards.
                if (!PayCards) return MT(r, Denegada, "Transacción denegada por el emisor de la tarjeta");
                var numero = Str(t, "numeroTarjeta");
                Arr(u, "tarjetas").Add(new JsonObject
                {
                    ["token"] = "TK" + NextId("tarjeta"), ["numero"] = Mask(numero), ["alias"] = Str(t, "mascaraTarjeta") ?? Mask(numero), ["estado"] = Str(t, "estado") ?? "ACTIVA",
                    ["tipo"] = TipoDeNumero(numero), ["titular"] = Str(t, "nombreTitular")
                });
                return MT(r, "0", "Tarjeta registrada");
            }));
            On("POST /director/misservicios/modificartarjetacredito", r => ConUsuario(r, u => ModificarTarjeta(r, Arr(u, "tarjetas"), r.Body["tarjetaCredito"], "tokenTarjeta", "Tarjeta modificada",
                "alias", "mascaraTarjeta", "estado", "estado", "titular", "nombreTitular")));
            // A new TV customer (no session, no account yet) has no saved cards.
            On("POST /director/misservicios/consultartarjetasregistradaspgp", r => UsuarioDe(r) == null && string.IsNullOrEmpty(r["token"]) ? MT(r).Also(o => o["tarjetaRegistrada"] = new JsonArray()) : ConUsuario(r, u => MT(r).Also(o => o["tarjetaRegistrada"] = new JsonArray(Arr(u, "tarjetasPGP")
                .Where(t => Str(t, "estado") != "ELIMINADA").Select(t => TarjetaRegistrada(t, u)).ToArray()))));
            On("POST /director/misservicios/modificartarjetaregistradapgp", r => ConUsuario(r, u => ModificarTarjeta(r, Arr(u, "tarjetasPGP"), r.Body["tarjeta"], "token", null,
                "estado", "estado", "alias", "destoken")));
            // The delete body carries the card's token in "token" and the session's in "tokenUsuario"; it answers "APROBADA".
            On("POST /director/misservicios/eliminartarjetapgp", r =>
            {
                var s = Sesiones[Str(r.Body, "tokenUsuario") ?? ""];
                var u = FindUser(Str(r.Body, "idUsuario"));
                if (s == null || u == null || !string.Equals(Str(s, "email"), Str(u, "email"), StringComparison.OrdinalIgnoreCase)) return M(SesionExpirada, "Su sesión ha expirado");
                var card = Arr(u, "tarjetasPGP").FirstOrDefault(x => Str(x, "token") == Str(r.Body, "token"));
                if (card == null) return M(NoEncontrado, "La tarjeta no existe");
                card["estado"] = "ELIMINADA";
                return M("0", "APROBADA", null, false);
            }, false);
            On("GET /director/misservicios/afiliardebitoautomaticopgp/{log}/{pais}/{tel}/{correo}/ELREVAN/{token}", r => ConLinea(r, l =>
            {
                var log = State["pgpLogs"]?[r["log"]];
                var u = FindUser(r["correo"]);
                var card = u == null || log == null ? null : Arr(u, "tarjetasPGP").FirstOrDefault(t => Str(t, "token") == Str(log, "tarjeta"));
                if (card == null || Str(log, "estado") != "APROBADA") return M(NoEncontrado, "No hay una tarjeta afiliada en la transacción " + r["log"]);
                card["debitoAutomatico"] = true;
                l["debitoAutomatico"] = Str(card, "token");
                return M();
            }));

            // Recurrent bill payments and top-ups, charged on a saved card.
            On("POST /director/consultasaldos/consultarcobrorecurrente", r => ConLinea(r, l => MT(r).Also(o => o["suscripcion"] = new JsonArray(Arr(l, "pagosRecurrentes")
                .Where(s => Str(s, "estado") != "ELIMINADA").Select(s => Recurrente(s, false)).ToArray()))));
            On("POST /director/recargas/consultarcobrorecurrente", r => ConLinea(r, l => MT(r).Also(o => o["suscripcion"] = new JsonArray(Arr(l, "recargasRecurrentes")
                .Where(s => Str(s, "estado") != "ELIMINADA").Select(s => Recurrente(s, true)).ToArray()))));
            foreach (var op in new[] { "crearcobrorecurrente", "actualizarcobrorecurrente" })
            {
                On("POST /director/consultasaldos/" + op, r => ConLinea(r, l => GuardarRecurrente(r, l, false)));
                On("POST /director/recargas/" + op, r => ConLinea(r, l => GuardarRecurrente(r, l, true)));
            }
            On("POST /director/misservicios/consultarcobrorecurrentehistorico", r => ConLinea(r, l => MT(r).Also(o => o["cobrosHistoricos"] = new JsonArray(Arr(l, "cobrosHistoricos")
                .Where(c => string.IsNullOrEmpty(Str(r.Body, "numTelefonoDestino")) || Str(c, "destino") == Str(r.Body, "numTelefonoDestino")).Select(c => (JsonNode)new JsonObject
                {
                    ["codCliente"] = Str(l, "codCliente"), ["descripcion_ejecucion"] = Str(c, "descripcion"), ["estado"] = Str(c, "estado"), ["fechaEjecucion"] = Str(c, "fecha"),
                    ["montoCobro"] = Amount(Int(l, "pais"), Num(c, "monto")), ["numeroAutorizacion"] = Str(c, "numAut") ?? "", ["numTelefonoDestino"] = Str(c, "destino"),
                    ["tipo"] = Str(c, "tipo"), ["transactionid"] = Int(c, "log")
                }).ToArray()))));
            On("GET /admon/serviciosadmon/historialPagos/{pais}/{correo}", r =>
            {
                var u = FindUser(r["correo"]);
                if (u == null) return A(null, UsuarioNoExiste, "El correo " + r["correo"] + " no está registrado");
                return A(new JsonArray(Arr(u, "historialPagos").Reverse().Select(h => (JsonNode)new JsonObject
                {
                    ["fecha"] = Str(h, "fecha"), ["hora"] = Str(h, "hora"), ["montof"] = Amount(r.Pais, Num(h, "monto")), ["operacion"] = Str(h, "operacion"),
                    ["descripcion"] = Str(h, "descripcion"), ["emisor"] = Str(h, "emisor")
                }).ToArray()));
            });
        }

        /// <summary>Runs a handler on the user of a JSON body (correoElectronico, or the owner of numTelefono).</summary>
        JsonObject ConUsuario(Req r, Func<JsonObject, JsonObject> f)
        {
            var u = UsuarioDe(r);
            if (u == null) return MT(r, UsuarioNoExiste.ToString(), "La línea no tiene una cuenta registrada");
            return f(u);
        }

        /// <summary>The user of a JSON request: the session's, else the body's e-mail, else the owner of numTelefono.</summary>
        JsonObject UsuarioDe(Req r) =>
            FindUser(Str(Sesiones[r["token"] ?? ""], "email")) ?? FindUser(Str(r.Body, "correoElectronico") ?? Str(r.Body, "emailUsuario"))
            ?? FindUser(Str(Lineas[Str(r.Body, "numTelefono") ?? ""], "usuario"));

        double MontoRecarga(int codPais, string codMonto) =>
            Num(State["montosRecarga"][codPais.ToString()]?.AsArray().FirstOrDefault(m => Str(m, "id") == codMonto), "monto");

        // ------------------------------------------------------------------ cards

        class Tarjeta { public string Error, Token, Pan, Tipo; }

        Tarjeta TarjetaNueva(Req r) => new Tarjeta
        {
            Error = ValidarTarjeta(r["numero"], r["tipoTarjeta"], r["mes"], r["anio"], r["cvv"]), Pan = Mask(r["numero"]), Tipo = r["tipoTarjeta"]
        };

        Tarjeta TarjetaGuardada(Req r, string token) => TarjetaDe(UsuarioDe(r), "tarjetas", token);

        Tarjeta TarjetaPGP(Req r, string token) => TarjetaDe(FindUser(r["correo"]) ?? FindUser(Str(Lineas[r["tel"]], "usuario")), "tarjetasPGP", token);

        /// <summary>A saved card of the user's list (Panamá's tarjetas or the gateway's tarjetasPGP); only an ACTIVA one can be charged.</summary>
        static Tarjeta TarjetaDe(JsonObject u, string lista, string token)
        {
            var t = u == null ? null : Arr(u, lista).FirstOrDefault(x => Str(x, "token") == token);
            if (t == null) return new Tarjeta { Error = "La tarjeta seleccionada no existe" };
            if (Str(t, "estado") != "ACTIVA") return new Tarjeta { Error = "La tarjeta seleccionada no está activa" };
            return new Tarjeta { Token = token, Pan = Str(t, "numero"), Tipo = Str(t, "tipo") ?? Str(t, "emisor") };
        }

        /// <summary>Checks a card against the valid card types (length, CVV length) and its expiry.</summary>
        string ValidarTarjeta(string numero, string tipo, string mes, string anio, string cvv)
        {
            var t = State["tarjetasValidas"].AsArray().FirstOrDefault(x => string.Equals(Str(x, "nombre"), tipo, StringComparison.OrdinalIgnoreCase) || Str(x, "id") == tipo);
            if (t == null) return "Tipo de tarjeta no aceptado";
            if (string.IsNullOrEmpty(numero) || !numero.All(char.IsDigit) || numero.Length != Int(t, "longitud")) return "El número de tarjeta no es válido";
            if (cvv != null && (cvv.Length != Int(t, "cvv") || !cvv.All(char.IsDigit))) return "El código de seguridad no es válido";
            if (!int.TryParse(mes, out var m) || !int.TryParse(anio, out var a) || m < 1 || m > 12) return "La fecha de vencimiento no es válida";
            if (a < 100) a += 2000;
            if (new DateTime(a, m, 1).AddMonths(1) <= DateTime.Today) return "La tarjeta está vencida";
            return null;
        }

        /// <summary>Changes a saved card (found by the body's {campoToken}): each (card field, body field) pair the body sends non-empty is copied.</summary>
        JsonObject ModificarTarjeta(Req r, JsonArray tarjetas, JsonNode t, string campoToken, string descripcion, params string[] pares)
        {
            var card = tarjetas.FirstOrDefault(x => Str(x, "token") == Str(t, campoToken));
            if (card == null) return MT(r, NoEncontrado, "La tarjeta no existe");
            for (int i = 0; i < pares.Length; i += 2)
                if (!string.IsNullOrEmpty(Str(t, pares[i + 1]))) card[pares[i]] = Str(t, pares[i + 1]);
            return MT(r, "0", descripcion);
        }

        static string TipoDeNumero(string n) => n == null ? "" : n.StartsWith("4") ? "VISA" : n.StartsWith("5") ? "MASTERCARD" : n.StartsWith("3") ? "AMEX" : "OTRA";
        static string Mask(string n) => string.IsNullOrEmpty(n) || n.Length < 4 ? "****" : new string('*', n.Length - 4) + n.Substring(n.Length - 4);

        JsonNode TarjetaRegistrada(JsonNode t, JsonObject u) => new JsonObject
        {
            ["tcppusuariotokenid"] = Int(t, "id"), ["usuario"] = Str(u, "email"), ["num_tarjeta"] = Str(t, "numero"), ["emisor"] = Str(t, "emisor"), ["token"] = Str(t, "token"),
            ["destoken"] = Str(t, "alias"), ["creado_por"] = "PGP", ["creado_el"] = Str(t, "creado") ?? "", ["estado"] = Str(t, "estado"), ["cod_area"] = Int(u, "pais"),
            ["fecha_vence"] = Str(t, "vence") ?? ""
        };

        // ------------------------------------------------------------------ charges

        JsonObject NuevoLog(JsonObject l, string tipo, string destino, double monto, Tarjeta t, string email, string extra = null)
        {
            var id = NextId("pgpLog");
            var log = new JsonObject
            {
                ["id"] = id, ["tipo"] = tipo, ["telefono"] = Str(l, "numTelefono"), ["pais"] = Int(l, "pais"), ["destino"] = destino, ["monto"] = monto,
                ["tarjeta"] = t?.Token, ["pan"] = t?.Pan, ["emisor"] = t?.Tipo, ["email"] = email ?? Str(l, "usuario"), ["extra"] = extra, ["estado"] = "PENDIENTE",
                ["fecha"] = DateTime.Now.ToString("dd/MM/yyyy"), ["hora"] = DateTime.Now.ToString("HH:mm:ss")
            };
            ((JsonObject)(State["pgpLogs"] ??= new JsonObject()))[id.ToString()] = log;
            return log;
        }

        /// <summary>The same operation already paid today to the same number (the "-4006" question).</summary>
        bool PagadoHoy(string tipo, string destino) =>
            State["pgpLogs"]?.AsObject().Any(kv => Str(kv.Value, "tipo") == tipo && Str(kv.Value, "destino") == destino && Str(kv.Value, "estado") == "APROBADA"
                                             && Str(kv.Value, "fecha") == DateTime.Now.ToString("dd/MM/yyyy")) == true;

        string Destino(string tipo, string destino, double monto, int pais, string extra)
        {
            var d = Lineas[destino ?? ""]?.AsObject();
            if (d == null || Int(d, "pais") != pais) return "El número " + destino + " no pertenece a Cybeno";
            if (tipo == "FACTURA" && (monto <= 0 || Str(d, "codUso") == "3")) return monto <= 0 ? "El importe no es válido" : "El número " + destino + " no tiene facturas";
            if (tipo == "RECARGA" && (monto <= 0 || Str(d, "codUso") == "2")) return monto <= 0 ? "El monto de recarga no es válido" : "El número " + destino + " no es prepago";
            return null;
        }

        /// <summary>
        /// A charge decided at once (card data or a saved card). Declined (-4050) unless PayCards; -4006 (or -2203)
        /// first when asked to verify and the same operation was already paid today.
        /// </summary>
        JsonObject CobroDirecto(Req r, JsonObject l, string tipo, string destino, double monto, Tarjeta t, bool verificar, string clase, string codVerificar = Verificar, string extra = null)
        {
            var error = Destino(tipo, destino, monto, Int(l, "pais"), extra) ?? t.Error;
            if (error != null) return MT(r, t.Error != null ? TarjetaInvalida : DestinoInvalido, error);
            if (verificar && codVerificar != null && PagadoHoy(tipo, destino))
                return MT(r, codVerificar, "Ya se realizó hoy un pago al número " + destino + ". ¿Desea realizar otro?");
            var log = NuevoLog(l, tipo, destino, monto, t, Str(r.Body, "correoElectronico") ?? r["correo"], extra);
            if (!Cobrar(log))
                return MT(r, Denegada, "Transacción denegada por el emisor de la tarjeta").Also(o => o["idLogTrans"] = Str(log, "id"));
            var aut = Str(log, "numAut");
            var o = MT(r, "0", (clase == "CompraPaquete" ? "Compra exitosa" : tipo == "FACTURA" ? "Pago aplicado" : "Recarga aplicada") + ". Autorización " + aut);
            o["numAutorizacion"] = aut; o["referencia"] = Str(log, "id"); o["idLogTrans"] = Str(log, "id");
            if (clase != "CompraPaquete") o["respAcreditacion"] = Acreditacion(log);
            return o;
        }

        /// <summary>The crediting of an approved charge, as the payment pages read it.</summary>
        static JsonObject Acreditacion(JsonNode log) => new JsonObject
        {
            ["cod_error"] = "0", ["autorizacion"] = Str(log, "numAut"), ["codResolucion"] = Str(log, "codResolucion"), ["desResolucion"] = Str(log, "estado")
        };

        /// <summary>Parameters of the gateway form (urlpgp and the signed fields); the charge happens when the web view posts the form.</summary>
        JsonObject Pasarela(Req r, JsonObject l, string tipo, string destino, double monto, bool verificar, string email, string tipoTarjeta, string alias = null, string extra = null)
        {
            if (tipo != "AFILIACION" && tipo != "DTH")
            {
                var error = Destino(tipo, destino, monto, Int(l, "pais"), null);
                if (error != null) return MT(r, DestinoInvalido, error);
                if (verificar && PagadoHoy(tipo, destino)) return MT(r, Verificar, "Ya se realizó hoy un pago al número " + destino + ". ¿Desea realizar otro?");
            }
            var log = NuevoLog(l, tipo, destino, monto, new Tarjeta { Tipo = tipoTarjeta }, email, extra);
            log["alias"] = alias;
            var o = MT(r);
            o["idLogTrans"] = Str(log, "id"); o["referencia"] = Str(log, "id"); o["numAutorizacion"] = ""; o["transaccionId"] = Str(log, "id");
            o["parametros"] = Parametros(r, log);
            return o;
        }

        JsonObject Parametros(Req r, JsonObject log)
        {
            var id = Str(log, "id");
            var importe = (int)Math.Round(Num(log, "monto") * 100);
            return new JsonObject
            {
                ["idVersion"] = "1.0", ["idEntidad"] = "CYBENO", ["idComercio"] = "ELREVAN" + Str(log, "pais"), ["idUsuario"] = Str(log, "email"), ["idtm"] = "1",
                ["opcToken"] = Str(log, "tipo") == "AFILIACION" ? "A" : "P", ["idPedido"] = id, ["codPais"] = Str(log, "pais"), ["impTrans"] = importe,
                ["codMon"] = Str(Pais(Int(log, "pais")), "codMon") ?? "840", ["timeTrans"] = DateTime.Now.ToString("yyyyMMddHHmmss"), ["idioma"] = "ES",
                ["ipOrigen"] = "127.0.0.1", ["firmToken"] = Firma(id, importe), ["urlOK"] = UrlRetorno + "ok", ["urlKO"] = UrlRetorno + "ko",
                ["sNombreEvento"] = Str(log, "tipo"), ["emailUsuario"] = Str(log, "email"), ["urlpgp"] = "http://" + r.Host + "/pgp/pago", ["sIdWindow"] = "1",
                ["destoken"] = Str(log, "alias")
            };
        }

        static string Firma(string idPedido, int importe) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(idPedido + "|" + importe + "|" + Secreto)));

        /// <summary>
        /// The gateway page the web view posts the form to. It checks the signature, charges (declined unless PayCards)
        /// and redirects to URLOK/URLKO with tcamtlogid and codResultado (0 paid, -2 declined).
        /// </summary>
        object PaginaPasarela(Req r)
        {
            r.Form.TryGetValue("IDPEDIDO", out var id);
            var log = id == null ? null : State["pgpLogs"]?[id]?.AsObject();
            r.Form.TryGetValue("IMPTRANS", out var imp);
            r.Form.TryGetValue("FIRMTOKEN", out var firma);
            string url;
            if (log == null || Str(log, "estado") != "PENDIENTE" || !int.TryParse(imp, out var importe) || firma != Firma(id, importe))
                url = (r.Form.TryGetValue("URLKO", out var ko) ? ko : UrlRetorno + "ko") + "?tcamtlogid=" + (id ?? "-1") + "&codResultado=-1";
            else
            {
                if (Str(log, "tipo") is "AFILIACION" or "DTH") log["pan"] = Mask("4111111111" + new Random().Next(100000, 999999));
                var ok = Cobrar(log);
                url = (r.Form.TryGetValue(ok ? "URLOK" : "URLKO", out var back) ? back : UrlRetorno + (ok ? "ok" : "ko")) + "?tcamtlogid=" + id + "&codResultado=" + (ok ? "0" : "-2")
                      + (log["tarjetaId"] != null ? "&tcppusuariotokenid=" + Str(log, "tarjetaId") : "");
            }
            return new Raw { Status = 302, Location = url };
        }

        /// <summary>Decides a charge: approved only when PayCards is set; an approved one takes effect on the destination.</summary>
        bool Cobrar(JsonObject log)
        {
            if (!PayCards)
            {
                log["estado"] = "DENEGADA";
                log["codResolucion"] = "190";
                log["mensaje_error"] = "Transacción denegada por el emisor de la tarjeta";
                return false;
            }
            log["estado"] = "APROBADA";
            log["codResolucion"] = "000";
            log["numAut"] = NextId("autorizacion").ToString();
            var l = Lineas[Str(log, "telefono")]?.AsObject();
            var dest = Lineas[Str(log, "destino") ?? ""]?.AsObject();
            var u = FindUser(Str(log, "email")) ?? FindUser(Str(l, "usuario"));
            double monto = Num(log, "monto");
            switch (Str(log, "tipo"))
            {
                case "FACTURA":
                    foreach (var f in Arr(dest, "facturas").Where(f => Num(f, "saldo") > 0).ToList())
                    {
                        var paga = Math.Min(Num(f, "saldo"), monto);
                        f["saldo"] = Math.Round(Num(f, "saldo") - paga, 2);
                        monto -= paga;
                        if (monto <= 0) break;
                    }
                    if (monto > 0) dest["saldoAFavor"] = Num(dest, "saldoAFavor") + monto;
                    break;
                case "RECARGA":
                    Acreditar(dest, monto, "Recarga con tarjeta");
                    break;
                case "PAQUETE":
                    var p = Paquete(Str(log, "extra"));
                    Activar(dest, p, Str(p, "claveCredito"));
                    Compra(dest, p, "TARJETA");
                    break;
                case "AFILIACION" when u != null:
                case "DTH" when u != null: // a TV payment keeps the card for the monthly charges
                    var id = NextId("tarjetaPGP");
                    log["tarjetaId"] = id;
                    log["tarjeta"] = "PGP" + id;
                    Arr(u, "tarjetasPGP").Add(new JsonObject
                    {
                        ["id"] = id, ["token"] = "PGP" + id, ["numero"] = Str(log, "pan"), ["emisor"] = Str(log, "emisor"), ["alias"] = Str(log, "alias") ?? Str(log, "pan"),
                        ["estado"] = "ACTIVA", ["creado"] = Now(), ["vence"] = DateTime.Today.AddYears(3).ToString("MM/yy")
                    });
                    break;
            }
            if (u != null && Str(log, "tipo") != "AFILIACION")
                Arr(u, "historialPagos").Add(new JsonObject
                {
                    ["fecha"] = Str(log, "fecha"), ["hora"] = Str(log, "hora"), ["monto"] = Num(log, "monto"), ["operacion"] = Str(log, "tipo"),
                    ["descripcion"] = Str(log, "tipo") + " " + Str(log, "destino") + " autorización " + Str(log, "numAut"), ["emisor"] = Str(log, "emisor") ?? ""
                });
            return true;
        }

        JsonNode Recurrente(JsonNode s, bool recarga)
        {
            var o = new JsonObject
            {
                ["id"] = Int(s, "id"), ["tipoRecurrencia"] = Str(s, "frecuencia") ?? "MENSUAL", ["descripcionEstado"] = Str(s, "estado"), ["numTelefonoDestino"] = Int(s, "destino"),
                ["tarjeta"] = Str(s, "mascara") ?? "", ["proximaFechaEjecucion"] = Str(s, "proxima") ?? "", ["token_tarjeta_afiliada"] = Str(s, "tarjeta") ?? "",
                ["dia_recurrencia"] = Int(s, "dia"), ["hora_recurrencia"] = Int(s, "hora")
            };
            if (recarga) o["importe"] = Money(Num(s, "monto"));
            return o;
        }

        /// <summary>
        /// Creates or updates a recurrent bill payment (recarga = false) or top-up. aplicarHoy "-1" asks first (-5555)
        /// whether to charge today too; "1" charges today (declined unless PayCards: -2 with the log id), "0" only schedules.
        /// </summary>
        JsonObject GuardarRecurrente(Req r, JsonObject l, bool recarga)
        {
            var b = r.Body;
            var dest = Lineas[Str(b, "numTelefonoDestino") ?? ""]?.AsObject();
            var lista = Arr(l, recarga ? "recargasRecurrentes" : "pagosRecurrentes");
            var idTxt = Str(b, recarga ? "idSuscripcionRecarga" : "idSuscripcionPago");
            var s = lista.FirstOrDefault(x => Str(x, "id") == idTxt)?.AsObject();
            if (!string.IsNullOrEmpty(idTxt) && idTxt != "0" && s == null) return MT(r, NoEncontrado, "La suscripción " + idTxt + " no existe");
            var monto = recarga ? MontoRecarga(Int(l, "pais"), Str(b, "codRecarga")) : Arr(dest, "facturas").Sum(f => Num(f, "saldo"));
            var error = Destino(recarga ? "RECARGA" : "FACTURA", Str(b, "numTelefonoDestino"), recarga ? monto : 1, Int(l, "pais"), null);
            if (error != null) return MT(r, DestinoInvalido, error);
            var tokenTarjeta = Str(b["tarjetaCredito"], "tokenTarjeta");
            var u = UsuarioDe(r);
            var card = u == null ? null : Arr(u, "tarjetas").Concat(Arr(u, "tarjetasPGP")).FirstOrDefault(t => Str(t, "token") == tokenTarjeta);
            if (card == null) return MT(r, TarjetaInvalida, "La tarjeta seleccionada no existe");
            // New ones carry no state (or ALTA); updates send ACTIVO/INACTIVO.
            var alta = Str(b, "estadoSuscripcion") is not ("INACTIVO" or "BAJA");
            var aplicar = Str(b, "aplicarHoy");
            // The app sends the top-up frequency as a key (0 daily, 1 weekly, 2 fortnightly, 3 monthly) and reads it back by name;
            // day and hour not sent (a deactivation) stay as they were. A daily top-up sends its number of days instead of a day.
            var frecuencias = new[] { "DIARIA", "SEMANAL", "QUINCENAL", "MENSUAL" };
            var frecuencia = int.TryParse(Str(b, "frecuenciaSuscripcion"), out var fk) && fk >= 0 && fk < 4 ? frecuencias[fk]
                : Str(b, "frecuenciaSuscripcion") ?? Str(s, "frecuencia") ?? "MENSUAL";
            var dia = int.TryParse(Str(b, "diaInicioSuscripcion") ?? Str(b, "vencimientoSuscripcion"), out var d) ? d : s == null ? 1 : Int(s, "dia");
            // Asked first when the app asks (-1), or, for a top-up sent without a choice, when its first run falls today.
            var preguntar = aplicar == "-1" || (recarga && aplicar == null && (frecuencia == "DIARIA" || dia == DateTime.Today.Day));
            if (alta && preguntar && monto > 0)
                return MT(r, "-5555", recarga ? "¿Desea aplicar hoy la recarga?" : "¿Desea pagar hoy el saldo pendiente?").Also(o => o["saldoActual"] = Amount(Int(l, "pais"), monto));
            if (s == null) lista.Add(s = new JsonObject { ["id"] = NextId("recurrente"), ["hora"] = 8 });
            s["destino"] = Str(b, "numTelefonoDestino"); s["tarjeta"] = tokenTarjeta; s["mascara"] = Str(card, "numero");
            s["estado"] = alta ? "ACTIVO" : "INACTIVO"; s["dia"] = dia;
            if (int.TryParse(Str(b, "horaInicioSuscripcion"), out var h)) s["hora"] = h;
            s["proxima"] = ProximaEjecucion(Array.IndexOf(frecuencias, frecuencia).ToString(), dia).ToString("dd/MM/yyyy");
            if (recarga) { s["monto"] = monto; s["frecuencia"] = frecuencia; }
            var o = MT(r).Also(x => { x["suscripcionExitosa"] = "1"; x["saldoActual"] = Amount(Int(l, "pais"), monto); x["idLogTrans"] = ""; });
            if (alta && aplicar == "1" && monto > 0)
            {
                var log = NuevoLog(l, recarga ? "RECARGA" : "FACTURA", Str(b, "numTelefonoDestino"), monto,
                                   new Tarjeta { Token = tokenTarjeta, Pan = Str(card, "numero"), Tipo = Str(card, "tipo") ?? Str(card, "emisor") }, Str(u, "email"));
                var ok = Cobrar(log);
                Arr(l, "cobrosHistoricos").Add(new JsonObject
                {
                    ["fecha"] = Now(), ["monto"] = monto, ["numAut"] = Str(log, "numAut"), ["destino"] = Str(b, "numTelefonoDestino"), ["tipo"] = recarga ? "RECARGA" : "FACTURA",
                    ["estado"] = ok ? "EXITOSO" : "RECHAZADO", ["descripcion"] = ok ? "Cobro aplicado" : Str(log, "mensaje_error"), ["log"] = Int(log, "id")
                });
                o["idLogTrans"] = Str(log, "id");
                if (!ok) { o["mensaje"]["codResultado"] = "-2"; o["mensaje"]["descripcion"] = Str(log, "mensaje_error"); }
            }
            return o;
        }
    }
}
