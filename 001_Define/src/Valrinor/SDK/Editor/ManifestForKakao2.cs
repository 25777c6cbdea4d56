/*
 * Emits a fixed Android manifest fragment that registers the sign-in app key as meta-data; the
 * text is written into the generation buffer and then returned.
 */
namespace Valrinor.SDK.Editor {
    /// <summary>
    /// ManifestForKakao2에 대한 클래스입니다.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ManifestForKakao2 : ManifestForKakao2Base {
        public virtual string TransformText() {
            // The value points to a string resource, so the key itself is never placed in this
            // fragment.
            this.Write("\r\n<!-- For Kakao2 Auth START -->\r\n<meta-data\r\n\tandroid:name=\"com.kakao.sdk.AppKey\"\r\n\tandroid:value=\"@string/kakao_app_key\" >\r\n</meta-data>\r\n<!-- For Kakao2 Auth END -->");
            // Returns everything written so far, including this fragment.
            return this.GenerationEnvironment.ToString();
        }
    }
}
