using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Xunit;

/// <summary>
/// The SQL Server stand-in, the back-end server (python3 -m http.server), the places that the
/// placeholders make for the configuration, the data folder and the tasks, and the one thread that
/// every form runs on (Mono's Windows Forms keeps its synchronization context on the first).
/// </summary>
public sealed class StandIns : IDisposable
{
    /// <summary>
    /// A fresh folder per fixture, so runs never share configuration, journal or task files.
    /// </summary>
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N"));
    public readonly int SqlPort;
    public readonly int WebPort = FreePort();
    private readonly Process web;
    private readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();

    public StandIns()
    {
        Directory.CreateDirectory(Path.Combine(this.Folder, "web"));
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "_270501692");
        // Prepare appends a name straight onto this value, so the configuration file lands beside
        // the config folder, not inside it.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.Folder, "config"));
        Environment.SetEnvironmentVariable("TASKSCHEDULER_DIR", this.Folder);
        // The back-end server serves this 7, which every cleanup statement must carry when the
        // probe succeeds.
        File.WriteAllText(Path.Combine(this.Folder, "web", "_270501264"), "7\n");
        this.SqlPort = SqlServer.Start(0, this.DataPath, this.JournalPath);
        // exec makes python replace the shell, so Kill in Dispose ends the server itself and not
        // just sh.
        this.web = Process.Start(new ProcessStartInfo("sh", "-c \"exec python3 -m http.server " + this.WebPort + " --bind 127.0.0.1 --directory " + Path.Combine(this.Folder, "web") + " >/dev/null 2>&1\"") { UseShellExecute = false });
        var watch = Stopwatch.StartNew();
        // If python never listens within 20 s, construction still goes on and the tests fail
        // later.
        while (!Listening(this.WebPort) && watch.Elapsed < TimeSpan.FromSeconds(20))
        {
            Thread.Sleep(100);
        }

        var ui = new Thread(() =>
        {
            foreach (Action work in this.uiWork.GetConsumingEnumerable())
            {
                work();
            }
        }) { IsBackground = true };
        // Windows Forms needs an STA thread; all forms run here, since Mono keeps its
        // synchronization context on the first.
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
    }

    public string DataPath => Path.Combine(this.Folder, "data.json");

    public string JournalPath => Path.Combine(this.Folder, "journal.txt");

    /// <summary>
    /// Nothing holds the port after Stop. The no-database test relies on that to get a port with no
    /// listener.
    /// </summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static bool Listening(int port)
    {
        try
        {
            // Any accepted connection counts as listening; a refused one throws SocketException.
            new TcpClient("127.0.0.1", port).Close();
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    /// <summary>
    /// Blocks until the action has run on the UI thread. Calling it from the UI thread itself
    /// deadlocks, because the wait sits ahead of the queued work.
    /// </summary>
    public void OnUiThread(Action action)
    {
        Exception error = null;
        var done = new ManualResetEventSlim();
        this.uiWork.Add(() =>
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                error = ex;
            }

            // Set outside the try, so Wait returns even when the action throws.
            done.Set();
        });
        done.Wait();
        if (error != null)
        {
            // Rethrows on the caller's thread with the original stack, so xUnit reports the
            // assertion that failed.
            ExceptionDispatchInfo.Capture(error).Throw();
        }
    }

    public void Dispose()
    {
        // Ends the UI thread's loop once the queued work has run.
        this.uiWork.CompleteAdding();
        this.web.Kill();
    }
}

public sealed class SetupFormTests : IClassFixture<StandIns>
{
    private static readonly string[] TaskTypes = { "_270503809", "_270503935", "_270503916", "_270503899", "_270503872" };
    private readonly StandIns standIns;
    private readonly List<string> messages = new List<string>();

    public SetupFormTests(StandIns standIns)
    {
        this.standIns = standIns;
    }

    [Fact]
    public void Start_ShowsTheLastMatchingServerAndEnablesBothButtons()
    {
        this.Prepare(this.Data(), this.standIns.SqlPort);
        this.WithForm(form =>
        {
            // Of the two settings with the matching key, the later one wins; the row with another
            // key is ignored.
            Assert.Equal(this.Server, ((TextBox)Field(form, "serverTextBox")).Text);
            Assert.True(((Button)Field(form, "updateButton")).Enabled);
            Assert.True(((Button)Field(form, "permissionsButton")).Enabled);
        });
        Assert.Empty(this.messages);
    }

    [Fact]
    public void Start_WithNoDatabaseListening_ShowsTheErrorAndStaysOpen()
    {
        // Nothing listens on this port, so connecting to the database fails.
        this.Prepare(this.Data(), StandIns.FreePort());
        this.WithForm(form => Assert.True(form.Visible));
        Assert.Equal(new[] { "_270501373" }, this.messages);
    }

    [Fact]
    public void Update_RunsTheWholeSequence()
    {
        Dictionary<string, object> data = this.Data();
        // A failed last cleanup statement keeps neither queued job from running.
        data[CleanupStatements("7").Last()] = new { error = "cleanup failed" };
        this.Prepare(data, this.standIns.SqlPort);
        string task = Path.Combine(this.standIns.Folder, "_270504743");
        // Removed so the assertion below reads only what this run scheduled.
        File.Delete(task);
        this.WithForm(form =>
        {
            ((Button)Field(form, "updateButton")).PerformClick();
            Assert.False(((Button)Field(form, "updateButton")).Enabled);
            Assert.False(((Button)Field(form, "permissionsButton")).Enabled);
        });
        var expected = new[] { "_270500866", "_270500173", "_270503585" }
            .Concat(GrantPermissionsStatements())
            .Concat(new[] { "_270501200", "_270500510", "_270500775", "_270500844" })
            .Concat(CleanupStatements("7"))
            .Concat(new[]
            {
                "_270505937\t@_270505794=http://localhost:58080/repository/fallback\t@_270505151=_270505131",
                "_270505112\t@_270505163=http://localhost:58080/repository/secondary\t@_270505151=_270505017\t@_270504999=_270504982",
            });
        Assert.Equal(expected, this.Journal());
        Assert.Equal(new[] { "_270504743", "_270504743", "IgnoreNew", "00:01:00" }, File.ReadAllLines(task).Take(4));
        Assert.Equal(new[] { "_270501054" }, this.messages);
    }

    [Fact]
    public void Update_WaitsForThePendingProbe_AndAFailedProbePutsTheFallbackIntoTheCleanup()
    {
        // Takes the probe's connection and never answers, until it stops.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        Dictionary<string, object> data = this.Data();
        // The probe is sent to the silent listener, so it stays pending.
        data["_270500866"] = new[] { Setting("_270501301", "localhost:" + ((IPEndPoint)silent.LocalEndpoint).Port) };
        this.Prepare(data, this.standIns.SqlPort);
        this.WithForm(
            form =>
            {
                ((Button)Field(form, "updateButton")).PerformClick();
                // Dropping the connection makes the pending probe fail.
                silent.Stop();
                Pump(() => Loaded(form));
                ((Button)Field(form, "updateButton")).PerformClick();
            },
            form => ((TextBox)Field(form, "serverTextBox")).Text != string.Empty);
        // A failed probe puts _270501251 where a successful one puts the served 7.
        Assert.Equal(CleanupStatements("_270501251"), this.Journal().Where(line => line.StartsWith("_270503740")));
    }

    [Fact]
    public void PermissionsButton_RerunsGrantPermissions_AndAFailingStatementSkipsNoneOfTheRest()
    {
        Dictionary<string, object> data = this.Data();
        data["_270499905alpha_270500267"] = new { error = "create failed" };
        data["_270500157"] = new { error = "grant failed" };
        this.Prepare(data, this.standIns.SqlPort);
        this.WithForm(form =>
        {
            ((Button)Field(form, "permissionsButton")).PerformClick();
            Assert.True(form.Visible);
            ProgressBar progressBar = (ProgressBar)Field(form, "progressBar");
            Assert.Equal(2 + 5, progressBar.Maximum);
            // The bar reaches its maximum even though two statements failed.
            Assert.Equal(progressBar.Maximum, progressBar.Value);
        });
        // Both failing statements are journaled, and so is every statement after them.
        Assert.Equal(new[] { "_270500866" }.Concat(GrantPermissionsStatements()), this.Journal());
        Assert.Equal(new[] { "_270501054" }, this.messages);
    }

    [Theory]
    [InlineData(0, "_270500510", "_270500844")]
    [InlineData(1, null, "_270500009")]
    [InlineData("check failed", null, null)]
    public void SchemaSteps_TheCheckQueriesPickTheScripts(object check, string creation, string upgrade)
    {
        Dictionary<string, object> data = this.Data();
        // Both check queries get the same answer: one count row, or an error.
        data["_270501200"] = data["_270500775"] = check is string ? (object)new { error = check } : new[] { new { count = check } };
        this.Prepare(data, this.standIns.SqlPort);
        this.WithForm(form =>
        {
            form.EnsureSchema();
            form.UpgradeSchema();
        });
        // Null steps drop out; a failed check runs neither script.
        Assert.Equal(new[] { "_270500866", "_270501200", creation, "_270500775", upgrade }.Where(line => line != null), this.Journal());
    }

    [Fact]
    public void RestartService_PutsItsFailureIntoTheEventLog()
    {
        // A new log folder per run, so Single sees only this call's entry.
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(this.standIns.Folder, Guid.NewGuid().ToString("N")));
        SetupForm.RestartService("_270503842", 2000);
        EventLogEntry entry = new EventLog("Application").Entries.Cast<EventLogEntry>().Single();
        Assert.Equal("_270504790", entry.Source);
        Assert.Equal(EventLogEntryType.Error, entry.EntryType);
    }

    private string Server => "localhost:" + this.standIns.WebPort;

    private static Dictionary<string, string> Setting(string key, string server)
    {
        return new Dictionary<string, string> { { "_270501306", key }, { "_270501284", server } };
    }

    private static IEnumerable<string> GrantPermissionsStatements()
    {
        // Six statements for each name the listing query returns, alpha's before beta's.
        return new[] { "_270499846", "_270499846" }
            .Concat(from name in new[] { "alpha", "beta" }
                    from tail in new[] { "_270500267", "_270500250", "_270500233", "_270500344", "_270500335", "_270500310" }
                    select "_270499905" + name + tail)
            .Concat(new[] { "_270500157", "_270500097" });
    }

    private static IEnumerable<string> CleanupStatements(string probe)
    {
        // Five task types times three part groups gives 15 statements, all of one type before the
        // next.
        return from type in TaskTypes
               from parts in new[]
               {
                   new[] { "_270503704", "_270503681", "_270502942" },
                   new[] { "_270502618", "_270502595", "_270502803" },
                   new[] { "_270501982", "_270501959", "_270502167" },
               }
               select "_270503740" + type + parts[0] + type + parts[1] + type + "_270503121" + type + "_270502962" + probe + parts[2];
    }

    private static object Field(SetupForm form, string name)
    {
        // Reads private fields by name, so renaming one breaks these tests only at run time.
        return typeof(SetupForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    private Dictionary<string, object> Data()
    {
        return new Dictionary<string, object>
        {
            { "_270500866", new[] { Setting("_270501301", "elsewhere:1"), Setting("_270501301", this.Server), Setting("_other", "other:2") } },
            { "_270499846", new[] { new { _270499926 = "alpha" }, new { _270499926 = "beta" } } },
            { "_270501200", new[] { new { count = 0 } } },
            { "_270500775", new[] { new { count = 0 } } },
        };
    }

    /// <summary>Writes the configuration and the stand-in's data, and empties the journal.</summary>
    private void Prepare(Dictionary<string, object> data, int sqlPort)
    {
        // With the folder's config path this writes ".../config_270501038".
        File.WriteAllText(
            Environment.GetEnvironmentVariable("XDG_CONFIG_HOME") + "_270501038",
            "<_configuration><_270501114>Data Source=127.0.0.1," + sqlPort + ";Initial Catalog=BackEnd;User ID=setup;Password=setup</_270501114></_configuration>");
        File.WriteAllText(this.standIns.DataPath, JsonConvert.SerializeObject(data));
        File.WriteAllText(this.standIns.JournalPath, string.Empty);
    }

    private string[] Journal()
    {
        return File.ReadAllLines(this.standIns.JournalPath);
    }

    /// <summary>
    /// Opens the form on the UI thread, waits for Load to end (or for ready), and runs the action
    /// there. Message boxes are modal: a timer reads each one's text (Mono's own field) and closes it.
    /// </summary>
    private void WithForm(Action<SetupForm> action, Func<SetupForm, bool> ready = null)
    {
        this.standIns.OnUiThread(() =>
        {
            // Ticks run on this thread during Pump and inside a message box's modal loop, so each
            // box gets closed.
            var timer = new System.Windows.Forms.Timer { Interval = 50, Enabled = true };
            timer.Tick += (sender, e) =>
            {
                // Every other open form is taken as a message box; ToList comes first because
                // closing changes OpenForms.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => !(form is SetupForm)).ToList())
                {
                    // If this field is missing, GetField returns null and this line throws.
                    this.messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            using (timer)
            using (var form = new SetupForm())
            {
                Pump(() => (ready ?? Loaded)(form));
                action(form);
            }
        });
    }

    private static bool Loaded(SetupForm form)
    {
        // Load has ended once probeResult is no longer empty.
        return (string)Field(form, "probeResult") != string.Empty;
    }

    private static void Pump(Func<bool> done)
    {
        var watch = Stopwatch.StartNew();
        do
        {
            // Lets the timer and the form's events run on this thread.
            Application.DoEvents();
            Thread.Sleep(10);
        }
        while (!done() && watch.Elapsed < TimeSpan.FromSeconds(60));
    }
}
