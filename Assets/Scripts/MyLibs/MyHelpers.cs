/*
 * Static helpers shared across the app. They read device and platform details, check passwords
 * against per-country rules, percent-encode URL path segments, and pull named values such as
 * result codes, card ids and OAuth code and state out of response text with regular expressions.
 * They also build Unity and Gui3D objects such as textured quads and borders. Several methods read
 * shared state (Session country code, Session channel state, Platform.ActualRunningPlatform), so
 * their results depend on what was set before the call. Android-only calls go through
 * AndroidJavaClass, and when the native call throws they fall back to defaults or do nothing.
 */
using UnityEngine;

using Gui3D.Controls;
using Scripts.DataModels;
using System;

using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Scripts.MyLibs
{
	public static class MyHelpers
	{

		public const string AF_API_KEY = "YOUR_APPSFLYER_DEV_KEY";

		public const string espacio = " ";

		/// <summary>
		/// Each read also stores the version string in Session.versionApps, so reading this
		/// property is what fills that session field.
		/// </summary>
		public static string versionApp {
			get { return Session.versionApps = "3.8.0"; }
		}

		public static string versionDB{
			get{ return "2.2.8"; }
		}

		/// <summary>
		/// Fallback value that getCodResultadoPGP returns when the input holds no codResultado
		/// value.
		/// </summary>
		public static string codResultadoDefault{
			get{ return "-1"; }
		}

		/// <summary>
		/// A null message becomes the text "null" before ToString is called. Output appears only
		/// while Bootstrap.Script.debugging is set.
		/// </summary>
		public static void WriteLog(object message)
		{
			if (message == null) {
				message = "null";
			} 

			if (Bootstrap.Script.debugging) {
				GuiTextDebug.debug (message.ToString());
			}
		}

		/// <summary>
		/// Builds a standalone quad that shows a texture from Resources, placed at z = 2 relative
		/// to its parent space with unit scale.
		/// </summary>
		public static GameObject LoadImage(string path,float worldWidth, float worldHeight){
		
			GameObject gObj = new GameObject("Image");
			gObj.transform.localPosition = new Vector3( 0, 0, 2f); 
			gObj.transform.localScale = Vector3.one;
			gObj.transform.Rotate(0,180,90); 

			MeshFilter mf = (MeshFilter)gObj.AddComponent(typeof(MeshFilter));
			// The size is passed as height, then width. Keep this order together with the rotation
			// above, since the two together give the final on-screen orientation.
			mf.mesh = Helpers.CreateMesh(worldHeight, worldWidth);
			
			MeshRenderer mr = gObj.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
			mr.material.shader = Shader.Find("Mobile/Particles/Alpha Blended"); 				
			mr.material.color = new Color(1, 1, 1, 1); 

			
			// If Resources.Load finds no Texture2D at this path, the cast yields null and the
			// material has no main texture, but the object is still returned.
			Texture2D texture = Resources.Load(path) as Texture2D;			
			mr.material.mainTexture = texture;
			
			return gObj;
		}

		/// <summary>
		/// Rules come from the current country's configuration, looked up by Session.codPais. With
		/// no configuration, or a length outside the inclusive range [min, max], the result is
		/// false. For example, with min 8 and max 12, "abc123" (6 chars) fails.
		/// </summary>
		public static bool checkPass(string pass){
			PaisesModel paisObj = PaisesModel.obtenerConfiguracionPais (Session.codPais.ToString ());
			char[] passArray = pass.ToCharArray();		
			if (paisObj != null && pass.Length >= paisObj.clave_longitud_min && pass.Length <= paisObj.clave_longitud_max) {
				//Check case type
				if (paisObj.clave_requiere_mayuscula > 0 && pass.ToLowerInvariant ().Equals (pass)) {
					return false;
				} else if (paisObj.clave_requiere_minuscula > 0 && pass.ToUpperInvariant ().Equals (pass)) {
					return false;
				}

				// A single pass sets all three flags. Any char that is neither a letter nor a
				// digit, including a space, counts as special.
				bool hasLetter = false, hasNumber = false, hasSpecialChar = false;
				foreach (char c in passArray) {
				   hasLetter |= Char.IsLetter(c);
				   hasNumber |= Char.IsDigit(c);
				   hasSpecialChar |= !Char.IsLetterOrDigit(c);
				}

				// Each requirement field counts as switched on when it is above zero. For example,
				// "Abcdefg1" passes the letter and number rules but fails when a special char is
				// required.
				if(paisObj.clave_requiere_letra > 0 && !hasLetter){
						return false;
				}else if(paisObj.clave_requiere_numero > 0 && !hasNumber){
						return false;
				}else if(paisObj.clave_requiere_especial > 0 && !hasSpecialChar){						
						return false;
				}

				return true;
			}

			return false;
		} 

		public static string URLFriendly(string path){
			StringBuilder	cadena	= new StringBuilder();

			if (path.StartsWith("https://")) {
				path = path.Replace("https://",string.Empty);
				cadena.Append("https://");
			}else if(path.StartsWith("http://")){
				path = path.Replace("http://",string.Empty);
				cadena.Append("http://");
			}

			string [] cadenaAValidar = path.Split('/');
			if (cadenaAValidar.Length > 0) {
				// Segment 0 is the host, or the whole text when there is no slash, and is copied
				// without encoding.
				cadena.Append (cadenaAValidar[0]);

				for(int i=1; i < cadenaAValidar.Length; i ++){
					cadena.Append("/");
					cadena.Append(replaceURL(cadenaAValidar[i]));
				}
			}else{
				cadena.Append(path);
			}
				
			return cadena.ToString();
		}

		/// <summary>
		/// Maps each char in the listed set to its %XX form and copies every other char, letters,
		/// digits and non-ASCII included, unchanged. Because '%' is itself encoded, an
		/// already-encoded segment is encoded again: "%20" becomes "%2520".
		/// </summary>
		private static string replaceURL(string path){
			StringBuilder	cadena	= new StringBuilder();
			char caracter;
			foreach(char caracterT in path){
				caracter = caracterT; 
				if(caracter == '!'){
					cadena.Append("%21");
				}else if(caracter == '#'){
					cadena.Append("%23");
				}else if(caracter == '$'){
					cadena.Append("%24");
				}else if(caracter == '&'){
					cadena.Append("%26");
				}else if(caracter == '\''){
					cadena.Append("%27");
				}else if(caracter == '('){
					cadena.Append("%28");
				}else if(caracter == ')'){
					cadena.Append("%29");
				}else if(caracter == '*'){
					cadena.Append("%2A");
				}else if(caracter == '+'){
					cadena.Append("%2B");
				}else if(caracter == ','){
					cadena.Append("%2C");
				}else if(caracter == ':'){
					cadena.Append("%3A");
				}else if(caracter == ';'){
					cadena.Append("%3B");
				}else if(caracter == '='){
					cadena.Append("%3D");
				}else if(caracter == '?'){
					cadena.Append("%3F");
				}else if(caracter == '@'){
					cadena.Append("%40");
				}else if(caracter == '['){
					cadena.Append("%5B");
				}else if(caracter == ']'){
					cadena.Append("%5D");
				}else if(caracter == ' '){
					cadena.Append("%20");
				}else if(caracter == '%'){
					cadena.Append("%25");
				}else if(caracter == '-'){
					cadena.Append("%2D");
				}else if(caracter == '.'){
					cadena.Append("%2E");
				}else if(caracter == '<'){
					cadena.Append("%3C");
				}else if(caracter == '>'){
					cadena.Append("%3E");
				}else if(caracter == '\\'){
					cadena.Append("%5C");
				}else if(caracter == '^'){
					cadena.Append("%5E");
				}else if(caracter == '_'){
					cadena.Append("%5F");
				}else if(caracter == '`'){
					cadena.Append("%60");
				}else if(caracter == '{'){
					cadena.Append("%7B");
				}else if(caracter == '|'){
					cadena.Append("%7C");
				}else if(caracter == '}'){
					cadena.Append("%7D");
				}else if(caracter == '~'){
					cadena.Append("%7E");
				}else{
					cadena.Append(caracter);
				}
			}

			return cadena.ToString();
		}

		/// <summary>
		/// Treats each char of the input as one byte, keeping only its low 8 bits, then decodes
		/// those bytes as UTF-8. This rebuilds text whose UTF-8 bytes were read in as one char per
		/// byte. For example, the two chars 0xC3 0xA9 become "é".
		/// </summary>
		public static string DecodeFromUtf8(string utf8String)
		{
		    // copy the string as UTF-8 bytes.
		    byte[] utf8Bytes = new byte[utf8String.Length];
		    for (int i = 0; i < utf8String.Length; ++i)
		    {
		        utf8Bytes[i] = (byte)utf8String[i];
		    }
		 
		    return Encoding.UTF8.GetString(utf8Bytes,0,utf8Bytes.Length);
		}


		/// <summary>
		/// Maps the running platform to a name. The editor reports "WINDOWS", and any other
		/// platform gives an empty string.
		/// </summary>
		public static string obtenerSistemaOperativo(){		
			if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android || Platform.ActualRunningPlatform == Platform.RunningPlatform.Android){
				return "ANDROID";
			}else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone){
				return "IOS";
			}else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.BBZ10){
				return "BLACKBERRY10";
			}else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor){
				return "WINDOWS";
			}

			return string.Empty;
		}

		/// <summary>
		/// Numeric version of the same mapping, 0 to 3, with -1 for any other platform. These codes
		/// follow a different scheme from obtenerIdSistemaOperativo.
		/// </summary>
		public static int obtenerCodSisOp(){		
			if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android || Platform.ActualRunningPlatform == Platform.RunningPlatform.Android){
				return 0;
			}else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone){
				return 1;
			}else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.BBZ10){
				return 2;
			}else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor){
				return 3;
			}

			return -1;
		}

		/// <summary>
		/// On Android the brand is the first space-separated word of SystemInfo.deviceModel, so
		/// "samsung SM-G960F" gives "samsung". Other platforms get a fixed name.
		/// </summary>
		public static string obtenerMarca(){
			if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android) {
				if(SystemInfo.deviceModel.Split(' ').Length > 0){
					return SystemInfo.deviceModel.Split(' ')[0];
				} else {
					return "Undefined";
				}			

			} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Iphone) {
				return "Apple";

			} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.BBZ10) {
				return "RIM";
			} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android) {
				return "ANDROID";
			} else if (Platform.ActualRunningPlatform == Platform.RunningPlatform.UnityEditor) {
				return "WINDOWS";
			}
			return "Undefined";
		}

		/// <summary>
		/// On Android this returns only the second word of the model string, so "samsung SM-G960F"
		/// gives "SM-G960F" and "Google Pixel 7" gives "Pixel". A one-word model returns that word.
		/// Other platforms return the full string.
		/// </summary>
		public static string obtenerModelo(){
			if (Platform.ActualRunningPlatform == Platform.RunningPlatform.Android) {
				if(SystemInfo.deviceModel.Split(' ').Length > 1){
						return SystemInfo.deviceModel.Split(' ')[1];
				}else if(SystemInfo.deviceModel.Split(' ').Length > 0){
					return SystemInfo.deviceModel.Split(' ')[0];
				}
				return "Undefined";

			} else {
				return SystemInfo.deviceModel;
			}

		}

		public static string obtenerVersionSistemaOperativo(){
			return SystemInfo.operatingSystem;
		}



		/// <summary>
		/// Returns the first signed integer after "codResultado=", matched case-insensitively. For
		/// example, "x=1&amp;codResultado=-3&amp;y=2" gives "-3". With no match it returns
		/// codResultadoDefault.
		/// </summary>
		public static string getCodResultadoPGP(string input){
		
			if (!string.IsNullOrEmpty(input)) {
				Regex reg = new Regex("codResultado=(?<codResultado>-?[0-9]+)", RegexOptions.IgnoreCase);
				MatchCollection mc = reg.Matches (input);

				if (mc.Count > 0) {
					foreach (Match m in mc) {
						Group grpt = m.Groups ["codResultado"];

						if (grpt.ToString ().Trim ().Length > 0) {
							return grpt.ToString ();
						} 
					}
				}
			}
			return codResultadoDefault;
		}

		public static string getCodeMobileConnect(string input){

			if (!string.IsNullOrEmpty(input)) {
				// The lazy capture runs up to, but not including, the next '&' through the
				// lookahead. So "code=abc&state=x" gives "abc", while a code at the end of the
				// text with no '&' after it does not match and gives an empty string.
				Regex reg = new Regex("code=(?<code>.*?(?=&))", RegexOptions.IgnoreCase);
				MatchCollection mc = reg.Matches (input);

				if (mc.Count > 0) {
					foreach (Match m in mc) {
						Group grpt = m.Groups ["code"];

						if (grpt.ToString ().Trim().Length > 0) { 
							return grpt.ToString ();
						} 
					}
				}
			}
			return string.Empty;
		}

		public static string getStateMobileConnect(string input){
			
			if (!string.IsNullOrEmpty(input)) {
				// Captures everything after "state=" to the end of the line, later parameters
				// included. For example, "code=a&state=xyz&foo=1" gives "xyz&foo=1".
				Regex reg = new Regex("state=(?<state>.*)", RegexOptions.IgnoreCase);
				MatchCollection mc = reg.Matches (input);

				if (mc.Count > 0) {
					foreach (Match m in mc) {
						Group grpt = m.Groups ["state"];
						
						if (grpt.ToString ().Trim().Length > 0) { 
							return grpt.ToString ();
						} 
					}
				}
			}
			return string.Empty;
		}

		public static int getIdTarjetaPGP(string input){

			if (!string.IsNullOrEmpty(input)) {
				Regex reg = new Regex("tcppusuariotokenid=(?<tcppusuariotokenid>-?[0-9]+)", RegexOptions.IgnoreCase);
				MatchCollection mc = reg.Matches (input);

				if (mc.Count > 0) {
					foreach (Match m in mc) {
						Group grpt = m.Groups ["tcppusuariotokenid"];

						if (grpt.ToString ().Trim().Length > 0) { 
							int nIdTarjeta;
							// Digits that overflow int make TryParse fail and give -1, the same
							// value as no match.
							if(!int.TryParse(grpt.ToString(), out nIdTarjeta)){
								nIdTarjeta = -1;
							}
							return nIdTarjeta;
						} 
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Same extraction as getIdTarjetaPGP, but the digits are returned as text unparsed, with
		/// "-1" when absent.
		/// </summary>
		public static string getLogId(string input){
			if (!string.IsNullOrEmpty(input)) {
				Regex reg = new Regex("tcamtlogid=(?<tcamtlogid>-?[0-9]+)", RegexOptions.IgnoreCase);
				MatchCollection mc = reg.Matches (input);

				if (mc.Count > 0) {
					foreach (Match m in mc) {
						Group grpt = m.Groups ["tcamtlogid"];

						if (grpt.ToString ().Trim().Length > 0) { 
							return grpt.ToString ();
						} 
					}
				}
			}
			return "-1";
		}

		public static string obtenerNumeroRegExp(string input){
			
			// The input must not be null, since Replace is called on it.
			Regex reg = new Regex(@"(.-\d)*(?<number>(\d+)(\.\d+)?)(.-\d)*", RegexOptions.IgnoreCase);
			// Commas are removed first so thousand separators join the digits. For example,
			// "1,250.50 MB" yields "1250.50". When there is no digit at all, the result is "0.00".
			input = input.Replace(",", string.Empty);
			MatchCollection mc = reg.Matches (input);

			if (mc.Count > 0) {
				foreach (Match m in mc) {
					Group grpt = m.Groups ["number"];
					
					if (grpt.ToString ().Trim().Length > 0) { 
						return grpt.ToString ();
					} 
				}
			}
		
			return "0.00";
		}


		/// <summary>
		/// Asks a native Android plugin for the address. Any exception, such as running off
		/// Android, is logged and leaves the value empty.
		/// </summary>
		public static string getIpAddress(){
			string sIPValor = string.Empty;
					
			try{
				using(AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				using(AndroidJavaObject context = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					AndroidJavaClass jclass = new AndroidJavaClass("com.wellevik.plugins.NetworkIdentifier");
					sIPValor  = jclass.CallStatic<string>("getIpAddress");						
				}
			}catch(Exception ex){
				MyHelpers.WriteLog("ERROR ANDROID JAVA" + ex.ToString());
			}
			
			if(sIPValor.Trim().Length == 0 || sIPValor.Equals("0.0.0.0")){
				sIPValor = "127.0.0.1";
			}
			return sIPValor;					
		}

		/// <summary>
		/// Regresa un string con caracteres escapados
		/// </summary>
		public static string cleanInput(string input){
			// Only the encoded slash "%2F" is changed: its '%' is encoded again, so it survives
			// one more round of decoding.
			return input.Replace ("%2F", "%252F");
		}

		/// <summary>
		/// iOS = 0,
		/// Android = 1,
		/// Windows = 2,
		/// Symbian = 3,
		/// BlackBerry = 4,
		/// NA = 9
		/// </summary>
		public static int obtenerIdSistemaOperativo(){
			// Returns 2 on every platform, which the list above gives as Windows.
			return 2;
		}

		/// <summary>
		/// Passes the current activity, the bundle id and the url to a native helper. Any exception
		/// is swallowed, so off Android, or when the call fails, nothing happens.
		/// </summary>
		public static void OpenApp(string idBundle, string url){			
			try {
				AndroidJavaClass ajc_package = new AndroidJavaClass("com.wellevik.apphelper.AppHelper");
				AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject context = ajc.GetStatic<AndroidJavaObject>("currentActivity");		
									
				ajc_package.CallStatic("OpenAppIfInstalled", context, idBundle, url );
				
			} catch (Exception) {				
			}
		}

		/// <summary>
		/// Obtiene el valor ej: 4GB de capacidad  = 4, 300MB velociadad = 300
		/// </summary>
		public static string[] getValueDims(string valor) {

			try{

				if(string.IsNullOrEmpty(valor)){
					return new string[]{ string.Empty, string.Empty };
				}

				// The number is the first one in the text. The unit is the text after the first
				// space, or the text after the number when there is no space. For
				// example, "4GB" gives {"4", "GB"}, and "300 MB" gives {"300", "MB"}.
				string numberSpeed  = obtenerNumeroRegExp(valor);
				int posicionEspacio = valor.IndexOf(" ", StringComparison.InvariantCulture);
				if(posicionEspacio == -1){
					int posicionNumero = valor.IndexOf(numberSpeed, StringComparison.InvariantCulture);
					// With no space, the split point is the last char of the number, so the unit
					// starts right after it. "4GB" finds "4" at index 0, splits at 0 and takes
					// "GB". When the number is not found, the split is 0 and the unit starts at
					// index 1.
					posicionEspacio = posicionNumero >= 0 ? posicionNumero + numberSpeed.Length - 1 : 0;
				}
				string strSpeed = valor.Substring(posicionEspacio + 1);
				
				// If the unit part holds the same number, the number came after the text, so the
				// unit is taken from before the split instead. "Velocidad 300" gives {"300",
				// "Velocidad"}.
				if(obtenerNumeroRegExp( strSpeed).Equals(numberSpeed)){
					strSpeed = valor.Substring(0, posicionEspacio);
				}

				int point = numberSpeed.IndexOf(".", StringComparison.InvariantCulture);

				// Decimals are dropped only when more than three digits come before the point, so
				// "1250.50" becomes "1250" while "4.5" stays.
				if(point > 3){
					numberSpeed = numberSpeed.Substring(0	,point);
				}

				return new string[]{ numberSpeed, strSpeed };
				  
			}catch(Exception ){ return new string[]{ string.Empty, string.Empty }; }    
		}

		/// <summary>
		/// Adds a container the size of control, aligned top-left, holding four strips placed by
		/// their margins. The top and bottom strips span the full width, and the left and right
		/// strips the full height. The bottom and right strips are offset by the size minus
		/// borderWidth, so all four overlap at the corners.
		/// </summary>
		public static void createBorder(EmptySpace control, Color color, float borderWidth)
		{			
			EmptySpace contenedor = MyGameObject.Instantiate<EmptySpace>();
			contenedor.ActualDimentions = control.ActualDimentions;
			contenedor.ChildHorizontalAlignmentProperty = EmptySpace.HorizontalAligment.Left;
			contenedor.ChildVerticalAlignmentProperty = EmptySpace.VerticalAlignment.Top;
			
			EmptySpace borderTop = MyGameObject.Instantiate<EmptySpace>();
			borderTop.ActualDimentions = new Vector3(control.ActualDimentions.x, borderWidth);
			borderTop.MarginProperty.Top = 0;
			borderTop.MarginProperty.Left= 0;
			borderTop.setBackground(color);
			
			EmptySpace borderBottom = MyGameObject.Instantiate<EmptySpace>();
			borderBottom.ActualDimentions = borderTop.ActualDimentions;
			borderBottom.MarginProperty.Top = control.ActualDimentions.y - borderWidth;
			borderBottom.MarginProperty.Left= 0;
			borderBottom.setBackground(color);
			
			EmptySpace borderLeft = MyGameObject.Instantiate<EmptySpace>();
			borderLeft.ActualDimentions = new Vector3(borderWidth, control.ActualDimentions.y);
			borderLeft.MarginProperty.Top = 0;
			borderLeft.MarginProperty.Left = 0;
			borderLeft.setBackground(color);
			
			EmptySpace borderRight = MyGameObject.Instantiate<EmptySpace>();
			borderRight.ActualDimentions = borderLeft.ActualDimentions;
			borderRight.MarginProperty.Top = 0;
			borderRight.MarginProperty.Left = control.ActualDimentions.x - borderWidth;
			borderRight.setBackground(color);
			
			control.AddChildren(contenedor);
			contenedor.AddChildren(borderTop);
			contenedor.AddChildren(borderBottom);
			contenedor.AddChildren(borderLeft);
			contenedor.AddChildren(borderRight);
		}

		/**
		 * Obtiene la url para OAUTH
		 * */
		public static string getRedirectUrlMC(){
			return "https://app.example/";
		}

		/// <summary>
		/// Any codPais not listed gives an empty string. The token and user-portal lookups below
		/// use the same five codes.
		/// </summary>
		public static string getAuthorizationEndpointMC(int codPais){
			switch (codPais) {
				case 502:
				return "https://gt.mobileconnect.ralvenor.com/gt/oauth2/authorize";

				case 503:
				return "https://sv.mobileconnect.ralvenor.com/sv/oauth2/authorize";

				case 505:
				return "https://ni.mobileconnect.ralvenor.com/ni/oauth2/authorize";

				case 506:
				return "https://cr.mobileconnect.ralvenor.com/cr/oauth2/authorize";

				case 507:
				return "https://pa.mobileconnect.ralvenor.com/pa/oauth2/authorize";
			}
			return string.Empty;
		}

		public static string getTokenEndpointMC(int codPais){
			switch (codPais) {
				case 502:
				return "https://gt.mobileconnect.ralvenor.com/gt/oauth2/token";

				case 503:
				return "https://sv.mobileconnect.ralvenor.com/sv/oauth2/token";

				case 505:
				return "https://ni.mobileconnect.ralvenor.com/ni/oauth2/token";

				case 506:
				return "https://cr.mobileconnect.ralvenor.com/cr/oauth2/token";

				case 507:
				return "https://pa.mobileconnect.ralvenor.com/pa/oauth2/token";
			}

			return string.Empty;
		}

		public static string getClientIdMC(){
			return "YOUR_MOBILECONNECT_CLIENT_ID";
		}

		public static string getClientSecretMC(){
			return "YOUR_MOBILECONNECT_CLIENT_SECRET";
		}

		public static string getUserPortalMC(int codPais){
			switch (codPais) {
				case 502:
				return "https://gt.mobileconnect.ralvenor.com/gt/userportal";

				case 503:
				return "https://sv.mobileconnect.ralvenor.com/sv/userportal";

				case 505:
				return "https://ni.mobileconnect.ralvenor.com/ni/userportal";

				case 506:
				return "https://cr.mobileconnect.ralvenor.com/cr/userportal";

				case 507:
				return "https://pa.mobileconnect.ralvenor.com/pa/userportal";
			}

			return string.Empty;
		}


		public static void OpenBrowser(String Url, bool isHttps = false){


			if(Url == null){
				return;
			}

			if(isHttps){
				if (!Url.StartsWith ("https", StringComparison.InvariantCultureIgnoreCase)) {
					if (Url.StartsWith ("http://", StringComparison.InvariantCultureIgnoreCase)) {
						Url = "https://" + Url.Substring (7);
					} else {
						Url = "https://" + Url;
					}
				}

			}else{
				if(!Url.StartsWith("http", StringComparison.InvariantCultureIgnoreCase)){
					Url = "http://" + Url;
				}
			}
				

			Application.OpenURL (Url);
		}

		public static void clearMenuChildren(Menu menu)
		{
			// Children are copied to a separate list first, so removing them from the menu does
			// not change the collection being enumerated.
			List<MyGameObject> listRemovibles = new List<MyGameObject>();
			foreach (MyGameObject child in menu.getStackChildren()) {
				listRemovibles.Add(child);
			}
			
			foreach (MyGameObject child in listRemovibles) {
				menu.remove (child);
				// Each child is detached from the menu, then its GameObject is destroyed at once
				// rather than at the end of the frame.
				UnityEngine.Object.DestroyImmediate (child.gameObject);
			}
		}

		/// <summary>
		/// Only exactly 1 takes the singular. Zero and negative values use the plural, so 0 gives
		/// "0 días".
		/// </summary>
		public static string formatDiasDTH(int dias){
			if (dias == 1){
				return "1 día";
			}
			return dias + " días";
		}

		public static string getCanal{
			get{
				// Only the DTH login state gives "DTH". Every other state gives "ELREVAN".
				if (Session.esCybenoTv == esCybenoTvState.loginDTH){
					return "DTH";
				}
				return "ELREVAN";
			}
		}
	}
}
