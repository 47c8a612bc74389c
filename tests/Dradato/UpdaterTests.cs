/*
 * Runs the in-app updater end to end against a local HTTP listener that serves the folder
 * "server". Each test writes a versioned set of files there and builds the updater canvas, with
 * its private UI fields wired by reflection. It then checks, downloads and installs content,
 * pumping engine frames until a callback or event counter moves. The counters checks, finished and
 * errors are shared by the helpers and the tests, so every wait compares against a value read
 * before its call. Installed files land in DATA/appcms and DATA/system, and both the constructor
 * and Dispose clear them so no test sees earlier content.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Dradato.Unity.UI.Prefabs.Updater;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Tests.Dradato
{
    /// <summary>The updater canvas against the update server stand-in, serving the folder "server".</summary>
    public class UpdaterTests : IDisposable
    {
        UpdaterCanvasController canvas;
        InAppUpdater updater;
        Button start, delete;
        TextMeshProUGUI total;
        Image bar;
        /// <summary>
        /// Started lazily by the first Content call and stopped in Dispose; it stays null in a test
        /// that never calls Content, so the updater then gets no answer at all.
        /// </summary>
        HttpListener server;
        /// <summary>
        /// The port is picked once per test instance by the field initializer; checks, finished and
        /// errors are only incremented, by the check callback, the finishedUpdate event and the
        /// updateError event.
        /// </summary>
        int port = FreePort(), checks, finished, errors;

        public UpdaterTests()
        {
            // Engine and workspace state are reset before Clean, so each test starts from a fresh
            // engine as well as with no content left from an earlier run.
            Engine.Reset();
            Workspace.Reset();
            Clean();
        }

        public void Dispose()
        {
            // Only a listener that Content actually started is stopped.
            if (server != null) server.Stop();
            Clean();
        }

        /// <summary>
        /// Removes the served folder, the installed content and the temp download folder, plus
        /// every file the tests install into DATA/system, including downloadIndex.xml which records
        /// the installed version.
        /// </summary>
        static void Clean()
        {
            foreach (string dir in new[] { "server", "DATA/appcms", "DATA/tmp" })
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
            // File.Delete does nothing for a missing file, so these need no existence check,
            // unlike the directories above.
            foreach (string file in new[] { "downloadIndex.xml", "update.xml", "gone.xml", "e.xml" }) File.Delete("DATA/system/" + file);
        }

        static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused loopback port; the listener is
            // stopped at once and only the number is kept for the HTTP listener to bind later.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        /// <summary>Each file holds its own path; version.txt the version.</summary>
        void Content(string version, params string[] files)
        {
            // The next check offers the version written here, e.g. Content("1.1.0") makes it offer
            // 1.1.0.
            Workspace.Write("server/version.txt", version);
            // An installed file's text names its source, e.g. DATA/appcms/pics/a.png must later
            // read app/lib/pics/a.png.
            foreach (string file in files) Workspace.Write("server/" + file, file);
            // Later calls only rewrite files under the same folder, so Content with no files just
            // raises the version over what is already served.
            if (server == null) server = Stubs.UpdateServer.Start("server", port);
        }

        T Child<T>(GameObject parent, string name, string field = null) where T : Component
        {
            // When field is given, the new component is stored in the updater's private field of
            // that name, so updater must already be set; Build creates it before any call that
            // passes a field.
            T component = SceneObjects.Add<T>(parent, name);
            if (field != null) typeof(InAppUpdater).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(updater, component);
            return component;
        }

        UnityEvent Event(string field)
        {
            // Returns the private event object itself, so listeners added by the caller are the
            // ones the updater invokes.
            return (UnityEvent)typeof(InAppUpdater).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(updater);
        }

        void Build()
        {
            GameObject root = new GameObject("UpdaterCanvas");
            // The root stays inactive while it is wired, so no component starts up against unset
            // fields; it is activated only once everything is assigned.
            root.SetActive(false);
            canvas = root.AddComponent<UpdaterCanvasController>();
            canvas.headlineLabel = Child<Text>(root, "Headline");
            updater = canvas.updater = Child<InAppUpdater>(root, "Updater");
            // Requests go to the port from FreePort; without a Content call nothing listens there.
            updater.updateRequestUrl = "http://127.0.0.1:" + port + "/api/v1/requestupdate/live";
            updater.appId = "42";
            start = Child<Button>(root, "Start", "startButton");
            delete = Child<Button>(root, "Delete", "deleteButton");
            total = Child<TextMeshProUGUI>(root, "Total", "totalPercentageText");
            bar = Child<Image>(root, "Bar", "totalProgressBar");
            // Each of these texts is named after the private field it fills, so one string serves
            // as both.
            foreach (string text in new[] { "finishText", "downloadFileText", "updateAvailableText", "currentFilePercentageText" }) Child<TextMeshProUGUI>(root, text, text);
            // 200 is the full bar width: after a finished update the bar's sizeDelta.x must equal
            // exactly this.
            typeof(InAppUpdater).GetField("progressbarLength", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(updater, 200f);
            typeof(InAppUpdater).GetField("canvasController", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(updater, canvas);
            Event("finishedUpdate").AddListener(() => finished++);
            Event("updateError").AddListener(() => errors++);
            root.SetActive(true);
            // One frame lets start-up run after activation; toggle then shows the updater and a
            // second frame applies it, after which the canvas is active and the updater enabled.
            Engine.RunFrames(1);
            canvas.toggle();
            Engine.RunFrames(1);
        }

        static void RunUntil(Func<bool> done)
        {
            // At most 1000 frames with a 5 ms sleep each, a bit over five seconds, give background
            // downloads time to report back; the assert below fails the test if the condition
            // never held.
            for (int i = 0; i < 1000 && !done(); i++)
            {
                Engine.RunFrames(1);
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        void Check()
        {
            // Comparing with the count read before the call lets Check run many times in one test.
            int before = checks;
            updater.checkForUpdate(() => checks++);
            RunUntil(() => checks > before);
        }

        void Update()
        {
            // One full check, start and wait cycle; the extra frame after finished rises comes
            // before the tests read the UI.
            int before = finished;
            Check();
            updater.startUpdate();
            RunUntil(() => finished > before);
            Engine.RunFrames(1);
        }

        [Fact]
        public void ChecksDownloadsAndInstallsTheContentAndASecondCheckFindsNothingNew()
        {
            // Two files go to app/lib and app/xml, while the app/docs file is expected not to be
            // installed.
            Content("1.0.0", "app/lib/pics/a.png", "app/xml/update.xml", "app/docs/readme.txt");
            Build();
            Assert.True(canvas.gameObject.activeSelf && updater.enabled);
            // Before any download the headline shows content version 0.0.0.
            Assert.EndsWith("<b>Content:</b> 0.0.0", canvas.headlineLabel.text);
            Check();
            Assert.Equal("Content version 1.0.0 is available.", updater.UpdateAvailableText);
            Assert.True(start.interactable);

            updater.startUpdate();
            RunUntil(() => finished == 1);
            Engine.RunFrames(1);
            // app/lib maps to DATA/appcms and app/xml to DATA/system, keeping subfolders below lib
            // such as pics.
            Assert.Equal("app/lib/pics/a.png", File.ReadAllText("DATA/appcms/pics/a.png"));
            Assert.Equal("app/xml/update.xml", File.ReadAllText("DATA/system/update.xml"));
            Assert.Empty(Directory.GetFiles("DATA", "readme.txt", SearchOption.AllDirectories));
            // The index records the new version and the temp folder is gone once installing ends.
            Assert.Contains("<version>1.0.0</version>", File.ReadAllText("DATA/system/downloadIndex.xml"));
            Assert.False(Directory.Exists("DATA/tmp"));
            Assert.Equal("Download completed.", updater.FinishText);
            Assert.Equal("100%", total.text);
            Assert.Equal(200f, bar.rectTransform.sizeDelta.x);
            Assert.True(delete.interactable && !updater.IsUpdating);

            // With 1.0.0 both installed and served, the check offers nothing and start stays
            // disabled.
            Check();
            Assert.Equal("Content is up to date (version 1.0.0).", updater.UpdateAvailableText);
            Assert.False(start.interactable);

            // Three new files are added while the 1.0.0 files stay on the server.
            Content("1.1.0", "app/lib/pics/c.png", "app/lib/pics/d.png", "app/xml/e.xml");
            Check();
            updater.startUpdate();
            // One frame after start the progress is mid-way: below 100% and below the full bar
            // width.
            Engine.RunFrames(1);
            Assert.NotEqual("100%", total.text);
            Assert.True(bar.rectTransform.sizeDelta.x < 200f);
            RunUntil(() => finished == 2);
            Engine.RunFrames(1);
            Assert.Equal("100%", total.text);
            // A second toggle hides the canvas and disables the updater.
            canvas.toggle();
            Assert.False(canvas.gameObject.activeSelf || updater.enabled);
        }

        [Fact]
        public void ChangedFilesAreUpdatedRemovedOnesDeletedAlsoWhenNothingIsLeftToDownload()
        {
            // A file in the subfolder old and a second xml are installed so that removing them
            // from the server can be checked.
            Content("1.0.0", "app/lib/a.png", "app/lib/old/b.png", "app/xml/update.xml", "app/xml/gone.xml");
            Build();
            Update();
            Workspace.Write("server/app/lib/a.png", "new");
            File.Delete("server/app/lib/old/b.png");
            File.Delete("server/app/xml/gone.xml");
            // No new files here: 1.1.0 only changes a.png and drops two files, yet the update must
            // still apply both kinds of change.
            Content("1.1.0");
            Update();
            Assert.Equal("new", File.ReadAllText("DATA/appcms/a.png"));
            // A folder emptied by removed files is removed as well.
            Assert.False(Directory.Exists("DATA/appcms/old"));
            Assert.False(File.Exists("DATA/system/gone.xml"));
            Assert.True(File.Exists("DATA/system/update.xml"));

            // Here the only change is a removal, so there is nothing to download.
            File.Delete("server/app/xml/update.xml");
            Content("1.2.0");
            Update();
            Assert.False(File.Exists("DATA/system/update.xml"));
            Assert.Contains("<version>1.2.0</version>", File.ReadAllText("DATA/system/downloadIndex.xml"));

            // After deleteContent no content or index is left, so the next check offers the served
            // version again as if nothing had been installed.
            updater.deleteContent();
            Assert.False(Directory.Exists("DATA/appcms") || File.Exists("DATA/system/downloadIndex.xml"));
            Check();
            Assert.Equal("Content version 1.2.0 is available.", updater.UpdateAvailableText);
        }

        /// <summary>Drops what a download started under it reports back, as when the program quits; tells when it is done.</summary>
        class Quit : SynchronizationContext
        {
            /// <summary>
            /// Set once a download's completion arrives; the completion handler itself never runs.
            /// </summary>
            public readonly ManualResetEventSlim Downloaded = new ManualResetEventSlim();
            public override void Post(SendOrPostCallback d, object state)
            {
                // Only completion arguments signal; every posted callback is dropped either way.
                if (state is System.ComponentModel.AsyncCompletedEventArgs) Downloaded.Set();
            }
        }

        /// <summary>Starts the offered update and quits once its first file is downloaded.</summary>
        void Interrupt()
        {
            Check();
            // The context is current only while startUpdate runs, so only work started in that
            // call posts here; restoring it keeps later checks and updates unaffected.
            SynchronizationContext previous = SynchronizationContext.Current;
            Quit quit = new Quit();
            SynchronizationContext.SetSynchronizationContext(quit);
            updater.startUpdate();
            SynchronizationContext.SetSynchronizationContext(previous);
            // Waits up to 5 seconds for the first completion; from then on the update stays stuck
            // as if the program had quit mid-way.
            Assert.True(quit.Downloaded.Wait(5000));
        }

        [Fact]
        public void AnUpdateInterruptedAfterRemovingFilesIsStillOfferedAndResumingInstallsAllItsFiles()
        {
            Content("1.0.0", "app/lib/a.png", "app/xml/gone.xml");
            Build();
            Update();
            Workspace.Write("server/app/lib/a.png", "new");
            File.Delete("server/app/xml/gone.xml");
            Content("1.1.0", "app/lib/b.png");
            // 1.1.0 changes a.png, removes gone.xml and adds b.png, and quits after the first
            // download completes.
            Interrupt();
            Check();
            // The interrupted version must be offered again rather than counted as installed.
            Assert.Equal("Content version 1.1.0 is available.", updater.UpdateAvailableText);
            Update();
            // Resuming installs both the changed and the new file, and the removal still applies.
            Assert.Equal(("new", "app/lib/b.png"), (File.ReadAllText("DATA/appcms/a.png"), File.ReadAllText("DATA/appcms/b.png")));
            Assert.False(File.Exists("DATA/system/gone.xml"));
            Assert.Equal("100%", total.text);

            // every file of this one is in the temp folder when it quits
            Workspace.Write("server/app/lib/a.png", "newer");
            // With b.png removed and no new files, a.png is the only download of 1.2.0.
            File.Delete("server/app/lib/b.png");
            Content("1.2.0");
            Interrupt();
            Update();
            Assert.Equal("newer", File.ReadAllText("DATA/appcms/a.png"));
            Assert.Contains("<version>1.2.0</version>", File.ReadAllText("DATA/system/downloadIndex.xml"));
        }

        [Fact]
        public void AFileThatCannotBeInstalledRaisesTheErrorEventNotTheFinishedOne()
        {
            Content("1.0.0", "app/lib/a.png");
            Build();
            Update();
            Content("1.1.0", "app/lib/c.png");
            // A directory at the target path makes installing c.png fail.
            Directory.CreateDirectory("DATA/appcms/c.png");
            Check();
            updater.startUpdate();
            RunUntil(() => errors == 1);
            // finished is still the 1 from the earlier Update, so the failed install did not raise
            // it.
            Assert.Equal(1, finished);
            Assert.False(updater.IsUpdating);
        }

        [Fact]
        public void AServerThatDoesNotAnswerRaisesTheErrorEvent()
        {
            // Content is never called, so nothing listens on the port.
            Build();
            Check();
            // One more frame after the check callback, so the error count and button state are
            // settled before they are read.
            Engine.RunFrames(1);
            Assert.Equal(1, errors);
            Assert.False(start.interactable);
        }
    }
}
