/*
 * The base that a preprocessed (runtime) text template derives from: TransformText writes the
 * template's text into GenerationEnvironment and returns it, and values placed in the text go
 * through ToStringHelper so they are written with the invariant culture.
 */
using System;
using System.Globalization;
using System.Text;

namespace Valrinor.SDK.Editor {
    public class ManifestTemplateBase {
        private StringBuilder generationEnvironmentField;
        private ToStringInstanceHelper toStringHelperField = new ToStringInstanceHelper();

        protected StringBuilder GenerationEnvironment {
            get {
                if (this.generationEnvironmentField == null)
                    this.generationEnvironmentField = new StringBuilder();
                return this.generationEnvironmentField;
            }
            set { this.generationEnvironmentField = value; }
        }

        public ToStringInstanceHelper ToStringHelper {
            get { return this.toStringHelperField; }
        }

        public void Write(string textToAppend) {
            this.GenerationEnvironment.Append(textToAppend);
        }

        public class ToStringInstanceHelper {
            private IFormatProvider formatProviderField = CultureInfo.InvariantCulture;

            public string ToStringWithCulture(object objectToConvert) {
                return Convert.ToString(objectToConvert, this.formatProviderField);
            }
        }
    }

    public class ManifestPushBase : ManifestTemplateBase {
    }

    public class ManifestForKakao2Base : ManifestTemplateBase {
    }
}
