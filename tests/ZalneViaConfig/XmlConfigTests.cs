/*
 * Checks XmlConfig as an IConfigManager backed by a single XML file. Values persist across
 * instances, a missing key yields its default, and a file that cannot be parsed is treated as
 * empty.
 */
using System.IO;
using Xunit;
using ZalneVia;

namespace Fenvonix.Tests.ZalneViaConfig
{
    // XmlConfig: the file store GMod.GetUserConfig(.., ConfigType.Dat) and ZipCodeWindow use.
    public class XmlConfigTests
    {
        static string NewPath()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zv-xmlconfig-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Each test gets its own folder, so the fixed file name never collides; GetID returns
            // that name without its extension.
            return Path.Combine(dir, "ZipCodeWindow.xml");
        }

        [Fact]
        public void ValueWrittenIsReadBackFromFileWithItsDefault()
        {
            string path = NewPath();

            IConfigManager cfg = new XmlConfig(path);
            Assert.Equal("0", cfg.GetValue("우편번호_시도선택", "0"));
            // IsLastValueDefault reports whether the previous GetValue call fell back to its
            // default.
            Assert.True(cfg.IsLastValueDefault());

            Assert.True(cfg.SetValue("우편번호_시도선택", "3"));

            // a new store on the same file (next time the window opens) reads the saved value
            IConfigManager again = new XmlConfig(path);
            Assert.Equal("3", again.GetValue("우편번호_시도선택", "0"));
            Assert.False(again.IsLastValueDefault());
            Assert.Equal("", again.GetValue("없는키"));
            Assert.Equal("ZipCodeWindow", again.GetID());

            again.DeleteKey("우편번호_시도선택");
            // DeleteKey is saved to the file as well, so a fresh instance sees the default again.
            Assert.Equal("0", new XmlConfig(path).GetValue("우편번호_시도선택", "0"));
        }

        [Fact]
        public void UnreadableFileStartsEmptyAndIsRewrittenOnSave()
        {
            string path = NewPath();
            File.WriteAllText(path, "not xml <");

            IConfigManager cfg = new XmlConfig(path);
            Assert.Equal("800", cfg.GetValue("WindowWidth", "800"));

            // Saving replaces the unparseable content, so a new instance reads 1024.
            cfg.SetValue("WindowWidth", "1024");
            Assert.Equal("1024", new XmlConfig(path).GetValue("WindowWidth", "800"));
        }
    }
}
