/*
 * Points the app's MPClient at a local HTTP listener that answers one request with a malformed
 * login reply, and checks which error the client reports. The constructor gives each test instance
 * its own temporary data directory. FreePort picks a loopback port for the listener, and the
 * server address reaches the client through CD_SERVER_ADDRESS.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>MPClient's error path as the screens call it.</summary>
    [Collection("AppData")]     // the app's files, CDContext, MPContext and CD_SERVER_ADDRESS are shared by the whole process
    public class OnlineTests
    {
        public OnlineTests()
        {
            Android.App.Host.Configure(Path.Combine(Path.GetTempPath(), "cd-online-" + Guid.NewGuid().ToString("N")), null);
        }

        static int FreePort()
        {
            // Port 0 lets the operating system choose an unused port, which is read back and
            // released for HttpListener to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public async Task AReplyOfTheWrongFormGivesTheParsersError()
        {
            var wrong = new HttpListener();
            string url = "http://127.0.0.1:" + FreePort() + "/";
            wrong.Prefixes.Add(url);
            wrong.Start();
            Environment.SetEnvironmentVariable("CD_SERVER_ADDRESS", url);
            // The background task serves exactly one request; GetContext blocks until the login
            // arrives.
            _ = Task.Run(() =>
            {
                var ctx = wrong.GetContext();
                var body = Encoding.UTF8.GetBytes("1001#pc");     // login info needs id, pass code and name
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            });
            MPContext.PlayerId = "1001";

            SynchronizationContext.SetSynchronizationContext(null);     // completions on the thread pool, as no game thread runs here
            var done = new TaskCompletionSource<LoginResult>();
            var mp = new MPClient();
            // The first completion sets the task's result; a second call to SetResult would throw.
            mp.LoginCompleted += done.SetResult;
            mp.Login(0);
            // Fails with a timeout if the client never completes within ten seconds.
            var login = await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
            wrong.Close();

            Assert.True(login.HasError);
            // The message is the unexpected-data text and the try-again text joined by a newline.
            Assert.Equal(CDRes.online_err_unexpected_data + Environment.NewLine + CDRes.online_err_tryagain, login.ErrorMessage);
        }
    }
}
