using System;
using System.Globalization;
using Xunit;

namespace GalvoNex.DotNetExtensions.Tests {
    public class TranslatorTests {
        /// <summary>
        /// Translator reads the UI culture once, so it runs in an AppDomain of its own.
        /// </summary>
        [Fact]
        public void TranslatesFromTheFileOfTheUiCulture() {
            var domain = AppDomain.CreateDomain("de-DE", null, AppDomain.CurrentDomain.SetupInformation);
            domain.DoCallBack(TranslateInGerman);
            Assert.Equal("Datei speichern", domain.GetData("save"));
            Assert.Equal("Daten unter 'u' sind länger als das Maximum von 5", domain.GetData("long"));
            Assert.Equal("Not in the file", domain.GetData("missing"));
            AppDomain.Unload(domain);
        }

        static void TranslateInGerman() {
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            AppDomain.CurrentDomain.SetData("save", Translator.T("Save file"));
            AppDomain.CurrentDomain.SetData("long", Translator.T("Data at '{0}' is longer than the allowed maximum of {1}", "u", 5));
            AppDomain.CurrentDomain.SetData("missing", Translator.T("Not in the file"));
        }
    }
}
