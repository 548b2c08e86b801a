using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Xunit;

namespace CALSAVIK.Tests
{
    // The members-server stand-in, on a free loopback port, for as long as a test class needs it.
    public sealed class MembersServer : IDisposable
    {
        /// <summary>
        /// Four folders up from the test's base directory, the folder expected to hold stubs and
        /// example.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        readonly int port = FreePort();
        readonly Process process;

        public string Url => "http://127.0.0.1:" + port;

        public MembersServer()
        {
            // --no-build needs the server already built, and the Warning log level keeps its
            // startup messages quiet.
            process = Process.Start("dotnet", $"run --no-build --project {Root}/stubs/members-server -- --urls {Url} --Logging:LogLevel:Default=Warning");
            // Polls every 100 ms until the port accepts a connection; on the 301st failure the
            // filter no longer matches and the SocketException escapes, failing the fixture after
            // about 30 s.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                    }
                    return;
                }
                catch (SocketException) when (tries < 300)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is released again for the caller to
            // use.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree, so the server that dotnet run started ends
            // too.
            process.Kill(true);
        }
    }

    // The proxy setting, keeping the last address that the app asked it for.
    class SeenProxy : WebProxy, IWebProxy
    {
        public Uri Seen;

        public SeenProxy(string url) : base(url)
        {
        }

        /// <summary>
        /// Only calls made through IWebProxy reach here and are recorded; the base WebProxy then
        /// gives the server's address as the proxy.
        /// </summary>
        Uri IWebProxy.GetProxy(Uri destination)
        {
            Seen = destination;
            return GetProxy(destination);
        }
    }

    // MainActivity as the stand-in launches it, downloading through the proxy setting.
    public class DownloadTests : IClassFixture<MembersServer>
    {
        readonly MainActivity login;

        public DownloadTests(MembersServer server)
        {
            WebRequest.DefaultWebProxy = new SeenProxy(server.Url);
            Phone.Task.Clear();
            Phone.Start(new Intent(null, typeof(MainActivity)));
            login = (MainActivity)Phone.Top;
        }

        TextView LogIn(string userName, string password, bool byEnter = false)
        {
            login.FindViewById<EditText>(Resource.Id.userName).Text = userName;
            login.FindViewById<EditText>(Resource.Id.password).Text = password;
            Phone.Tap(login.FindViewById<View>(byEnter ? Resource.Id.password : Resource.Id.downloadButton));
            if (byEnter)
            {
                Phone.Key(Keycode.Enter);
            }
            return login.FindViewById<TextView>(Resource.Id.problem);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheRightAccountOpensTheDownloadedList(bool byEnter)
        {
            LogIn("member", "Secret123", byEnter);
            SearchForm form = Assert.IsType<SearchForm>(Phone.Top);
            form.FindViewById<EditText>(Resource.Id.searchBox).Text = "smithson";
            Phone.Key(Keycode.Enter);
            Assert.Equal("Lee & Sam Smithson", form.FindViewById<TextView>(Resource.Id.sName).Text);
            // The address the proxy saw must not hold the password, so it cannot travel in the
            // URL.
            Assert.DoesNotContain("Secret123", ((SeenProxy)WebRequest.DefaultWebProxy).Seen.ToString());
        }

        [Theory]
        [InlineData("member", "wrong", "Your user name or password is not recognised")]
        [InlineData("", "Secret123", "You must enter a username")]
        public void AFailedLoginSaysWhy(string userName, string password, string problem)
        {
            Assert.Equal(problem, LogIn(userName, password).Text);
            // A failed login leaves the login screen on top.
            Assert.Same(login, Phone.Top);
        }

        [Fact]
        public void AServerThatDoesNotAnswerGivesADiagnostic()
        {
            // A port that was just freed, where nothing listens, so the connection fails.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + MembersServer.FreePort());
            Assert.StartsWith("Problem getting member data.\nDiagnostic: ", LogIn("member", "Secret123").Text);
        }
    }

    // Shutting down ends the process, so it is tried through the example, the phone's part, as a child process.
    public class ShutDownTests : IClassFixture<MembersServer>
    {
        readonly MembersServer server;

        public ShutDownTests(MembersServer server)
        {
            this.server = server;
        }

        // Types the commands, leaving standard input open: only the app can end the process.
        Process Run(string commands)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", $"run --no-build --project {MembersServer.Root}/example") { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["http_proxy"] = server.Url;
            Process example = Process.Start(start);
            example.StandardInput.Write(commands);
            example.StandardInput.Flush();
            // 137 is 128 plus signal 9, the code a process killed with SIGKILL gives on Unix; a
            // normal exit or the 60 s timeout fails the test.
            Assert.True(example.WaitForExit(60000));
            Assert.Equal(137, example.ExitCode);
            return example;
        }

        [Fact]
        public void ExitOnTheLoginScreenEndsTheApp()
        {
            Run("click exitButton\n");
        }

        [Fact]
        public void TheSecondExitOnTheSearchScreenEndsTheApp()
        {
            // The first click on search warns and the second ends the app; the warning printed in
            // between is read after the exit.
            Process example = Run("type userName member\ntype password Secret123\nenter\nclick search\nclick search\n");
            Assert.Contains("problem: Press Exit or Back again to shut down.", example.StandardOutput.ReadToEnd());
        }
    }
}
