/*
 * Drives the offline courseware cache against a local server that answers every request with a
 * fixed API reply. DownloadViewModel items reach UCOfflineCourseViewModel either as
 * Messenger.Default messages or through Download. Caching fetches the courseware info and writes a
 * zip package plus a .data JSON file, and LoadData rebuilds the list from those files. ConfigBase
 * is static, so each instance points CacheRootPath at its own temp root. Each test calls Cleanup
 * in finally because the messenger is process-wide.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using ICSharpCode.SharpZipLib.Zip;
using Quabetor.CoursewareLibPlugin.Models;
using Quabetor.CoursewareLibPlugin.ViewModels;
using Xunit;

namespace ClassPlat.Tests
{
    /// <summary>
    /// 006 courseware library: the offline cache (DownloadViewModel received by UCOfflineCourseViewModel, .ga + .data)
    /// and the offline list rules. Courseware without pages keeps the path clear of WPF brushes.
    /// </summary>
    public class CoursewareLibTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "cwlibtests-" + Guid.NewGuid().ToString("N"));
        private readonly HttpListener listener = new HttpListener();
        private string site;

        public CoursewareLibTests()
        {
            // CacheRootPath is set before the offline directory is read, so that folder and
            // everything cached in this test are expected to fall under this instance's root.
            ConfigBase.CacheRootPath = root;
            Directory.CreateDirectory(ConfigBase.OfflineCoursewareDirectory);
        }

        public void Dispose()
        {
            // Closing the listener makes the pending GetContext throw, which ends the serving loop
            // in Serve.
            try { listener.Close(); } catch { }
            try { Directory.Delete(root, true); } catch { }
        }

        /// <summary>Answers every request on 127.0.0.1 with the given API reply ("{id}" stands for the coursewareId asked for).</summary>
        private void Serve(string reply)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            site = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(site + "/");
            listener.Start();
            // Points the application's API calls at the local server.
            ConfigBase.SoftConfigInfo = new Growing.AuthorwareCore.Models.SoftInfoModel { ApiUrl = site };
            Task.Run(() =>
            {
                // Unlike the one-shot LocalServer in CoreTests, this loop answers any number of
                // requests.
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    // Each reply echoes the coursewareId asked for, or an empty string when the
                    // query has none, so both downloads in one test get info carrying their own
                    // id.
                    var bytes = Encoding.UTF8.GetBytes(reply.Replace("{id}", ctx.Request.QueryString["coursewareId"] ?? string.Empty));
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });
        }

        private static bool WaitFor(Func<bool> done)
        {
            // Polls at most 200 times, 50 ms apart (about ten seconds), then checks once more so
            // that a success arriving at the last moment still counts.
            for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(50);
            return done();
        }

        private static DownloadViewModel Model(string id)
        {
            return new DownloadViewModel(new CourseInfoModel { Id = id, CoursewareName = "Spring" });
        }

        [Fact]
        public void CacheMessages_CacheOneAtATime_WritePasswordedPackageAndData_AndListThem()
        {
            const string id = "c0ffee00-0000-0000-0000-000000000001";
            const string second = "c0ffee00-0000-0000-0000-000000000002";
            // PageList is empty, TeachPlan holds RTF text and AdderId is t1; the package
            // assertions below look for the RTF entry and for that AdderId.
            Serve("{\"ResponseStatus\":1,\"ErrorMessage\":\"\",\"Data\":{\"Id\":\"{id}\",\"CoursewareName\":\"Spring\",\"Summary\":\"s\","
                + "\"TeachPlan\":\"{\\\\rtf1 plan}\",\"AdderId\":\"t1\",\"PageList\":[]}}");
            var offline = new UCOfflineCourseViewModel();
            try
            {
                var download = Model(id);
                var next = Model(second);
                // The second cache may start only once the first has ended.
                bool overlapped = false;
                // Runs on every property change of the second item and records a run-together if
                // the second is ever caching while the first still is.
                next.PropertyChanged += (s, e) => overlapped |= next.CacheStatus == E_CacheStatus.Cacheing && download.CacheStatus == E_CacheStatus.Cacheing;
                // The offline view model already exists when these are sent, so it receives both
                // messages.
                Messenger.Default.Send(download);
                Messenger.Default.Send(next);

                string data = Path.Combine(ConfigBase.OfflineCoursewareDirectory, id + ".data");
                string nextData = Path.Combine(ConfigBase.OfflineCoursewareDirectory, second + ".data");
                Assert.True(WaitFor(() => download.CacheStatus == E_CacheStatus.Cached && File.Exists(data)
                    && next.CacheStatus == E_CacheStatus.Cached && File.Exists(nextData)));
                Assert.False(overlapped);
                // The package's zip comment is the DES form of the id, and the id is its password.
                // The Courseware.xml entry is encrypted and holds the AdderId from the reply.
                string package = UCOfflineCourseViewModel.GetPackagePath(id);
                using (var zip = new ZipFile(package))
                {
                    Assert.Equal(DESEncryptHelper.Encrypt(id), zip.ZipFileComment);
                    zip.Password = id;
                    var entry = zip.Cast<ZipEntry>().Single(e => e.Name.EndsWith("Courseware.xml"));
                    Assert.True(entry.IsCrypted);
                    string xml = new StreamReader(zip.GetInputStream(entry)).ReadToEnd();
                    Assert.Contains("<AdderId>t1</AdderId>", xml);
                    Assert.Contains(zip.Cast<ZipEntry>(), e => e.Name.EndsWith("Courseware.rtf"));
                }
                // The working folder named ~$ plus the id must be gone once caching ends.
                Assert.False(Directory.Exists(Path.Combine(ConfigBase.OfflineCoursewareDirectory, "~$" + id)));

                offline.LoadData();
                // Both cached items are listed from their files.
                Assert.Equal(2, offline.CoursewareList.Count);
                var listed = offline.CoursewareList.Single(t => t.Couseware.Id == id);
                Assert.Equal(E_CacheStatus.Cached, listed.CacheStatus);
                Assert.Equal("Spring", listed.Couseware.CoursewareName);
                Assert.False(offline.IsEmpty);
            }
            finally
            {
                offline.Cleanup();
            }
        }

        [Theory]
        [InlineData("{\"ResponseStatus\":0,\"ErrorMessage\":\"no such courseware\",\"Data\":null}")]
        // Courseware info that cannot be read makes the info task fail.
        [InlineData("{\"ResponseStatus\":1,\"ErrorMessage\":\"\",\"Data\":[1,2]}")]
        public void ServerError_RaisesDownloadError_DropsTheItem_AndWritesNothing(string reply)
        {
            Serve(reply);
            var offline = new UCOfflineCourseViewModel();
            try
            {
                var download = Model("missing");
                bool failed = false;
                download.DownloadError += (s, e) => failed = true;
                // Download puts the item in the list straight away, and the failure removes it
                // later.
                offline.Download(download);
                Assert.Single(offline.CoursewareList);

                // Once the failure arrives, DownloadError has fired, the item is dropped, its
                // status is back to None and no file has been written.
                Assert.True(WaitFor(() => failed && offline.IsEmpty));
                Assert.Equal(E_CacheStatus.None, download.CacheStatus);
                Assert.Empty(offline.CoursewareList);
                Assert.Empty(Directory.GetFiles(ConfigBase.OfflineCoursewareDirectory));
            }
            finally
            {
                offline.Cleanup();
            }
        }

        [Fact]
        public void LoadData_ListsOnlyDataWithPackage_AndDeleteRemovesPackageUnpackedFolderAndData()
        {
            string dir = ConfigBase.OfflineCoursewareDirectory;
            // Two .data files hold serialized cached items, but only a gets a 2048-byte package.
            foreach (var id in new[] { "a", "b" })
            {
                var m = Model(id);
                m.CacheStatus = E_CacheStatus.Cached;
                File.WriteAllText(Path.Combine(dir, id + ".data"), JsonHelper.ToJson(m));
            }
            File.WriteAllBytes(Path.Combine(dir, "a.ga"), new byte[2048]);
            // The folder the player's import unpacked the package into.
            Directory.CreateDirectory(Path.Combine(dir, "~$a.ga", "Slides"));
            // c has a package but unreadable data.
            File.WriteAllText(Path.Combine(dir, "c.data"), "not json");
            File.WriteAllBytes(Path.Combine(dir, "c.ga"), new byte[1]);

            var offline = new UCOfflineCourseViewModel();
            try
            {
                offline.LoadData();
                // Only a is listed: b has no .ga file and c's .data is not JSON.
                Assert.Equal("a", Assert.Single(offline.CoursewareList).Couseware.Id);
                // 2048 bytes is 2048/1024/1024 ≈ 0.00195 MB, which shows with one decimal as 0.0MB
                // in the current culture's format.
                Assert.Equal(string.Format("{0:F1}MB", 2048 / 1024.0 / 1024.0), offline.CacheSize);

                // Delete removes the package, the data file and the ~$a.ga folder with its
                // contents, and then the list entry.
                offline.Delete(offline.CoursewareList[0]);
                Assert.False(File.Exists(Path.Combine(dir, "a.ga")));
                Assert.False(File.Exists(Path.Combine(dir, "a.data")));
                Assert.False(Directory.Exists(Path.Combine(dir, "~$a.ga")));
                Assert.Empty(offline.CoursewareList);
                Assert.True(offline.IsEmpty);
            }
            finally
            {
                offline.Cleanup();
            }
        }
    }
}
