using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GameServer;
using Xunit;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>The online jobs through MPClient as the screens call it, against the game server stand-in.</summary>
    [Collection("Online")]     // MPContext and CD_SERVER_ADDRESS are shared by the whole process
    public class OnlineTests : IDisposable
    {
        readonly StandInServer server = new StandInServer();

        public OnlineTests()
        {
            server.Start(FreePort());
            Environment.SetEnvironmentVariable("CD_SERVER_ADDRESS", server.Url);
        }

        public void Dispose() { server.Stop(); }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // Sends one request on a new MPClient and waits for its Completed event.
        static T Call<T>(Action<MPClient, Action<T>> send)
        {
            SynchronizationContext.SetSynchronizationContext(null);     // completions on the thread pool, as no game thread runs here
            var done = new TaskCompletionSource<T>();
            send(new MPClient(), done.SetResult);
            Assert.True(done.Task.Wait(10000), "no reply");
            return done.Task.Result;
        }

        static LoginResult Login() { return Call<LoginResult>((mp, done) => { mp.LoginCompleted += r => done(r); mp.Login(0); }); }

        // A device with no player stored yet.
        static LoginResult NewDevice()
        {
            MPContext.PlayerId = null;
            return Login();
        }

        static SubmitChallengeResultResult Submit(OnlineChallenge challenge, long milliseconds)
        {
            var p = new SubmitChallengeResultParams(challenge) { ResultValue = milliseconds, VehicleCode = "city01", VehicleConfigData = "", TuningConfigName = "", TuningConfigData = "" };
            return Call<SubmitChallengeResultResult>((mp, done) => { mp.SubmitChallengeResultCompleted += r => done(r); mp.SubmitChallengeResult(p); });
        }

        [Fact]
        public void FirstLoginRegistersThePlayerAndBringsChallengeTypesAndInfoMessage()
        {
            var login = NewDevice();

            Assert.True(login.IsOk, login.ErrorMessage);
            Assert.Equal(login.PlayerId, MPContext.PlayerId);
            Assert.False(MPContext.IsExpired);
            Assert.Contains(login.ChallengeTypes, t => t.ChallengePriceType == "g" && t.GoldPrice == 100 && t.GoldWinner == 180);
            Assert.Equal("Welcome to the online races", login.InfoMessage.MessageText);
        }

        [Fact]
        public void ChallengeJoinedByAnotherDeviceIsWonByTheFasterWhoIsPaidAtTheNextLogin()
        {
            string creator = NewDevice().PlayerId;
            var challenge = new OnlineChallenge { RaceType = "sp", Stage = LevelHelper.GetStageByCode("day-forest"), ChallengePriceType = "g",
                GoldPrice = 100, GoldWinner = 180, LimitTimeElapsed = TimeSpan.FromSeconds(120) };
            var created = Call<CreateChallengeResult>((mp, done) => { mp.CreateChallengeCompleted += r => done(r); mp.CreateChallenge(challenge); });
            challenge.ChallengeId = created.ChallengeId;
            challenge.MyChallengePlayerId = created.ChallengePlayerId;

            string joiner = NewDevice().PlayerId;
            var open = Call<ListOpenChallengesResult>((mp, done) => { mp.ListOpenChallengesCompleted += r => done(r); mp.ListOpenChallenges(); });
            var offered = open.Challenges.Single(c => c.ChallengeId == created.ChallengeId);
            var joined = Call<JoinChallengeResult>((mp, done) => { mp.JoinChallengeCompleted += r => done(r); mp.JoinChallenge(offered); });
            offered.MyChallengePlayerId = joined.ChallengePlayerId;
            Assert.False(Submit(offered, 50000).IsChallengeClosed);

            MPContext.PlayerId = creator;
            Assert.True(Submit(challenge, 60000).IsChallengeClosed);
            var history = Call<ListHistoryChallengesResult>((mp, done) => { mp.ListHistoryChallengesCompleted += r => done(r); mp.ListHistoryChallenges(); });
            Assert.Equal(joined.ChallengePlayerId, history.Challenges.Single().WinnerChallengePlayerId);
            Assert.Empty(Login().ChangeAmounts);

            MPContext.PlayerId = joiner;
            Assert.Equal(180, Login().ChangeAmounts.Single().ChangeGoldAmount);
            Assert.Empty(Login().ChangeAmounts);
        }

        [Fact]
        public void AReplyOfTheWrongFormGivesTheParsersError()
        {
            var wrong = new HttpListener();
            string url = "http://127.0.0.1:" + FreePort() + "/";
            wrong.Prefixes.Add(url);
            wrong.Start();
            Environment.SetEnvironmentVariable("CD_SERVER_ADDRESS", url);
            Task.Run(() =>
            {
                var ctx = wrong.GetContext();
                var body = Encoding.UTF8.GetBytes("1001#pc");     // login info needs id, pass code and name
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            });
            MPContext.PlayerId = "1001";

            var login = Login();
            wrong.Close();

            Assert.True(login.HasError);
            Assert.Equal(CDRes.online_err_unexpected_data + Environment.NewLine + CDRes.online_err_tryagain, login.ErrorMessage);
        }
    }
}
