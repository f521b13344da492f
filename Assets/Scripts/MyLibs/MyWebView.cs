/*
 * Opens a web view through an Android Java helper and reports the first redirect back to
 * subscribers. The three-argument Init hands the Java side the game object name, the target URL,
 * the stored redirect URL and the post data, so setRedirectURL has to run before Init for a new
 * value to take effect; RedirectDetected then raises OnCompleted with the URL as its Object.
 */
using System;
using UnityEngine;
using Sharer;


namespace Scripts.MyLibs
{
    public class MyWebView : MonoBehaviour, ISharer
    {

        private string redirectedUrl = "http://www.portal.example";
        
        public event EventHandler<ErrorEventArgs> OnErrorOcurred;
        public event EventHandler<CompletedEventArgs> OnCompleted;

        public void setRedirectURL(string redirectURL){
            redirectedUrl = redirectURL;
        }

       	public string AppId { get{ throw new NotImplementedException(); } set{ throw new NotImplementedException(); } }
		public string AppSecret { get{ throw new NotImplementedException(); } set{ throw new NotImplementedException(); } }
		public string ConsumerKey { get{ throw new NotImplementedException(); } set{ throw new NotImplementedException(); } }
		public string ConsumerSecret { get{ throw new NotImplementedException(); } set{ throw new NotImplementedException(); } }
		 
		public void Init( string gameObjectName ) { throw new NotImplementedException(); }  
        public void Init( string gameObjectName, string appId) { throw new NotImplementedException(); } 

        public void Init( string gameObjectName, string url, string postData) {
            AndroidJavaObject pluginInstance = new AndroidJavaObject("com.wellevik.WebViewHelper");
            pluginInstance.CallStatic("Init", gameObjectName, url, redirectedUrl, postData);
        }

        public void RedirectDetected( string url ) {
            try
            {
                if (OnCompleted != null)
                {
                    OnCompleted.Invoke(this, new CompletedEventArgs() { Object = url });
                    // Clearing the event after one raise makes the notification one-shot; later
                    // redirects do nothing until handlers subscribe again.
                    OnCompleted = null;
                }
            } catch(Exception) {
                
            }
        }
    }
    
}
