/*
 * Exercises SDK types on their own, with no player running: play-list entry text and segment
 * merging, custom parameters read from booking and file data, calendar look-ahead,
 * delayed-transfer windows and settings categories, then the viewer side of the inter-process
 * messaging. Each test builds its objects directly and asserts on what they return. The only
 * shared state is the mediator singleton. The last test subscribes to its registration event and
 * unsubscribes in a finally block, so later tests see no leftover listeners.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using LORSADEX.Configuration;
using LORSADEX.Core;
using LORSADEX.Core.Settings;
using LORSADEX.Definitions;
using LORSADEX.IPComm;
using LORSADEX.IPComm.Events;
using LORSADEX.Tools;
using Xunit;

namespace Tests.LORSADEX
{
    /// <summary>The SDK's definitions, settings and tools, used directly</summary>
    public class DefinitionsTests
    {
        [Fact]
        public void APlayListEntryKeepsItsIdInItsTextAndMergesSegmentsInStartOrder()
        {
            IPlayListEntry one = ObjFactory.CreatePlayListEntry();
            one.Id = "17";
            IPlayListEntry other = ObjFactory.CreatePlayListEntry();
            other.Id = "18";
            // The trailing space in the expected prefix keeps an id such as 170 from passing as
            // 17. The next assertion requires entries that differ only in Id to produce different
            // text.
            Assert.StartsWith("ID:17 ", one.ToString());
            Assert.NotEqual(one.ToString(), other.ToString());

            DateTime day = DateTime.Today;
            one.AddSegment(new BookingSegment(day.AddHours(10), day.AddHours(12)));
            // inside the first: nothing changes
            one.AddSegment(new BookingSegment(day.AddHours(10.5), day.AddHours(11)));
            // Assert.Single fails if the contained 10:30–11:00 segment was kept as a second entry.
            // The 12:00 stop time shows the outer range was not cut down to 11:00.
            Assert.Equal(day.AddHours(12), Assert.Single(one.Segments).StopTime);
            // before it and apart: two segments
            one.AddSegment(new BookingSegment(day.AddHours(8), day.AddHours(9)));
            // The 8:00 segment was added last but must come first, so the test expects segments
            // ordered by start. ConvertAll projects each segment so the sequences compare element
            // by element.
            Assert.Equal(new[] { day.AddHours(8), day.AddHours(10) }, one.Segments.ConvertAll(a => a.StartTime));
            // Stop times of 9:00 and 12:00 show that the one-hour gap from 9:00 to 10:00 kept the
            // two ranges apart rather than joining them.
            Assert.Equal(new[] { day.AddHours(9), day.AddHours(12) }, one.Segments.ConvertAll(a => a.StopTime));
        }

        [Fact]
        public void CustomDataWithSeveralParamsGivesEveryParam()
        {
            MediaFile file = new MediaFile();
            // The booking data is two param elements with no root, so the reader must accept a
            // fragment. A count of 2 rules out the file data's two params leaking in, which would
            // give 4.
            file.CustomBookingData = "<param name=\"FontSize\" value=\"12\" /><param name=\"NumEntries\" value=\"5\" />";
            file.CustomFileData = "<param name=\"a\" value=\"1\" /><param name=\"b\" value=\"2\" />";
            Assert.Equal("5", file.GetCustomProperties()["NumEntries"]);
            Assert.Equal(2, file.GetCustomProperties().Count);
            // File properties come from CustomFileData through their own method, separate from the
            // booking properties.
            Assert.Equal("2", file.GetCustomFileProperties()["b"]);
            // a booking's settings as the server sends them: a whole document
            file.CustomBookingData = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><root><param name=\"NumEntries\" value=\"3\" /></root>";
            // With an XML declaration and a root element around it, the lookup must still find the
            // nested param, which now gives 3.
            Assert.Equal("3", file.GetCustomProperties()["NumEntries"]);
        }

        [Fact]
        public void ADailyShowWhoseWindowIsOverTodayIsNotSoon()
        {
            DateTime now = DateTime.Now;
            // A daily window from yesterday to tomorrow whose showing began two minutes ago and
            // lasted one minute, so today's showing ended a minute ago.
            Calendar cal = new Calendar { datestart = now.AddDays(-1), dateend = now.AddDays(1), intervaltype = Calendar.DAILY, timestart = now.AddMinutes(-2), duration = TimeSpan.FromMinutes(1) };
            // The look-ahead is in seconds. Within 30 seconds nothing starts, because the next
            // showing is tomorrow, 23 h 58 min away, and 24 * 3600 seconds is just long enough to
            // reach it.
            Assert.False(ShowTime.Soon(cal, 30));
            // tomorrow's start lies within a day's look-ahead
            Assert.True(ShowTime.Soon(cal, 24 * 3600));
        }

        [Fact]
        public void ADelayedTransferIsAllowedInTheMorningPartOfAWindowPastMidnight()
        {
            FileTransferSettings settings = new FileTransferSettings();
            settings.UseDelayedFileTransfer = true;
            // A 10000-byte file is over the 1kb threshold, so the delayed-transfer rule applies to
            // it.
            settings.FileSizeThreshold = "1kb";
            // a window past midnight that began yesterday and ends in a minute
            TimeSpan now = DateTime.Now.TimeOfDay;
            settings.EndTime = now.Add(TimeSpan.FromMinutes(1));
            // StartTime lies later in the day than EndTime, which marks a window that wraps past
            // midnight. It runs from now + 2 min to now + 1 min the next day and covers the
            // present moment.
            settings.StartTime = now.Add(TimeSpan.FromMinutes(2));
            // The test expects true because the current time of day is before EndTime in that
            // wrapped window.
            Assert.True(settings.DownloadFile(10000));
        }

        [Fact]
        public void APluginSettingTakesThePluginsCategory()
        {
            // A key with a wildcard suffix must be recognised and grouped under Plugins, while a
            // numbered UserData key maps to UserData.
            Assert.True(SettingsFilter.Contains("Plugin_IMAGE-*"));
            Assert.Equal("Plugins", SettingsFilter.GetCategory("Plugin_IMAGE-*"));
            Assert.Equal("UserData", SettingsFilter.GetCategory("UserData1"));
        }
    }

    /// <summary>The viewer's side of the IPC, called directly as the player calls it</summary>
    public class ViewerIpcTests
    {
        [Fact]
        public void AViewerReadsTheSettingsAndEntriesThePlayerSendsAndNothingElse()
        {
            // CommandEvent fires for each call. The handler keeps only the latest command, so each
            // group of assertions reads what the call just before it delivered.
            IpcClientRemoteObject viewer = new IpcClientRemoteObject();
            IIpcMessage received = null;
            viewer.CommandEvent += (sender, args) => received = args.Command;

            // The settings are passed as the bytes from Serialize, the same form the player sends,
            // and they carry a configuration object.
            RegionDisplaySettings settings = new RegionDisplaySettings { Width = 90, Height = 60, BackColor = System.Drawing.Color.Red, Configuration = new Conf() };
            viewer.Init(settings.Serialize());
            Assert.Equal(90, received.ViewerSettings.Width);
            // Color equality also compares whether a colour is named, so the test compares ARGB
            // values to check only the channels.
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), received.ViewerSettings.BackColor.ToArgb());

            IPlayListEntry entry = ObjFactory.CreatePlayListEntry();
            entry.Id = "17";
            entry.Mute = true;
            entry.AddSegment(new BookingSegment(DateTime.Now, DateTime.Now.AddHours(1)));
            MediaFile file = new MediaFile { Name = "a.png", Extension = ".png", MediaType = "IMAGE", CustomBookingData = "", CustomFileData = "" };
            entry.AddMediaFile(file);
            entry.AddFeed(ObjFactory.CreateFeed("http://localhost/feed"));
            ((PlayListEntry)entry).DisplaySettings = settings;
            // The entry is serialized through the concrete PlayListEntry type together with its
            // media file, feed and display settings, and the assertions check that each part
            // arrives.
            viewer.Load(((PlayListEntry)entry).Serialize());
            Assert.Equal("17", received.PlayList.Id);
            Assert.Equal("a.png", Assert.Single(received.PlayList.MediaFiles).Name);
            Assert.Single(received.PlayList.Feeds);

            // data of any other type is refused before it is built
            using (MemoryStream ms = new MemoryStream())
            {
                // A one-string ArrayList is a serializable payload whose root is not a play-list
                // entry. Load must reject it with SerializationException.
                new BinaryFormatter().Serialize(ms, new ArrayList { "a" });
                Assert.Throws<SerializationException>(() => viewer.Load(ms.ToArray()));
            }
        }

        [Fact]
        public void AFailingRegistrationListenerLeavesTheOthersAndTheProcessRunning()
        {
            // The working listener may run on another thread, so it signals through a wait handle
            // rather than a plain flag.
            ManualResetEvent called = new ManualResetEvent(false);
            RegisterPlayer failing = (sender, args) => { throw new InvalidOperationException("listener failed"); };
            RegisterPlayer working = (sender, args) => called.Set();
            // The failing listener is subscribed before the working one, so the test covers a
            // failure that comes ahead of it in the invocation list.
            IpcMediatorObject.Instance.RegisterPlayerEvent += failing;
            IpcMediatorObject.Instance.RegisterPlayerEvent += working;
            try
            {
                // Registration raises the event. The 30-second wait allows for slow thread-pool
                // scheduling.
                IpcMediatorObject.Instance.RegisterNewPlayer("player");
                Assert.True(called.WaitOne(30000));
                // the failing listener's end runs on the pool: give it time to run
                Thread.Sleep(500);
            }
            finally
            {
                // Unsubscribing in finally keeps these delegates off the shared singleton even
                // when an assertion fails, so later tests do not trigger them.
                IpcMediatorObject.Instance.RegisterPlayerEvent -= failing;
                IpcMediatorObject.Instance.RegisterPlayerEvent -= working;
            }
        }
    }
}
