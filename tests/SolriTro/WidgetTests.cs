/*
 * Exercises the handlers that WidgetFactory picks for zipped .wgt and .zwf widget packages. Each
 * test zips name/content pairs into a package in its own temporary root, opens it into a tmp
 * subfolder, and checks the handler type and the feeds and podcasts it reports. It also checks the
 * $$name$$ smart values put into URLs and start files, the durations, tags and settings read for
 * publishing, and how Zwf1 playback writes sxml params back into its edit XML. Packages holding a
 * dll, an exe, web.config or an entry that climbs out of the folder must be refused with null
 * before anything is extracted.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Ionic.Zip;
using LorvoDex.Entities;
using SolriTro.Zwf;
using Xunit;

namespace Tests.SolriTro
{
    public class WidgetTests : IDisposable
    {
        private const string Feeds = "<feeds><feed name='News' filename='n.xml'>http://f/news</feed></feeds>";
        /// <summary>
        /// An edit XML with the title 'Old' and an item whose color is 'red'; playback is expected
        /// to overwrite that color from the sxml params.
        /// </summary>
        private const string EditXml = "<?xml version='1.0' encoding='utf-8'?><data><title>Old</title><item color='red'/></data>";
        /// <summary>
        /// Builds the Zwf1 sxml from a version 1.1 content package with two slides, the second
        /// marked inactive. The expected 15 s duration equals intro 2 + slide 10 + outro 3, with
        /// the inactive 99 s slide left out.
        /// </summary>
        private const string Xslt = "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>"
            + "<xsl:template match='/'><contentpackage version='1.1'><slides introlength='2' outrolength='3s'>"
            + "<slide duration='10'><param name='T' xpath='data/title'>Welcome <xsl:value-of select='data/title'/></param>"
            + "<param name='C' xpath='data/item@color'>BLUE</param></slide><slide active='false' duration='99'/></slides>"
            + "<feeds><feed name='News' filename='n.xml' refresh='5' edit='true'>http://f/news</feed></feeds>"
            + "</contentpackage></xsl:template></xsl:stylesheet>";
        /// <summary>
        /// Version 1.0 settings whose publisher names data.xml as the edit XML and t.xsl as the
        /// transform, so those two entries must be in the package too.
        /// </summary>
        private const string Zwf1Settings = "<content version='1.0'><publisher><edit>data.xml</edit><transform>t.xsl</transform></publisher></content>";

        private readonly DirectoryInfo root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));

        public void Dispose()
        {
            root.Delete(true);
        }

        /// <summary>
        /// The extraction target sits inside root, so Dispose removes it too; a refused package
        /// must leave it empty.
        /// </summary>
        private DirectoryInfo Extracted
        {
            get { return new DirectoryInfo(Path.Combine(root.FullName, "tmp")); }
        }

        /// <summary>Zips the name/content pairs into package{ext} and opens it the way the plug-ins do.</summary>
        private IZwfHandler Open(string ext, params string[] entries)
        {
            FileInfo file = new FileInfo(Path.Combine(root.FullName, "package" + ext));
            using (ZipFile zip = new ZipFile())
            {
                // The entries alternate between name and content, so ("a.xml", "<a/>", "b.txt",
                // "x") makes two zip entries.
                for (int i = 0; i < entries.Length; i += 2)
                {
                    zip.AddEntry(entries[i], entries[i + 1]);
                }
                zip.Save(file.FullName);
            }
            // The refusal tests expect null from this call for a rejected package.
            return WidgetFactory.CreateWidgetHandler(file, Extracted);
        }

        private static string FeedsOf(IZwfHandler handler)
        {
            // Each feed becomes 'type name file url' and the feeds are joined with '|', so one
            // string compares the whole list in order.
            return string.Join("|", handler.GetFeeds(handler.CreateSxmlFile()).Select(f => f.FeedType + " " + f.Name + " " + f.FileName + " " + f.Url));
        }

        private string ReadExtracted(string name)
        {
            return File.ReadAllText(Path.Combine(Extracted.FullName, name));
        }

        [Fact]
        public void WgtYieldsFeedsAndPodcastsWithSmartValues()
        {
            IZwfHandler handler = Open(".wgt", "smartdata.txt", "city=Oslo\nlang=no",
                "settings.xml", "<content><feeds><feed name='News' filename='n.xml' refreshinterval='00:10:00'>http://f/$$city$$?l=$$lang$$</feed></feeds>"
                + "<podcasts><podcast name='Pod' filename='p.xml'> http://p/$$city$$ </podcast></podcasts></content>");

            Assert.IsType<WgtHandler>(handler);
            Assert.Equal("Rss News n.xml http://f/Oslo?l=no|Podcast Pod p.xml http://p/Oslo", FeedsOf(handler));
            // The interval 00:10:00 comes back as a TimeSpan even though GetFeeds is given null
            // here instead of an sxml file.
            Assert.Equal(TimeSpan.FromMinutes(10), handler.GetFeeds(null)[0].RefreshInterval);
        }

        [Fact]
        public void SmartValueHoldingEqualsSignSurvivesReopening()
        {
            // The value contains '=' and '&'. It must come back whole from a second handler opened
            // on the same package and extracted folder.
            IWgtHandler publisher = (IWgtHandler)Open(".wgt", "settings.xml", "<content><feeds><feed name='N' filename='n.xml'>$$url$$</feed></feeds></content>", "index.html", "");
            publisher.AddSmartValue("url", "http://f/rss?id=5&page=2");

            // The player opens the already extracted folder again
            IZwfHandler player = WidgetFactory.CreateWidgetHandler(new FileInfo(Path.Combine(root.FullName, "package.wgt")), Extracted);
            Assert.Equal("http://f/rss?id=5&page=2", player.GetFeeds(player.CreateSxmlFile())[0].Url);
        }

        [Theory]
        [InlineData(typeof(Zwf2Handler), "settings.xml", "<content version='2.0'>" + Feeds + "</content>")]
        [InlineData(typeof(Zwf2Handler), "settings.xml", "<content version='2.5'>" + Feeds + "</content>")]
        [InlineData(typeof(Zwf1Handler), "old.sxml", "<contentpackage version='1.1'>" + Feeds + "</contentpackage>")]
        [InlineData(typeof(Zwf1Handler), "settings.xml", Zwf1Settings, "data.xml", EditXml, "t.xsl", Xslt)]
        public void ZwfYieldsFeeds(Type handlerType, params string[] entries)
        {
            // Version 2.0 and 2.5 settings both select Zwf2Handler. An sxml-only package, or
            // version 1.0 settings with a publisher edit and transform, selects Zwf1Handler.
            IZwfHandler handler = Open(".zwf", entries);

            Assert.IsType(handlerType, handler);
            Assert.Equal("Rss News n.xml http://f/news", FeedsOf(handler));
        }

        [Theory]
        [InlineData("bin/Evil.dll")]
        [InlineData("EVIL.DLL")]
        [InlineData("setup.exe")]
        [InlineData("web.config")]
        [InlineData("../outside.txt")]
        public void PackageWithCodeOrEscapingEntryIsRefusedBeforeExtraction(string entry)
        {
            // Each forbidden entry is tried in both package kinds; 'EVIL.DLL' shows the extension
            // check ignores case.
            Assert.Null(Open(".wgt", "index.html", "<html/>", entry, "MZ"));
            Assert.Null(Open(".zwf", "settings.xml", "<content version='2.0'/>", entry, "MZ"));
            // Neither package may leave anything in tmp, and the '../' entry must not show up
            // beside tmp in root.
            Assert.Empty(Extracted.GetFileSystemInfos());
            Assert.False(File.Exists(Path.Combine(root.FullName, "outside.txt")));
        }

        /// <summary>
        /// Expected durations: 15 is intro 2 + slide 10 + outro 3 from the transform; 7 is 1 + 4 +
        /// 2 from an edit.xml that is itself a slides document; 0 where there is no transform or no
        /// settings.
        /// </summary>
        [Theory]
        [InlineData(15, "settings.xml", Zwf1Settings, "data.xml", EditXml, "t.xsl", Xslt)]
        [InlineData(7, "settings.xml", "<content><publisher><edit>edit.xml</edit></publisher></content>",
            "edit.xml", "<?xml version='1.0' encoding='utf-8'?><slides introlength='1' outrolength='2'><slide duration='4'/></slides>")]
        [InlineData(0, "settings.xml", "<content version='1.0'/>")]
        [InlineData(0, "readme.txt", "no settings, no sxml")]
        public void Zwf1BuildsItsSxmlForPublishing(int seconds, params string[] entries)
        {
            IZwfHandler handler = Open(".zwf", entries);
            FileInfo sxml = handler.CreateSxmlFile();

            // An sxml file must exist even when there is nothing to build it from.
            Assert.True(File.Exists(sxml.FullName));
            Assert.Equal(TimeSpan.FromSeconds(seconds), handler.GetDefaultDuration(sxml));
            // A second call must return the same path.
            Assert.Equal(sxml.FullName, handler.CreateSxmlFile().FullName);
        }

        [Theory]
        [InlineData(null, "Welcome Grüße")]
        [InlineData("<contentpackage version='1.1'><slides introlength='0' outrolength='0'><slide>{0}</slide></slides></contentpackage>", "Hej & välkommen")]
        [InlineData("<slides introlength='0' outrolength='0'><slide>{0}</slide></slides>", "Hej & välkommen")]
        public void Zwf1PlaybackWritesParamsIntoTheEditXml(string editedSxml, string title)
        {
            // The title is set to 'Grüße' to check that non-ASCII text survives the rewrite.
            IZwfHandler handler = Open(".zwf", "settings.xml", Zwf1Settings, "data.xml", EditXml.Replace("Old", "Grüße"), "t.xsl", Xslt);
            FileInfo sxml = handler.CreateSxmlFile();
            // With null, the sxml built from the transform is used, and its T param text 'Welcome
            // ' plus the title gives 'Welcome Grüße'.
            if (editedSxml != null)
            {
                // As saved by the publisher after editing
                sxml = new FileInfo(Path.Combine(root.FullName, "edited.sxml"));
                // The CDATA text must reach the title with its '&' intact. Param X points at no
                // node and is skipped. Both a contentpackage root and a bare slides root are
                // accepted.
                File.WriteAllText(sxml.FullName, string.Format(editedSxml, "<param name='T' xpath='data/title'><![CDATA[Hej & välkommen]]></param>"
                    + "<param name='C' xpath='data/item@color'>BLUE</param><param name='X' xpath='data/missing'>ignored</param>"));
            }

            handler.PrepareForStartup(sxml);

            XmlDocument played = new XmlDocument();
            played.Load(Path.Combine(Extracted.FullName, "data.xml"));
            Assert.Equal(title, played.SelectSingleNode("data/title").InnerText);
            // The param says BLUE but 'blue' is expected, so the value is written in lower case.
            Assert.Equal("blue", played.SelectSingleNode("data/item/@color").Value);
        }

        [Theory]
        [InlineData("<?xml version='1.0'?><data><title>Grüße</title><item color='red'/></data>", "")]
        [InlineData(EditXml, "<param name='S' xpath='data/item@size'>1</param><param name='M' xpath='data/missing@color'>1</param>")]
        public void Zwf1PlaybackWritesTheParamsItCanPlace(string editXml, string unplaceable)
        {
            // The first case has a declaration with no encoding and only param C. The second adds
            // params for an attribute the item lacks and for a missing element, and neither of
            // these may be created.
            IZwfHandler handler = Open(".zwf", "settings.xml", Zwf1Settings, "data.xml", editXml, "t.xsl", Xslt);
            FileInfo sxml = new FileInfo(Path.Combine(root.FullName, "edited.sxml"));
            File.WriteAllText(sxml.FullName, "<slides introlength='0' outrolength='0'><slide>" + unplaceable + "<param name='C' xpath='data/item@color'>BLUE</param></slide></slides>");

            handler.PrepareForStartup(sxml);

            XmlDocument played = new XmlDocument();
            played.Load(Path.Combine(Extracted.FullName, "data.xml"));
            Assert.Equal("blue", played.SelectSingleNode("data/item/@color").Value);
            Assert.Null(played.SelectSingleNode("data/item/@size"));
            // No param here targets the title, so it keeps whatever the edit XML had.
            Assert.Equal(editXml.Contains("Grüße") ? "Grüße" : "Old", played.SelectSingleNode("data/title").InnerText);
        }

        [Theory]
        [InlineData("index.html", "edit.html")]
        [InlineData("play/start.html", "tpl.html", "settings.xml",
            "<content><player><startup>play/start.html</startup></player><publisher><edit templateFile='tpl.html'>edit.html</edit></publisher></content>")]
        [InlineData("main.html", "edit.html", "config.xml", "<widget xmlns='http://www.w3.org/ns/widgets'><content src='main.html'/></widget>")]
        public void WgtSmartValuesAreBuiltIntoItsStartFile(string startFile, string template, params string[] entries)
        {
            // The start file is packed holding 'stale' and the template holding placeholders. The
            // cases locate them as index.html with edit.html, through settings.xml startup and
            // templateFile, and through a W3C widget config.xml content src.
            IWgtHandler handler = (IWgtHandler)Open(".wgt", entries.Concat(new[] { template, "Hello $$name$$ from $$city$$", startFile, "stale" }).ToArray());
            handler.AddDefaultValue("city", "Oslo");
            handler.AddDefaultValue("name", "nobody");
            // A smart value wins over a default of the same name, so name becomes World while city
            // falls back to Oslo.
            handler.AddSmartValue("name", "World");

            handler.BuildPlayFile();

            Assert.Equal(Path.Combine(Extracted.FullName, startFile), handler.GetStartupFile().FullName);
            // A byte order mark is allowed at the start of the written file, hence the TrimStart
            // of U+FEFF.
            Assert.Equal("Hello World from Oslo", ReadExtracted(startFile).TrimStart('\uFEFF'));
            // The template itself must stay untouched so it can be built again.
            Assert.Equal("Hello $$name$$ from $$city$$", ReadExtracted(template));
        }

        [Theory]
        [InlineData(".wgt", 90, "news,oslo", "False", "True", "settings.xml",
            "<content><time><duration>90000</duration></time><properties><tags>news,oslo</tags><settings>"
            + "<param name='Speed' value='3' category='Ticker'/><param name='Broken' value='1'/></settings></properties>" + Feeds + "</content>")]
        [InlineData(".wgt", 300, null, "True", "False", "edit.html", "")]
        [InlineData(".zwf", 45, "sale", "True", "True", "settings.xml",
            "<content version='2.0'><time><duration>45000</duration></time><properties><tags>sale</tags></properties>"
            + "<publisher><edit>missing.swf</edit></publisher>" + Feeds + "</content>", "edit.swf", "")]
        [InlineData(".zwf", 300, null, "False", "False", "settings.xml", "<content version='2.0'/>")]
        [InlineData(".zwf", 15, null, null, "True", "settings.xml", Zwf1Settings, "data.xml", EditXml, "t.xsl", Xslt)]
        public void DefaultsAreReadForPublishing(string ext, int seconds, string tags, string editable, string hasFeeds, params string[] entries)
        {
            // The duration is given in milliseconds, so 90000 gives 90 s, and 300 s is expected
            // where there is no time element. Editable and HasFeeds are stored as the strings
            // 'True' or 'False', and the Zwf1 case leaves Editable unset.
            IZwfHandler handler = Open(ext, entries);
            FileInfo sxml = handler.CreateSxmlFile();
            BaseSettings settings = new BaseSettings();

            // ApplyDefaultSettings fills the settings object the asserts read, while duration and
            // tags are asked for separately.
            handler.ApplyDefaultSettings(sxml, settings);

            Assert.Equal(TimeSpan.FromSeconds(seconds), handler.GetDefaultDuration(sxml));
            Assert.Equal(tags, handler.GetDefaultTags());
            Assert.Equal(editable, settings.GetValue("Editable", "", null));
            Assert.Equal(hasFeeds, settings.GetValue("HasFeeds", "", null));
            // Only the first package has a categorised param
            Assert.Equal(tags == "news,oslo" ? "3" : null, settings.GetValue("Speed", "Ticker", null));
        }
    }
}
