/*
 * Checks the static licence kept by Registration. Without a licence file nothing is registered,
 * and CheckOnline and CheckOffline grant nothing for data they refuse or cannot verify.
 * SetCurrentLicense then switches the module checks, the order page and the watermark flags of the
 * report card and references. It also switches the school number in AppConfig and the student
 * hash, and raises LicenseChanged on each call. LoadWatermarkFlag reads the private flag by
 * reflection and uses RemoveListeners to take the report card's panel off the text module events.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.ViewModels;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    // The licence is static; the tests share the collection of the other tests that read it.
    [Collection("Database")]
    public class RegistrationTests
    {
        [Fact]
        public void Installation_WithoutLicenseFile_IsUnregistered()
        {
            // The test run must start without a licence file in DynamicData.
            Assert.False(File.Exists(Path.Combine(Engine.IO.Folder.DynamicData, Registration.LicenseFileName)));

            Assert.Null(Registration.GetCurrentLicense());
            Assert.False(Registration.VerifyReportModule());
            Assert.False(Registration.VerifyDocumentationModule());
            Assert.False(Registration.VerifyReferenceModule());
        }

        [Fact]
        public void CheckOnline_IsRefusedByTheServer_AndOfflineWithoutOne()
        {
            var address = Environment.GetEnvironmentVariable("LICENSE_SERVER_URL");
            Assert.False(string.IsNullOrEmpty(address), "LICENSE_SERVER_URL is not set (.ci/start-license.sh).");
            try
            {
                AppConfig.SetValue(Registration.ServerAddressKey, address);
                // The server answers this key with a refusal: the result is false and no licence
                // is given back.
                Assert.False(Registration.CheckOnline("123456", "ABCD-EFGH-IJKL", out var license));
                Assert.Null(license);

                // An empty field is answered with status 400.
                Assert.False(Registration.CheckOnline("123456", string.Empty, out license));

                // CheckOnline returns a nullable bool: false when a server refuses, null when no
                // answer comes. Here no answer comes from port 1 on loopback, and below from no
                // configured address at all.
                AppConfig.SetValue(Registration.ServerAddressKey, "http://127.0.0.1:1/");
                Assert.Null(Registration.CheckOnline("123456", "ABCD-EFGH-IJKL", out license));

                AppConfig.RemoveKey(Registration.ServerAddressKey);
                Assert.Null(Registration.CheckOnline("123456", "ABCD-EFGH-IJKL", out license));
            }
            finally
            {
                AppConfig.RemoveKey(Registration.ServerAddressKey);
            }

            // None of the failed checks leaves a current licence behind.
            Assert.Null(Registration.GetCurrentLicense());
        }

        [Fact]
        public void CheckOffline_RefusesFilesItCannotVerify()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var path = Path.Combine(folder, Registration.LicenseFileName);
            // The file carries the right school number and key, and LicenseData names all three
            // modules, yet CheckOffline cannot verify it.
            var info = new RegistrationInfo { SchoolNumber = "123456", RegistrationKey = "ABCD-EFGH-IJKL", LicenseData = Convert.ToBase64String(Encoding.UTF8.GetBytes("Report;Reference;Documentation")) };
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(RegistrationInfo)).Serialize(stream, info);
            }

            Assert.False(Registration.CheckOffline("123456", "ABCD-EFGH-IJKL", path, out var license));
            Assert.Null(license);
            // A different school number and a path with no file are refused as well.
            Assert.False(Registration.CheckOffline("654321", "ABCD-EFGH-IJKL", path, out license));
            Assert.False(Registration.CheckOffline("123456", "ABCD-EFGH-IJKL", Path.Combine(folder, "fehlt.license"), out license));

            // Text that is no serialized RegistrationInfo is refused too.
            File.WriteAllText(path, "keine Lizenz");
            Assert.False(Registration.CheckOffline("123456", "ABCD-EFGH-IJKL", path, out license));
        }

        // The report card and the references read their watermark flag when they load. The report card's text module
        // panel listens to the text modules for the main window, which does not run here: its listeners are taken off.
        private static bool LoadWatermarkFlag(IPersistent workspace)
        {
            try
            {
                workspace.Load();
                // GetField looks up the private isRegistred field on the runtime type. It is read
                // only after Load, which sets the flag.
                return (bool)workspace.GetType().GetField("isRegistred", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(workspace);
            }
            finally
            {
                // This runs even when Load or the read throws. Only a ReportCardViewModel has a
                // panel, so the references skip it.
                var panel = (workspace as ReportCardViewModel)?.TextModulePanel;
                if (panel != null)
                {
                    // The instance event of TextModule.Repository and the static MultiUpdateEnded
                    // event, with a null source, are cleaned the same way.
                    RemoveListeners(typeof(ReadOnlyRepository<TextModule>).GetField("CollectionChanged", BindingFlags.NonPublic | BindingFlags.Instance), TextModule.Repository, panel);
                    RemoveListeners(typeof(TextModule).GetField("MultiUpdateEnded", BindingFlags.NonPublic | BindingFlags.Static), null, panel);
                }
            }
        }

        /// <summary>
        /// Reads the event's backing delegate from source (null for a static field), removes each
        /// invocation entry whose Target is the listener, and writes the rest back. With entries
        /// A(panel), B(other) and C(panel) only B remains. A null delegate, or one emptied by
        /// Delegate.Remove, is written back as null.
        /// </summary>
        private static void RemoveListeners(FieldInfo field, object source, object listener)
        {
            var handler = (Delegate)field.GetValue(source);
            foreach (var entry in handler?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                if (entry.Target == listener)
                {
                    handler = Delegate.Remove(handler, entry);
                }
            }
            field.SetValue(source, handler);
        }

        [Fact]
        public void ModuleGates_RegistrationPage_AndStudentHash_FollowTheCurrentLicense()
        {
            var schoolClass = SchoolClass.CreateNew(true);
            var student = Student.CreateNew(schoolClass, true);
            student.LastName = "Muster";
            student.FirstName = "Max";
            student.Gender = "m";
            student.Birthday = new DateTime(2014, 3, 9);
            string Hash(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
            var changes = 0;
            EventHandler changed = (s, e) => changes++;
            // The counter records every LicenseChanged raised while the handler is attached.
            Registration.LicenseChanged += changed;
            try
            {
                Assert.Equal(Hash("MusterMaxm09.03.2014"), student.GetSha256());
                var page = new OrderViewModel();
                page.Load();
                Assert.False(page.IsAnyModuleRegistred);
                Assert.False(LoadWatermarkFlag(new ReportCardViewModel(null)));
                Assert.False(LoadWatermarkFlag(new AllReferencesViewModel()));

                // This licence has the report module and a subscription whose timestamp, in ticks,
                // is tomorrow.
                Registration.SetCurrentLicense(new License { SchoolNumber = "123456", SchoolName = "Grundschule Am Hang", HasReportModule = true, IsSubscription = true, Timestamp = DateTime.Today.AddDays(1).Ticks });
                // With a licence, the school number goes in front of the hash input.
                Assert.Equal(Hash("123456MusterMaxm09.03.2014"), student.GetSha256());
                Assert.True(Registration.VerifyReportModule());
                Assert.False(Registration.VerifyReferenceModule());
                // Setting the licence also stores its school number in AppConfig.
                Assert.Equal("123456", AppConfig.GetValue("License.SchoolNumber"));
                page = new OrderViewModel();
                page.Load();
                Assert.True(page.IsReportModuleRegistred && page.IsSubscription);
                Assert.False(page.IsReferenceModuleRegistred || page.IsDocumentationModuleRegistred);
                Assert.True(LoadWatermarkFlag(new ReportCardViewModel(null)));
                Assert.False(LoadWatermarkFlag(new AllReferencesViewModel()));

                Registration.SetCurrentLicense(new License { SchoolNumber = "123456", HasReferenceModule = true });
                Assert.False(LoadWatermarkFlag(new ReportCardViewModel(null)));
                Assert.True(LoadWatermarkFlag(new AllReferencesViewModel()));

                // An expired subscription grants no module.
                Registration.SetCurrentLicense(new License { SchoolNumber = "123456", HasReportModule = true, IsSubscription = true, Timestamp = DateTime.Today.AddDays(-1).Ticks });
                Assert.False(Registration.VerifyReportModule());
            }
            finally
            {
                // The licence is reset to null so that other tests in the collection find none.
                Registration.SetCurrentLicense(null);
                Registration.LicenseChanged -= changed;
            }

            // The four SetCurrentLicense calls, the reset included, each raised the event once;
            // the handler is removed only after the reset.
            Assert.Equal(4, changes);
            Assert.Null(AppConfig.GetValue("License.SchoolNumber"));
            Assert.Equal(Hash("MusterMaxm09.03.2014"), student.GetSha256());
        }
    }
}
