using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DaltaRia.Tests
{
    public class StartTests
    {
        // Job 1: from the program's own start, a cfg whose licence hash (line 11) does not match is refused,
        // and so is a cfg of another structure; the program goes no further. Without DaltaRia.ini the cfg is located.
        [Fact]
        public void StartRefusesACfgThatIsNotValid()
        {
            string dir = Harness.NewDir();
            string data = Directory.CreateDirectory(Path.Combine(dir, "data")).FullName;
            foreach (string xsd in new[] { "DaltaRiaDoc.xsd", "DaltaRiaSerial.xsd" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xsd), Path.Combine(dir, xsd));
            }
            File.WriteAllText(Path.Combine(dir, "DaltaRia.ini"), data + "\\\n");
            string previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                File.WriteAllText(Path.Combine(data, "DaltaRia.cfg"), "2\nE\nMFACT\n\nHolder\n1\nNo Connection\n\n+000001+\nNON\n0123456789ABCDEF\n");
                Harness.Answer(DialogResult.OK, DialogResult.OK);
                typeof(FormMain).Assembly.EntryPoint.Invoke(null, new object[0]);
                Assert.Equal(new[] { "Config file content is not valid !", "You have to setup a new config file from Torlevik !" }, Harness.Seen);
                Assert.Matches("^[0-9]{6}$", File.ReadAllLines("/windows/PocketCe.")[0]);

                File.WriteAllText(Path.Combine(data, "DaltaRia.cfg"), "1\nE\n");
                Harness.Answer(DialogResult.OK, DialogResult.OK);
                typeof(FormMain).Assembly.EntryPoint.Invoke(null, new object[0]);
                Assert.Equal("Config file structure is not valid !", Harness.Seen[0]);
                Assert.Equal(2, Harness.Seen.Count);

                // without DaltaRia.ini the cfg is located by the user and its folder written into a new DaltaRia.ini
                File.Delete(Path.Combine(dir, "DaltaRia.ini"));
                Harness.Answer(DialogResult.OK, Path.Combine(data, "DaltaRia.cfg"), DialogResult.OK, DialogResult.OK, DialogResult.OK);
                typeof(FormMain).Assembly.EntryPoint.Invoke(null, new object[0]);
                Assert.StartsWith("Locate DaltaRia.cfg !\r\nN° Pocket PC : ", Harness.Seen[0]);
                Assert.Equal("New dataDir = " + data + "\\", Harness.Seen[1]);
                Assert.Equal(data + "\\", File.ReadAllLines(Path.Combine(dir, "DaltaRia.ini"))[0]);
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
        }
    }
}
