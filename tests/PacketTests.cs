/*
 * Tests on signing, saving a zip packet, clearing the editor's temp folder and printing.
 * MakeCertificate makes a throwaway self-signed PKCS#12 file by running the openssl command line,
 * so openssl must be on the path. Sign returns null on success and an error message otherwise.
 * SavePacket writes the document, adding a detached signature entry only after a successful Sign.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Text.RegularExpressions;
using torbetra.Common.Control;
using Xunit;

namespace Editor.Tests
{
    public class PacketTests
    {
        /// <summary>
        /// Makes a self-signed certificate file with openssl; without its key when keyless.
        /// </summary>
        private static string MakeCertificate(bool keyless)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            // -nodes leaves the private key unencrypted so the export step can read it without a
            // passphrase; -keyless exports the certificate alone with -nokeys.
            Run(dir, "req -x509 -newkey rsa:2048 -keyout key.pem -out cert.pem -days 2 -nodes -subj /CN=Test");
            Run(dir, "pkcs12 -export -legacy -out cert.pfx -in cert.pem -passout pass:secret " + (keyless ? "-nokeys" : "-inkey key.pem"));
            return Path.Combine(dir, "cert.pfx");
        }

        private static void Run(string dir, string arguments)
        {
            Process p = Process.Start(new ProcessStartInfo("openssl", arguments) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true });
            // Standard error is read to the end before waiting, so a full error pipe cannot block
            // openssl while the test waits for it to exit.
            p.StandardError.ReadToEnd();
            p.WaitForExit();
        }

        [Fact]
        public void PacketOfASignedDocumentHoldsTheDocumentAndASignatureThatVerifies()
        {
            Session s = new Session();
            s.Editor<torbetraBaseEdit>("Anketa", "OrgName").EditValue = "ООО Ромашка";
            Assert.Null(s.Mediator.Sign(MakeCertificate(false), "secret"));
            string packet = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            s.Mediator.SavePacket(packet);

            using (ZipArchive zip = ZipFile.OpenRead(packet))
            {
                Assert.Equal(new[] { "Anketa.xtdd", "Anketa.xtdd.sig" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
                byte[] document = Read(zip.GetEntry("Anketa.xtdd"));
                Assert.Contains("ООО Ромашка", System.Text.Encoding.UTF8.GetString(document));
                // The signature is detached (second argument true), so the document bytes are
                // supplied as content; CheckSignature(true) verifies the signature only, not the
                // certificate chain.
                SignedCms cms = new SignedCms(new ContentInfo(document), true);
                cms.Decode(Read(zip.GetEntry("Anketa.xtdd.sig")));
                cms.CheckSignature(true);
                Assert.Equal("CN=Test", cms.SignerInfos[0].Certificate.Subject);
            }

            // A file in a sibling folder of the app's temp area must survive closing the view,
            // while the editor's own temp folder must be gone.
            string other = Path.Combine(torbetra.Utils.Config.GetAppPath(), "temp", "other", "kept.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(other));
            File.WriteAllText(other, "another editor's");
            s.View.Show();
            s.View.Close();
            Assert.True(File.Exists(other));
            Assert.False(Directory.Exists(torbetra.Utils.Config.GetTempPath()));
        }

        [Fact]
        public void WrongPasswordOrKeylessCertificateSignsNothing()
        {
            Session s = new Session();
            // Each failed Sign returns its message and must leave nothing signed, so the packet
            // then holds only the document.
            Assert.Equal("Неверный пароль или файл сертификата", s.Mediator.Sign(MakeCertificate(false), "wrong"));
            Assert.Equal("Сертификат не содержит закрытого ключа", s.Mediator.Sign(MakeCertificate(true), "secret"));
            string packet = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            s.Mediator.SavePacket(packet);
            using (ZipArchive zip = ZipFile.OpenRead(packet))
                Assert.Equal(new[] { "Anketa.xtdd" }, zip.Entries.Select(e => e.Name));
        }

        private static byte[] Read(ZipArchiveEntry entry)
        {
            using (Stream stream = entry.Open())
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        [Fact]
        public void PrintedTextHoldsThePagesOfTheDocumentWithFieldsAndGridRows()
        {
            Session s = new Session();
            // Before the optional page is loaded, its text is absent from the printout.
            Assert.DoesNotContain("Дополнительные сведения", s.Mediator.CreatePrintDocument().Text);
            DocumentTests.Fill(s);
            // A second office page is added on top of the one from Fill, so the office staff label
            // appears twice.
            s.Editor<torbetraGridAddedPage>("Page_Grids", "Offices").NewPage();

            string text = s.Mediator.CreatePrintDocument().Text;
            Assert.StartsWith("Анкета организации", text);
            Assert.Contains("Наименование организации: ООО Ромашка", text);
            Assert.Contains("Есть филиалы: Да", text);
            Assert.Contains("Прибыль\t60", text);
            // Grid rows print as tab-separated cells, numbers in ru-RU form (12,5), and the
            // computed balance row as 60.
            Assert.Contains("Чай\t12,5\t3", text);
            Assert.Contains("Название офиса: Центральный", text);
            Assert.Equal(2, Regex.Matches(text, "Сотрудников в офисе:").Count);
        }
    }
}
