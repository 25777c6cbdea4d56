/*
 * Builds an Android manifest XML fragment as a string: a broadcast receiver whose intent-filter
 * category is packageName, the Play services version meta-data, and two services listening for
 * incoming messages and instance ID events. TransformText writes fixed text around packageName
 * into the buffer from ManifestPushBase and returns that buffer's content, so packageName must be
 * set before the call.
 */
#pragma warning disable 1591

namespace Valrinor.SDK.Editor {
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "/Users/devuser/Documents/Lib/AndroidLib/ValrinorSDK/Editor/ManifestPush.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ManifestPush : ManifestPushBase {
        
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText() {
            // The receiver requires the SEND permission. The text stops inside the category's name
            // attribute so the package name lands there next.
            this.Write("\r\n<receiver\r\n\tandroid:name=\"com.drararen.valrinor.push.NZPushBroadcastReceiver\"\r\n\tandro" +
                    "id:permission=\"com.google.android.c2dm.permission.SEND\" >\r\n\t<intent-filter>" +
                    "\r\n\t\t<action android:name=\"com.google.android.c2dm.intent.RECEIVE\" />\r\n\t\t<categ" +
                    "ory android:name=\"");
            
            #line 6 "/Users/devuser/Documents/Lib/AndroidLib/ValrinorSDK/Editor/ManifestPush.tt"
            // For example, "com.example.game" yields category android:name="com.example.game".
            this.Write(this.ToStringHelper.ToStringWithCulture(packageName));
            
            #line default
            #line hidden
            // Closes the attribute and the receiver. The services are marked not exported, so
            // other apps cannot start them directly.
            this.Write("\" />\r\n\t</intent-filter>\r\n</receiver>\r\n<meta-data\r\n\tandroid:name=\"com.google.andro" +
                    "id.gms.version\"\r\n\tandroid:value=\"@integer/google_play_services_version\" />\r\n\r" +
                    "\n\r\n<service\r\n\tandroid:name=\"com.drararen.valrinor.push.NZGcmListenerService\"\r\n\tan" +
                    "droid:exported=\"false\" >\r\n\t<intent-filter>\r\n\t<action android:name=\"com.googl" +
                    "e.android.c2dm.intent.RECEIVE\" />\r\n\t</intent-filter>\r\n\t</service>\r\n<service\r\n\t" +
                    "android:name=\"com.drararen.valrinor.push.NZInstanceIDListenerService\"\r\n\tandroid:ex" +
                    "ported=\"false\">\r\n\t<intent-filter>\r\n\t<action android:name=\"com.google.android.g" +
                    "ms.iid.InstanceID\" />\r\n\t</intent-filter>\r\n\t</service>");
            return this.GenerationEnvironment.ToString();
        }
        
        #line 27 "/Users/devuser/Documents/Lib/AndroidLib/ValrinorSDK/Editor/ManifestPush.tt"

		/// <summary>
		/// Read only by TransformText, so it must be set before that call.
		/// </summary>
		public string packageName { set; get; }
    
    #line default
    #line hidden
    }
    #line default
    #line hidden
}
