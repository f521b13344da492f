// Stand-in for the operator's backend: sign-in (e-mail and Mobile Connect), sessions, accounts, lines and PINs.
using System.Text;
using System.Text.Json.Nodes;

namespace Backend
{
    public partial class BackendServer
    {
        // Result codes the app handles and the ones this stand-in uses for plain refusals.
        const int ClaveIncorrecta = -9401, UsuarioNoExiste = -9404, Migrar = -9405, CambioClaveForzado = -9418, SinLineas = -9502,
                  CorreoRegistrado = -9406, ClaveNoCumple = -9407, NumeroAsociado = -9409, NumeroNoExiste = -9411, PinIncorrecto = -9412;

        void MapCuenta()
        {
            On("GET /director/loginv2/loginUsuario/{usuario}/{clave}/{pais}/ELREVAN/{ip}/{marca}/{modelo}/{so}/{version}", Login);
            On("GET /director/loginv2/autenticarinfoclientepermisos/{pais}/{tel}/{clave}/ELREVAN/{marca}/{modelo}/{so}/{version}", r =>
            {
                var line = Lineas[r["tel"]]?.AsObject();
                if (line == null || Int(line, "pais") != r.Pais) return M(NumeroNoExiste.ToString(), "El número " + r["tel"] + " no pertenece a Cybeno");
                if (Str(line, "estado") == "PENDIENTE DE ASIGNAR") return M("-9410", "La línea " + r["tel"] + " está pendiente de validar con PIN");
                return Info(line, NewToken(Str(line, "usuario"), r["tel"]));
            }, false);
            On("GET /director/login/validatokensesion/{pais}/{tel}/ELREVAN/{token}", r => new JsonObject { ["resultado"] = TokenOk(r) ? "OK" : "ERROR" }, false);
            On("GET /director/login/gestiontoken/{pais}/{tel}/ELREVAN/{so}", r =>
            {
                var line = Lineas[r["tel"]]?.AsObject();
                if (line == null) return M(NumeroNoExiste.ToString(), "El número no existe");
                string push = r.Query["notificationToken"];
                line["pushToken"] = string.IsNullOrEmpty(push) ? null : push;
                line["pushDispositivo"] = (string)r.Query["id"];
                return M().Also(o => o["numAutorizacion"] = NextId("autorizacion").ToString());
            }, false);

            // Mobile Connect (the phone's operator sign-in), reached at https://{cc}.mobileconnect.ralvenor.com/{cc}/... through the
            // engine's host setting: authorize answers at once with a code for a known number, token trades the code.
            On("GET /{cc}/oauth2/authorize", r =>
            {
                string redirect = r.Query["redirect_uri"], state = r.Query["state"], hint = r.Query["login_hint"];
                var msisdn = (hint ?? "").Replace("MSISDN:", "");
                var line = Lineas.Select(kv => kv.Value.AsObject()).FirstOrDefault(l => Str(l, "pais") + Str(l, "numTelefono") == msisdn && Str(Pais(Int(l, "pais")), "mc") == r["cc"]);
                string loc;
                if (string.IsNullOrEmpty(redirect)) return new Raw { Status = 400, ContentType = "text/plain", Bytes = Encoding.UTF8.GetBytes("redirect_uri missing") };
                if (line == null) loc = redirect + "?error=access_denied&error_description=Unknown%20user&state=" + state;
                else
                {
                    var code = Guid.NewGuid().ToString("N");
                    ((JsonObject)(State["codigosMC"] ??= new JsonObject()))[code] = new JsonObject { ["telefono"] = Str(line, "numTelefono"), ["redirect"] = redirect };
                    loc = redirect + "?code=" + code + "&state=" + state;
                }
                return new Raw { Status = 302, Location = loc };
            }, false);
            On("POST /{cc}/oauth2/token", r =>
            {
                r.Form.TryGetValue("code", out var code);
                var c = code == null ? null : State["codigosMC"]?[code];
                // Only the "Basic " prefix of the Authorization header, the code and the grant
                // type are checked here. An OAuth 2.0 token endpoint also authenticates the client
                // from those credentials. When redirect_uri was sent to authorize, it also
                // requires the same redirect_uri in this request. This stub keeps that redirect
                // with the code but never compares it.
                if (c == null || r.Authorization == null || !r.Authorization.StartsWith("Basic ") || !r.Form.TryGetValue("grant_type", out var g) || g != "authorization_code")
                    return new Raw { Status = 400, ContentType = "application/json", Bytes = Encoding.UTF8.GetBytes("{\"error\":\"invalid_grant\"}") };
                State["codigosMC"].AsObject().Remove(code);
                var tel = Str(c, "telefono");
                // The id_token built below is plain base64 of a JSON object holding sub and
                // phone_number. An OpenID Connect provider returns a signed JWT instead: header,
                // payload and signature, each base64url-encoded and joined by dots. Code that
                // splits or verifies the token as a JWT will therefore not read this one.
                return new JsonObject
                {
                    ["access_token"] = Guid.NewGuid().ToString("N"), ["token_type"] = "Bearer", ["refresh_token"] = Guid.NewGuid().ToString("N"), ["expires_in"] = 3600,
                    ["id_token"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"sub\":\"" + tel + "\",\"phone_number\":\"" + tel + "\"}"))
                };
            }, false);

            // Accounts, lines and PINs (admon).
            On("GET /admon/moduloseguridad/recordarClave/{correo}/{pais}", r =>
            {
                var u = FindUser(r["correo"]);
                if (u == null) return A(null, UsuarioNoExiste, "El correo " + r["correo"] + " no está registrado");
                Enviar(r["correo"], "Su contraseña es " + Str(u, "clave"));
                return A();
            });
            On("GET /admon/moduloseguridad/crearUsuario/{correo}/{nombre}/{apellido}/{clave}/{migrar}/{pais}/{ambiente}", r =>
            {
                var u = FindUser(r["correo"]);
                if (u != null && Str(u, "estado") != "MIGRAR") return A(null, CorreoRegistrado, "El correo " + r["correo"] + " ya está registrado");
                var error = ReglaClave(r.Pais, r["clave"]);
                if (error != null) return A(null, ClaveNoCumple, error);
                if (u == null)
                {
                    u = new JsonObject { ["email"] = r["correo"].Trim(), ["tipo_usuario"] = "RESIDENCIAL", ["creado_por"] = r["ambiente"], ["tarjetas"] = new JsonArray(), ["tarjetasPGP"] = new JsonArray(), ["historialPagos"] = new JsonArray() };
                    Usuarios.Add(u);
                }
                u["nombre"] = r["nombre"]; u["apellido"] = r["apellido"]; u["clave"] = r["clave"]; u["pais"] = r.Pais; u["estado"] = "ACTIVO";
                return A();
            });
            On("GET /admon/moduloseguridad/asignarNumero/{correo}/{numero}/{padre}/ELREVAN/{pais}", r =>
            {
                var u = FindUser(r["correo"]);
                var line = Lineas[r["numero"]]?.AsObject();
                if (u == null) return A(null, UsuarioNoExiste, "El correo " + r["correo"] + " no está registrado");
                if (line == null || Int(line, "pais") != r.Pais) return A(null, NumeroNoExiste, "El número " + r["numero"] + " no pertenece a Cybeno");
                var owner = Str(line, "usuario");
                if (owner != null && !owner.Equals(Str(u, "email"), StringComparison.OrdinalIgnoreCase) && Str(line, "estado") == "ASIGNADO")
                    return A(null, NumeroAsociado, "El número " + r["numero"] + " ya está asociado a otra cuenta");
                line["usuario"] = Str(u, "email");
                if (Str(line, "tipoClienteDTH") is "PREPAGADO" or "HIBRIDO" or "PREPAGO")
                {
                    line["estado"] = "ASIGNADO";
                    return A().Also(o => o["estado"] = "DTH");
                }
                if (Str(line, "estado") != "ASIGNADO")
                {
                    line["estado"] = "PENDIENTE DE ASIGNAR";
                    line["pin"] = new Random().Next(1000, 9999).ToString();
                    Enviar(r["numero"], "Su PIN Cybeno es " + Str(line, "pin"));
                }
                return A();
            });
            On("GET /admon/moduloseguridad/validarPin/{correo}/{numero}/{pin}/{pais}/ELREVAN", r => ConLineaDeCuenta(r, line =>
            {
                if (Str(line, "pin") != r["pin"].Trim()) return A(null, PinIncorrecto, "El PIN ingresado es incorrecto");
                line["estado"] = "ASIGNADO";
                return A();
            }));
            On("GET /admon/moduloseguridad/recordarPin/{numero}/{correo}/{pais}/ELREVAN", r => ConLineaDeCuenta(r, line =>
            {
                Enviar(r["numero"], "Su PIN Cybeno es " + Str(line, "pin"));
                return A();
            }));
            On("GET /admon/moduloseguridad/eliminarNumero/{x}/{numero}/{correo}/{y}/{pais}/ELREVAN", r => ConLineaDeCuenta(r, line =>
            {
                line["usuario"] = null;
                line["estado"] = "DISPONIBLE";
                return A();
            }));
            On("GET /admon/moduloseguridad/obtenerNumeros/{correo}/{pais}", r =>
            {
                var u = FindUser(r["correo"]);
                var lineas = u == null ? new List<JsonObject>() : LineasDe(u).Where(l => Int(l, "pais") == r.Pais).ToList();
                // An account with no line left in the country (removed elsewhere, or gone) is answered as at sign-in.
                if (lineas.Count == 0) return A(null, SinLineas, u == null ? "La cuenta " + r["correo"] + " no existe" : "Su cuenta no tiene líneas asociadas");
                return A(new JsonArray(lineas.Select(l => Afiliado(l, u)).ToArray()));
            });
            On("GET /admon/moduloseguridad/cambioClave/{correo}/{actual}/{nueva}", r =>
            {
                var u = FindUser(r["correo"]);
                if (u == null) return A(null, UsuarioNoExiste, "El correo " + r["correo"] + " no está registrado");
                if (Str(u, "clave") != r["actual"]) return A(null, ClaveIncorrecta, "La contraseña actual es incorrecta");
                var error = ReglaClave(Int(u, "pais"), r["nueva"]);
                if (error != null) return A(null, ClaveNoCumple, error);
                u["clave"] = r["nueva"];
                if (Str(u, "estado") == "CAMBIO_CLAVE") u["estado"] = "ACTIVO";
                return A();
            });
        }

        /// <summary>
        /// E-mail sign-in. One line ready (or the user's chosen pilot) signs in on it; several lines give the
        /// line list; none gives -9502 (with the DTH orders, or the DTH account flag, when there are any).
        /// </summary>
        JsonObject Login(Req r)
        {
            var u = FindUser(r["usuario"]);
            if (u == null && Lineas[r["usuario"]] is JsonObject byNumber) u = FindUser(Str(byNumber, "usuario"));
            if (u == null) return LoginError(UsuarioNoExiste, "El usuario " + r["usuario"] + " no está registrado");
            if (Str(u, "clave") != r["clave"]) return LoginError(ClaveIncorrecta, "Usuario o contraseña incorrectos", u);
            if (Str(u, "estado") == "MIGRAR") return LoginError(Migrar, "Debe actualizar su cuenta para la nueva versión", u);
            if (Str(u, "estado") == "CAMBIO_CLAVE") return LoginError(CambioClaveForzado, "Debe cambiar su contraseña", u);
            var lineas = LineasDe(u).Where(l => Int(l, "pais") == r.Pais && Str(l, "estado") == "ASIGNADO").ToList();
            if (lineas.Count == 0)
            {
                var o = LoginError(SinLineas, "Su cuenta no tiene líneas asociadas", u);
                var ordenes = u["ordenesServicio"]?.AsArray().Where(x => Str(x, "estado") != "ACTIVADO").Select(Clone).ToArray();
                if (ordenes?.Length > 0) o["ordenesServicio"] = new JsonArray(ordenes);
                return o;
            }
            var piloto = lineas.FirstOrDefault(l => Str(l, "numTelefono") == Str(u, "piloto")) ?? (lineas.Count == 1 ? lineas[0] : null);
            if (piloto == null)
                return A(new JsonArray(lineas.Select(l => Afiliado(l, u)).ToArray())).Also(o => o["usuario"] = Usuario(u));
            var token = NewToken(Str(u, "email"), Str(piloto, "numTelefono"));
            var info = Info(piloto, token);
            info["usuario"] = Usuario(u);
            return A().Also(o => { o["info"] = info; o["usuario"] = Usuario(u); o["token"] = token; o["permisosUsuario"] = new JsonArray(); });
        }

        JsonObject LoginError(int cod, string descripcion, JsonObject u = null)
        {
            var o = A(null, cod, descripcion);
            if (u != null) o["usuario"] = Usuario(u);
            return o;
        }

        /// <summary>The login "info" of a line (RequestLoginUsuario.Info), also the whole reply of autenticarinfoclientepermisos.</summary>
        JsonObject Info(JsonObject l, string token)
        {
            var u = FindUser(Str(l, "usuario"));
            var o = M("0", null, token);
            foreach (var k in new[] { "codUso", "codCliente", "codCuenta", "numAbonado", "codPrestacion", "codPlan", "desPlan", "nombreCliente", "codSituacion", "codBolsaPasoSaldo", "numTelefono", "esFullStack", "tipoClienteDTH", "codPlanAA", "codPlanSCL" })
                o[k] = Str(l, k) ?? "";
            foreach (var k in new[] { "aplicaPortSaldos", "pospagoPrep", "aplicaBloqueoNav", "aplicaTugo", "aplicaPlanMedida" })
                o[k] = (Str(l, k) ?? "false").ToLowerInvariant();
            o["correoCliente"] = Str(l, "correo") ?? Str(u, "email") ?? "";
            o["costoPasaSaldo"] = Num(l, "costoPasaSaldo");
            o["montoMinRecargaSOS"] = Num(l, "montoMinRecargaSOS");
            o["montoMaxRecargaSOS"] = Num(l, "montoMaxRecargaSOS");
            o["cuenta"] = Str(u, "email") ?? "";
            o["usuario"] = u == null ? null : Usuario(u);
            o["permisos"] = new JsonArray();
            o["permisosUsuario"] = new JsonArray();
            return o;
        }

        static JsonObject Usuario(JsonObject u) => new JsonObject
        {
            ["nombre"] = Str(u, "nombre"), ["apellido"] = Str(u, "apellido"), ["email"] = Str(u, "email"), ["creado_por"] = Str(u, "creado_por") ?? "ELREVAN",
            ["tipo_usuario"] = Str(u, "tipo_usuario") ?? "RESIDENCIAL"
        };

        /// <summary>A line as the line lists show it (RequestObtenerNumerosAfiliados.Retorno / RequestLoginUsuario.Retorno).</summary>
        static JsonObject Afiliado(JsonObject l, JsonObject u) => new JsonObject
        {
            ["secusuariovpnid"] = (int)(long.Parse(Str(l, "numTelefono")) % 1000000), ["secusuarioid"] = Math.Abs(Str(u, "email").GetHashCode() % 100000), ["area"] = Str(l, "pais"),
            ["cod_cuenta"] = Int(l, "codCuenta"), ["cod_cliente"] = Int(l, "codCliente"), ["num_abonado"] = Int(l, "numAbonado"), ["num_celular"] = Int(l, "numTelefono"),
            ["nombre_cuenta"] = Str(l, "nombreCliente"), ["nombre_cliente"] = Str(l, "nombreCliente"), ["cod_tipo"] = Int(l, "codUso"),
            ["des_segmento"] = "RESIDENCIAL", ["cod_categoria"] = Str(l, "codUso"), ["des_categoria"] = Str(l, "desPlan"), ["es_piloto"] = 1,
            ["estado"] = Str(l, "estado"), ["pin"] = "", ["creado_el"] = "", ["creado_por"] = "ELREVAN", ["numero_padre"] = 0
        };

        /// <summary>Runs a handler on the line {numero} when it belongs to the account {correo}; else -9411.</summary>
        JsonObject ConLineaDeCuenta(Req r, Func<JsonObject, JsonObject> f)
        {
            var line = Lineas[r["numero"]]?.AsObject();
            if (line == null || !string.Equals(Str(line, "usuario"), r["correo"].Trim(), StringComparison.OrdinalIgnoreCase))
                return A(null, NumeroNoExiste, "El número " + r["numero"] + " no está asociado a su cuenta");
            return f(line);
        }

        IEnumerable<JsonObject> LineasDe(JsonObject u) =>
            Lineas.Select(kv => kv.Value.AsObject()).Where(l => string.Equals(Str(l, "usuario"), Str(u, "email"), StringComparison.OrdinalIgnoreCase));

        /// <summary>The password rules of a country (as obtenerConfiguracion hands them out); null when the password passes.</summary>
        string ReglaClave(int codPais, string clave)
        {
            var c = Pais(codPais)?["clave"];
            if (c == null) return null;
            if (clave.Length < Int(c, "min") || clave.Length > Int(c, "max")) return "La contraseña debe tener entre " + Int(c, "min") + " y " + Int(c, "max") + " caracteres";
            if (Int(c, "numero") == 1 && !clave.Any(char.IsDigit)) return "La contraseña debe tener un número";
            if (Int(c, "letra") == 1 && !clave.Any(char.IsLetter)) return "La contraseña debe tener una letra";
            if (Int(c, "mayuscula") == 1 && !clave.Any(char.IsUpper)) return "La contraseña debe tener una mayúscula";
            if (Int(c, "minuscula") == 1 && !clave.Any(char.IsLower)) return "La contraseña debe tener una minúscula";
            if (Int(c, "especial") == 1 && clave.All(char.IsLetterOrDigit)) return "La contraseña debe tener un carácter especial";
            return null;
        }

        /// <summary>Records a message (SMS or e-mail) the backend "sends"; tests read State["mensajesEnviados"].</summary>
        void Enviar(string destino, string texto) =>
            Arr(State, "mensajesEnviados").Add(new JsonObject { ["destino"] = destino, ["texto"] = texto, ["fecha"] = Now() });
    }
}
