/*
 * Feeds hand-made WebClient completion arguments to the online reply parsers and checks how they
 * read status codes, reply lengths, failures, cancellations, error codes and records. It also
 * checks that amount changes are encoded the same way under any culture. Args builds the event
 * arguments through their non-public constructor, and Get and Post wrap it for download and upload
 * replies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Reflection;
using Xunit;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Online.Parser;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>The reply rules every online job rests on, through the parsers as they are.</summary>
    public class ParserTests
    {
        // WebClient's completion arguments have no public constructor: build them as WebClient does.
        static T Args<T>(string result, Exception error = null, bool cancelled = false) where T : AsyncCompletedEventArgs
        {
            // Takes the first non-public instance constructor and passes result, error, cancelled
            // and a null user state in that order; the call only works if that constructor has
            // this shape.
            var ctor = typeof(T).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0];
            return (T)ctor.Invoke(new object[] { result, error, cancelled, null });
        }

        static DownloadStringCompletedEventArgs Get(string reply) { return Args<DownloadStringCompletedEventArgs>(reply); }
        static UploadStringCompletedEventArgs Post(string reply) { return Args<UploadStringCompletedEventArgs>(reply); }

        [Fact]
        public void StatusCodesAreComparedWithTheWholeReply()
        {
            Assert.Equal(CDRes.on_updateplayer_err_already_exist, UpdatePlayerParser.ParseResult(Get("8")).ErrorMessage);
            Assert.Equal(CDRes.on_updateplayer_err_not_found, UpdatePlayerParser.ParseResult(Get("9")).ErrorMessage);
            // "8 " is not the status "8", because the whole reply is compared, so it is read as
            // the new player name.
            var renamed = UpdatePlayerParser.ParseResult(Get("8 "));
            Assert.True(renamed.IsOk);
            Assert.Equal("8 ", renamed.PlayerName);

            Assert.True(SubmitChallengeResultParser.ParseResult(Post("8")).IsExpired);
            Assert.False(SubmitChallengeResultParser.ParseResult(Post("7")).IsChallengeClosed);
            Assert.True(SubmitChallengeResultParser.ParseResult(Post("6")).IsChallengeClosed);
            // A trailing newline turns a valid status into an error, as "1\r\n" does for the
            // purchase submit.
            Assert.True(SubmitChallengeResultParser.ParseResult(Post("7\n")).HasError);
            Assert.True(IAPSubmitParser.ParseResult(Post("1")).IsOk);
            Assert.True(IAPSubmitParser.ParseResult(Post("1\r\n")).HasError);
        }

        [Fact]
        public void EmptyTooLongFailedAndCancelledReplies()
        {
            Assert.StartsWith(CDRes.online_err_empty, UpdatePlayerParser.ParseResult(Get("")).ErrorMessage);
            // 500 characters are still accepted and 501 are not, as the next line shows.
            Assert.StartsWith(CDRes.online_err_server_error, UpdatePlayerParser.ParseResult(Get(new string('a', 501))).ErrorMessage);
            Assert.True(UpdatePlayerParser.ParseResult(Get(new string('a', 500))).IsOk);
            Assert.True(StoreAmountsParser.ParseResult(Post(new string('1', 501))).HasError);

            // A failed request with an error and no result reads as a connection error.
            var failed = UpdatePlayerParser.ParseResult(Args<DownloadStringCompletedEventArgs>(null, new WebException("down")));
            Assert.Equal(CDRes.online_err_connection, failed.ErrorMessage);
            // With the cancelled flag set, the result is a cancellation and not an error.
            var cancelled = UpdatePlayerParser.ParseResult(Args<DownloadStringCompletedEventArgs>(null, new WebException("cancelled", WebExceptionStatus.RequestCanceled), true));
            Assert.True(cancelled.IsCancelled);
            Assert.False(cancelled.HasError);
        }

        [Fact]
        public void ServerErrorsAndCustomMessages()
        {
            foreach (var code in new[] { "998", "997", "996" })
            {
                var r = RegisterParser.ParseResult(Get(code));
                Assert.True(r.HasError);
                Assert.Equal(code, r.ErrorCode);
                // These codes keep the code in ErrorCode and show it in brackets in the message.
                Assert.Contains("(" + code + ")", r.ErrorMessage);
            }
            Assert.StartsWith(CDRes.online_err_parameters, RegisterParser.ParseResult(Get("999")).ErrorMessage);
            // A reply starting "XXX#" uses the text after the hash as the message; a bare "XXX"
            // falls back to a message with a bracketed code.
            Assert.Equal("Try later", StoreDataTransferParser.ParseResult(Post("XXX#Try later")).ErrorMessage);
            Assert.Contains("(!777!)", StoreDataTransferParser.ParseResult(Post("XXX")).ErrorMessage);
        }

        [Fact]
        public void RecordsAreSplitOnHashAndBar()
        {
            // The first '|'-separated record is the caller's own, with fields split on '#'. The
            // empty record from "||" is dropped, and "2#Bo" is too short to reach the name field.
            var ladder = LadderPlayersParser.ParseResult(Get("7#Me#AND.1#120#10#6#3#1#0||1#Ann#wp8#300#20#15#4#1#0|2#Bo"));
            Assert.True(ladder.IsOk);
            Assert.Equal("Me", ladder.MyPlayer.PlayerName);
            Assert.Equal(120, ladder.MyPlayer.PointsAmount);
            Assert.Equal(2, ladder.Players.Count);              // the empty record is dropped
            // 15 is the sixth '#' field of Ann's record.
            Assert.Equal(15, ladder.Players[0].CountWon);
            Assert.Null(ladder.Players[1].PlayerName);          // a short record gives defaults
            Assert.Equal(CDRes.on_playerdetails_err_not_found, LadderPlayersParser.ParseResult(Get("5")).ErrorMessage);
        }

        [Fact]
        public void AmountChangesAreSentInTheServersTimeFormatWhateverTheDevicesCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // A culture whose calendar counts years differently from the Gregorian one, so any
            // culture-dependent formatting would change the year written.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");      // a device whose calendar is the Buddhist one
            try
            {
                var change = new UserStatsChange { ChangeId = 4, ChangeTime = new DateTime(2026, 12, 13, 9, 5, 7), ReasonCode = "sp", RefEntityCode = "day-forest", ChangeAmount = 180 };
                // Each change is id, time as year-month-day hours:minutes:seconds, reason, entity,
                // amount and a trailing 0, joined by '#'. The empty second list leaves "&b=" with
                // no value.
                Assert.Equal("&a=4#2026-12-13 09:05:07#sp#day-forest#180#0&b=",
                    new StoreAmountsParams(new List<UserStatsChange> { change }, new List<UserStatsChange>()).GetEncodedParams());
            }
            finally
            {
                // Restored in finally so other tests in the process keep the original culture even
                // if the assertion fails.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
