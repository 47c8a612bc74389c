/*
 * Converts a small HTML page with the converter's JSON tag and special-character tables and
 * compares the text produced for each option set and locale. The tables are copied into a working
 * folder next to the page. xUnit builds a new instance for every test, so the constructor rewrites
 * these files each time, and a test may replace the page or add locale tables without affecting
 * the others.
 */
using System;
using System.IO;
using Dradato.Unity.Utils.HTML2TMP;
using UnityEngine;
using Xunit;
using Option = Dradato.Unity.Utils.HTML2TMP.Html2TextMeshPro.ConverterOption;

namespace Tests.Dradato
{
    public class Html2TmpTests
    {
        /// <summary>
        /// Against Converted, the heading becomes a 200% bold line and the entities are decoded.
        /// The two spaces and the comment after Jerry shrink to one space, the list item gets a
        /// bullet, and the script and the debugger div leave nothing.
        /// </summary>
        private const string Page = "<html><head><title>T</title></head>\n<body class=\"page\">\n<!-- type=product -->\n<img src=\"./product.png\">\n"
            + "<h1>Gr&uuml;&szlig;e</h1>\n\n\n<p>Tom &amp; <b>Jerry</b>  <!-- note --></p>\n<script>x();</script>\t<ul><li>one</li></ul>\n"
            + "<div id=\"debugger\">dump</div>\n</body></html>";
        private const string Converted = "<size=200%><b>Grüße</b></size>\nTom & <b>Jerry</b> \n• one";

        private readonly string tags, chars;

        public Html2TmpTests()
        {
            Engine.Reset();
            Workspace.Reset();
            Directory.CreateDirectory("html");
            tags = Path.GetFullPath("html/htmlTags.json");
            chars = Path.GetFullPath("html/specialChars.json");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "DradatoData/system/htmlTags.json"), tags, true);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "DradatoData/system/specialChars.json"), chars, true);
            File.WriteAllText("html/page.html", Page);
        }

        private Html2TextMeshPro converter;

        private string convert(Option options, string localeCode = "default", params string[] localeCodes)
        {
            // The converter is kept in the field so a test can read HtmlType and ProductImagePath
            // after converting.
            converter = new Html2TextMeshPro(tags, chars, options, localeCodes);
            return converter.ConvertToTextMeshPro(Path.GetFullPath("html/page.html"), localeCode);
        }

        [Fact]
        public void ConvertsAPageWithTheDefaultTables()
        {
            Assert.Equal(Converted, convert(Html2TextMeshPro.DEFAULT_OPTION));
            File.WriteAllText("html/page.html", Page.Replace("<!-- note -->", "<!-- note\non two lines -->"));
            Assert.Equal(Converted, convert(Html2TextMeshPro.DEFAULT_OPTION));
        }

        [Fact]
        public void ALocaleExtensionIsAppliedBeforeTheDefaultTables()
        {
            File.WriteAllText("html/htmlTags_de_DE.json", "{\"htmlTags\":[{\"htmlType\":\"all\",\"htmlBeginTag\":\"<b>\",\"htmlEndTag\":\"</b>\","
                + "\"styleBeginTag\":\"<color=red>\",\"styleEndTag\":\"</color>\",\"replacementMode\":\"RemoveTrailingEnd\"}]}");
            File.WriteAllText("html/specialChars_de_DE.json", "{\"specialChars\":[{\"character\":\"&szlig;\",\"replacement\":\"ss\"}]}");

            // With de_DE selected, its tables apply first: &szlig; becomes ss instead of ß, and
            // the paragraph's <b> becomes <color=red> with its end tag dropped, while the heading
            // keeps <b>. fr_FR has no tables, so it converts like the default.
            Assert.Equal("<size=200%><b>Grüsse</b></size>\nTom & <color=red>Jerry \n• one", convert(Html2TextMeshPro.DEFAULT_OPTION, "de_DE", "fr_FR", "de_DE"));
            Assert.Equal(Converted, convert(Html2TextMeshPro.DEFAULT_OPTION, "fr_FR", "fr_FR", "de_DE"));
        }

        [Fact]
        public void LegacySupportFindsTypeAndProductImage()
        {
            Assert.Equal(Converted, convert(Html2TextMeshPro.DEFAULT_OPTION | Option.LegacySupport));
            Assert.Equal("product", converter.HtmlType);
            // The image path is resolved against the page's folder.
            Assert.Equal(Path.GetFullPath("html/product.png"), converter.ProductImagePath);
        }

        [Fact]
        public void OptionsOffKeepHeaderAndCommentsAndTheFooterEndsAtBodyWithoutDebugger()
        {
            Assert.StartsWith("<html><head><title>T</title></head>\n<body class=\"page\">\n<!-- type=product -->\n", convert(Option.None));
            File.WriteAllText("html/page.html", Page.Replace("<div id=\"debugger\">dump</div>", "after"));
            // RemoveHeaderAndFooter alone keeps the comments. With no debugger div, the text still
            // ends at the body and keeps the trailing "after".
            Assert.Equal("<!-- type=product -->\n<size=200%><b>Grüße</b></size>\nTom & <b>Jerry</b> <!-- note -->\n• one\nafter", convert(Option.RemoveHeaderAndFooter));
        }
    }
}
