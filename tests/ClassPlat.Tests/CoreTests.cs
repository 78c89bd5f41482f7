using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using Xunit;

namespace ClassPlat.Tests
{
    /// <summary>
    /// 003 core: API calls against a local HttpListener, cache, DES/MD5, image filter, ini, pinyin.
    /// </summary>
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance; xUnit builds one instance per test, so no two tests share
        /// files.
        /// </summary>
        private readonly string tempDir = Path.Combine(Path.GetTempPath(), "coretests-" + Guid.NewGuid().ToString("N"));

        public CoreTests()
        {
            Directory.CreateDirectory(tempDir);
        }

        public void Dispose()
        {
            try { Directory.Delete(tempDir, true); } catch { }
        }

        /// <summary>One-request server on 127.0.0.1 recording what it received.</summary>
        private sealed class LocalServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            public readonly string Site;
            public string Method, Path, Query, Auth, Body, ContentType;

            public LocalServer(int status, string reply)
            {
                // Port 0 lets the OS pick a free port, and the probe is stopped at once so
                // HttpListener can bind that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Site = "http://127.0.0.1:" + port;
                listener.Prefixes.Add(Site + "/");
                listener.Start();
                // Serves exactly one request; GetContext blocks until it arrives. The fields are
                // set before the reply is written, so they are filled by the time the client call
                // returns.
                Task.Run(() =>
                {
                    var ctx = listener.GetContext();
                    var req = ctx.Request;
                    Method = req.HttpMethod;
                    Path = req.Url.AbsolutePath;
                    Query = req.Url.Query;
                    Auth = req.Headers["auth"];
                    ContentType = req.ContentType;
                    // A request without a body leaves Body empty, as the Post test expects.
                    using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) Body = r.ReadToEnd();
                    var bytes = Encoding.UTF8.GetBytes(reply);
                    ctx.Response.StatusCode = status;
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.OutputStream.Close();
                });
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        private const string Ok = "{\"ResponseStatus\":1,\"ErrorMessage\":null,\"Data\":{\"Name\":\"班级\"}}";

        [Fact]
        public void Get_SendsJwtAndReturnsData()
        {
            // JwtToken is static, so each API test sets its own value before calling.
            APIHelper.JwtToken = "token-1";
            using (var server = new LocalServer(200, Ok))
            {
                // The method constant resolves to /api/Course/GetSubjectList, the dictionary
                // becomes ?id=7, and the token goes in the auth header.
                var data = APIHelper.Get(server.Site, APIMethod.GetSubjectList, new Dictionary<string, string> { { "id", "7" } });
                Assert.NotNull(data);
                Assert.Contains("班级", data.ToString());
                Assert.Equal("GET", server.Method);
                Assert.Equal("/api/Course/GetSubjectList", server.Path);
                Assert.Equal("token-1", server.Auth);
                Assert.Equal("?id=7", server.Query);
            }
        }

        [Fact]
        public void Get_ReturnsNullOnErrorStatusOrFailedCall()
        {
            // Get returns null in two cases: ResponseStatus 0 with Data present, and HTTP 500 with
            // a success body.
            using (var server = new LocalServer(200, "{\"ResponseStatus\":0,\"ErrorMessage\":\"bad\",\"Data\":{\"x\":1}}"))
            {
                Assert.Null(APIHelper.Get(server.Site, "/api/a", null));
            }
            using (var server = new LocalServer(500, Ok))
            {
                Assert.Null(APIHelper.Get(server.Site, "/api/a", null));
            }
        }

        [Fact]
        public void Post_WithNullJson_BindsToJsonPostAndSendsQuery()
        {
            APIHelper.JwtToken = "token-2";
            using (var server = new LocalServer(200, "{\"ResponseStatus\":1,\"Data\":true}"))
            {
                // With null JSON the POST still carries the arguments in the query, with the space
                // in "c 1" encoded as a plus, and sends an empty body.
                var result = APIHelper.Post(server.Site, APIMethod.DelComment, null, new Dictionary<string, string> { { "commentId", "c 1" } }, null);
                Assert.True(Convert.ToBoolean(result));
                Assert.Equal("POST", server.Method);
                Assert.Equal("/api/TeachPlan/DelComment", server.Path);
                Assert.Equal("?commentId=c+1", server.Query);
                Assert.Equal("token-2", server.Auth);
                Assert.Equal(string.Empty, server.Body);
            }
        }

        [Fact]
        public void PostWithJWT_SendsPathQueryBodyAndAuth()
        {
            APIHelper.JwtToken = "jwt-p";
            using (var server = new LocalServer(200, "{\"ResponseStatus\":1,\"Data\":5}"))
            {
                var json = JsonHelper.ToJson(new { Title = "笔记" });
                var result = APIHelper.PostWithJWT(server.Site, APIMethod.AddTeachNote, json, new Dictionary<string, string> { { "v", "1" } });
                Assert.Equal(5, Convert.ToInt32(result));
                Assert.Equal("/api/TeachPlan/AddTeachNote", server.Path);
                Assert.Equal("?v=1", server.Query);
                Assert.Equal(json, server.Body);
                Assert.StartsWith("application/json", server.ContentType);
                Assert.Equal("jwt-p", server.Auth);
            }
        }

        [Fact]
        public void GetWithCache_ThenGetCache_ReturnsSavedData()
        {
            var oldDir = ConfigBase.CacheDirectory;
            ConfigBase.CacheDirectory = tempDir;
            try
            {
                var args = new Dictionary<string, string> { { "teacherId", "t1" } };
                using (var server = new LocalServer(200, "{\"ResponseStatus\":1,\"Data\":[1,2]}"))
                {
                    Assert.NotNull(APIHelper.Get(server.Site, APIMethod.GetClassListByTeacher, args, true));
                }
                // GetCache is handed a different site yet still finds the entry, so the lookup
                // matches on method and arguments. teacherId t2 has no entry and yields
                // string.Empty, not null.
                Assert.Equal(new List<int> { 1, 2 }, JsonHelper.ToObject<List<int>>(APIHelper.GetCache("http://127.0.0.1:1", APIMethod.GetClassListByTeacher, args)));
                Assert.Equal(string.Empty, APIHelper.GetCache("http://127.0.0.1:1", APIMethod.GetClassListByTeacher, new Dictionary<string, string> { { "teacherId", "t2" } }));
            }
            finally
            {
                ConfigBase.CacheDirectory = oldDir;
            }
        }

        [Fact]
        public void Des_RoundTrip()
        {
            var cipher = DESEncryptHelper.Encrypt("courseware-密码-42");
            Assert.NotEqual("courseware-密码-42", cipher);
            Assert.Equal("courseware-密码-42", DESEncryptHelper.Decrypt(cipher));
        }

        [Fact]
        public void Md5_OfStringAndFile()
        {
            // File.WriteAllText writes UTF-8 without a byte order mark, so the file holds the same
            // three bytes as the string and must hash to the same lowercase hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5EncryptHelper.GetMD5HashFromStr("abc"));
            var file = Path.Combine(tempDir, "a.txt");
            File.WriteAllText(file, "abc");
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5EncryptHelper.GetMD5HashFromFile(file));
        }

        [Fact]
        public void SketchFilter_DrawsDarkLineOnEdge()
        {
            // Columns 0 to 3 are black and 4 to 7 white, giving one vertical edge between x=3 and
            // x=4.
            var image = new Bitmap(8, 8, PixelFormat.Format32bppArgb);
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 8; x++)
                    image.SetPixel(x, y, x < 4 ? Color.Black : Color.White);
            using (var result = FilterHelper.SketchFilterProcess(image))
            {
                Assert.Equal(8, result.Width);
                Assert.Equal(PixelFormat.Format8bppIndexed, result.PixelFormat);
                // x=3 sits on the edge and must turn dark (below 64). x=6 in flat white stays
                // above 200, and x=1 in flat black comes out light but not white, between 200 and
                // 240.
                Assert.True(result.GetPixel(3, 4).R < 64, "edge column is dark");
                Assert.True(result.GetPixel(6, 4).R > 200, "flat white stays light");
                Assert.InRange(result.GetPixel(1, 4).R, 200, 240);
            }
        }

        [Fact]
        public void Ini_WriteReadOverwriteDelete()
        {
            // The sub folder is not created beforehand, so writing must cope without it. The first
            // read, made before any file exists, returns the default.
            var ini = new IniHelper(Path.Combine(tempDir, "sub", "UserInfo.ini"));
            Assert.Equal("def", ini.ReadString("最后登录人", "LastLoginUser", "def"));
            ini.WriteString("最后登录人", "LastLoginUser", "teacher1");
            ini.WriteString("teacher1", "CacheRootPath", @"D:\cache\");
            ini.WriteString("最后登录人", "LastLoginUser", "teacher2");
            ini.WriteString("最后登录人", "Language", "zh-CN");
            // A second instance on the same path sees the overwrite, the added key and the value
            // ending in a backslash, so writes reach the file rather than staying inside one
            // instance.
            var again = new IniHelper(Path.Combine(tempDir, "sub", "UserInfo.ini"));
            Assert.Equal("teacher2", again.ReadString("最后登录人", "LastLoginUser", ""));
            Assert.Equal("zh-CN", again.ReadString("最后登录人", "Language", ""));
            Assert.Equal(@"D:\cache\", again.ReadString("teacher1", "CacheRootPath", ""));
            // A delete made through one instance shows through the other, and only that key goes;
            // Language in the same section stays.
            again.DeleteKey("最后登录人", "LastLoginUser");
            Assert.Equal("none", ini.ReadString("最后登录人", "LastLoginUser", "none"));
            Assert.Equal("zh-CN", ini.ReadString("最后登录人", "Language", ""));
        }

        [Fact]
        public void Spell_Abbreviation()
        {
            Assert.Equal("zs", SpellHelper.GetAbbreviation("张三"));
            Assert.Equal("lxm", SpellHelper.GetAbbreviation("李小明"));
            Assert.Equal("wf", SpellHelper.GetAbbreviation("王芳"));
            // Latin letters are lowered, digits are kept and the space is dropped: A, 1, 班, 赵, 老
            // give a, 1, b, z, l.
            Assert.Equal("a1bzl", SpellHelper.GetAbbreviation("A1班 赵老"));
        }

        [Fact]
        public void StartAuthorware_CommandLineQuotesEveryArgument()
        {
            // Snapshots the six static values so that finally can restore them for the other
            // tests.
            var old = new { ConfigBase.TeacherId, ConfigBase.UserAccount, ConfigBase.CacheDirectory, ConfigBase.SoftAPIWebSite, APIHelper.JwtToken, ConfigBase.CurrentClass };
            try
            {
                ConfigBase.TeacherId = "t1";
                ConfigBase.UserAccount = "acc";
                ConfigBase.CurrentClass = new Growing.AuthorwareCore.Models.TeacherClassModel { ClassId = "c1", SchoolId = "s1" };
                ConfigBase.CacheDirectory = @"C:\My Cache\";
                ConfigBase.SoftAPIWebSite = "http://127.0.0.1:1";
                APIHelper.JwtToken = "";
                // The result lists these values, each in double quotes and separated by spaces:
                // the number, courseware id, window handle, current process name, teacher id,
                // account, school id, class id, cache folder, API site and token.
                var line = ConfigBase.BuildAuthorwareArguments(1, "cw\"1", new IntPtr(4242));
                var name = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
                // Windows command-line quoting applies. The quote inside cw"1 is written as \",
                // the trailing backslash of C:\My Cache\ is doubled so it cannot escape the
                // closing quote, and the empty token becomes a pair of quotes.
                Assert.Equal("\"1\" \"cw\\\"1\" \"4242\" \"" + name + "\" \"t1\" \"acc\" \"s1\" \"c1\" \"C:\\My Cache\\\\\" \"http://127.0.0.1:1\" \"\"", line);
            }
            finally
            {
                ConfigBase.TeacherId = old.TeacherId;
                ConfigBase.UserAccount = old.UserAccount;
                ConfigBase.CacheDirectory = old.CacheDirectory;
                ConfigBase.SoftAPIWebSite = old.SoftAPIWebSite;
                APIHelper.JwtToken = old.JwtToken;
                ConfigBase.CurrentClass = old.CurrentClass;
            }
        }
    }
}
