using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Xml;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;

/// <summary>
/// Single window that drives the whole update. The Load handler prepares the connection and
/// settings, and the update button runs every database, service and scheduler step in sequence.
/// </summary>
public sealed class SetupForm : Form
{
    private string connectionString;
    private string serverName = string.Empty;
    private string probeResult = string.Empty;
    private string repositoryUrl = string.Empty;
    private string secondaryRepositoryUrl = string.Empty;
    private string doneMessage = string.Empty;

    private string assemblyVersion = string.Empty;

    public SetupForm()
    {
        this.InitializeComponent();
        assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        // Created before Load runs, so that the Load and click handlers can both report failures.
        this.logClient = new LogClient(StringTable.cq(270501325), StringTable.cq(270501163), StringTable.cq(270501146), StringTable.cq(270501120), StringTable.cq(270501225));
        Visible = true;
        Show();
        this.BringToFront();
    }

    private SqlConnection connection;
    private SqlConnection schemaConnection;
    private readonly LogClient logClient;

    private async void SetupForm_Load(object sender, EventArgs e)
    {
        Visible = true;
        Show();
        BringToFront();
        string primaryUrl = SettingsProvider.GetPrimaryRepositoryUrl();
        string fallbackUrl = SettingsProvider.GetFallbackRepositoryUrl();
        string secondaryUrl = SettingsProvider.GetSecondaryRepositoryUrl();
        this.updateButton.Enabled = false;
        this.permissionsButton.Enabled = false;
        // Both buttons stay disabled unless the folder under common application data exists.
        int found = 0;
        string commonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        if (Directory.Exists(commonData + StringTable.cq(270501692)))
        {
            found += 1;
        }

        if (found > 0)
        {
            this.updateButton.Enabled = true;
            this.permissionsButton.Enabled = true;
        }

        // The language chooses the button texts, the done message and the primary or fallback
        // repository URL. The secondary URL is the same in both branches.
        if (CultureInfo.InstalledUICulture.TwoLetterISOLanguageName == StringTable.cq(270501670))
        {
            this.updateButton.Text = StringTable.cq(270501663);
            this.permissionsButton.Text = StringTable.cq(270501636);
            this.repositoryUrl = primaryUrl;
            this.secondaryRepositoryUrl = secondaryUrl;
            this.doneMessage = StringTable.cq(270501751);
        }
        else
        {
            this.updateButton.Text = StringTable.cq(270501714);
            this.permissionsButton.Text = StringTable.cq(270501697);
            this.repositoryUrl = fallbackUrl;
            this.secondaryRepositoryUrl = secondaryUrl;
            this.doneMessage = StringTable.cq(270501054);
        }

        string catalog = string.Empty;
        string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        XmlDocument document = new XmlDocument();
        // The per-user configuration copy takes precedence over the machine-wide one. No try
        // covers this read, so a missing or malformed file is not reported through logClient.
        if (File.Exists(appData + StringTable.cq(270501038)))
        {
            document.Load(appData + StringTable.cq(270501038));
        }
        else
        {
            document.Load(commonData + StringTable.cq(270501038));
        }

        // A missing node, or a node with no children, yields null and hits the check below.
        XmlNode sourceNode = document.DocumentElement.SelectSingleNode(StringTable.cq(270501114))?.ChildNodes[0];
        if (sourceNode == null)
        {
            MessageBox.Show(StringTable.cq(270501089));
            return;
        }

        try
        {
            this.connectionString = sourceNode.InnerText;
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(this.connectionString);
            catalog = builder.InitialCatalog;
            string userId = builder.UserID;
            // A missing catalog or user id gets a fixed fragment appended. A separator is added
            // first only when the string does not already end with one. An empty connection string
            // makes Substring(-1, 1) throw, which lands in the catch.
            if (catalog == string.Empty)
            {
                if (this.connectionString.Substring(this.connectionString.Length - 1, 1) != StringTable.cq(270501056))
                {
                    this.connectionString = this.connectionString + StringTable.cq(270501056);
                }

                this.connectionString = this.connectionString + StringTable.cq(270500920);
            }

            if (userId == string.Empty)
            {
                if (this.connectionString.Substring(this.connectionString.Length - 1, 1) != StringTable.cq(270501056))
                {
                    this.connectionString = this.connectionString + StringTable.cq(270501056);
                }

                this.connectionString = this.connectionString + StringTable.cq(270500898);
            }

            this.connection = new SqlConnection(this.connectionString);
            this.connection.Open();
            // Every row is scanned, but serverName changes only on rows whose key column matches.
            // The text box is rewritten on each row, so it ends with the last match, or empty if
            // none matched.
            SqlDataReader reader = new SqlCommand(StringTable.cq(270500866), this.connection) { CommandType = CommandType.Text }.ExecuteReader();
            while (reader.Read())
            {
                if (reader[StringTable.cq(270501306)].ToString() == StringTable.cq(270501301))
                {
                    this.serverName = reader[StringTable.cq(270501284)].ToString();
                }

                this.serverTextBox.Text = this.serverName;
            }

            reader.Close();
            this.connection.Close();
            // A null probe result becomes the same fixed fallback used in the catch. Later,
            // UpdateButton_Click concatenates probeResult into its cleanup SQL, so it always holds
            // some text, and the update button waits while the probe runs.
            this.updateButton.Enabled = false;
            int? result = await ServerProbe.ReadNumberAsync(this.serverTextBox.Text, StringTable.cq(270501264));
            this.probeResult = result?.ToString() ?? StringTable.cq(270501251);
            this.updateButton.Enabled = found > 0;
            this.updateButton.Focus();
        }
        catch (Exception ex)
        {
            this.connection?.Close();
            this.probeResult = StringTable.cq(270501251);
            MessageBox.Show(StringTable.cq(270501373));
            var properties = new Dictionary<string, object>
            {
                {StringTable.cq(270501884), ex.Message},
                {StringTable.cq(270501347), this.assemblyVersion},
            };
            this.logClient.WriteLogAsync(StringTable.cq(270501329), StringTable.cq(270501373), this.serverTextBox.Text, properties);
        }
    }

    /// <summary>
    /// Runs the creation script only when the check query returns 0. CommandTimeout 0 removes the
    /// time limit. Errors are logged and swallowed, so the update sequence continues.
    /// </summary>
    public void EnsureSchema()
    {
        try
        {
            this.schemaConnection = new SqlConnection(this.connectionString);
            this.schemaConnection.Open();
            SqlCommand command = new SqlCommand(StringTable.cq(270501200), this.schemaConnection) { CommandType = CommandType.Text, CommandTimeout = 0 };
            // The cast requires the scalar to be a boxed int. A null or other numeric type throws,
            // and the catch below handles it.
            if ((int)command.ExecuteScalar() == 0)
            {
                new SqlCommand(StringTable.cq(270500510), schemaConnection)
                { CommandTimeout = 0 }.ExecuteNonQuery();
            }
            this.schemaConnection.Close();
        }
        catch (Exception ex)
        {
            this.schemaConnection.Close();
            Dictionary<string, object> properties = new Dictionary<string, object>
            {
                {StringTable.cq(270501884), ex.Message},
                {StringTable.cq(270501347), this.assemblyVersion},
            };
            this.logClient.WriteLogAsync(StringTable.cq(270501329), StringTable.cq(270500784), this.serverTextBox.Text, properties);
        }
    }

    /// <summary>
    /// Runs exactly one of two scripts, depending on whether the check query returns 0. Failures
    /// are logged, not rethrown.
    /// </summary>
    public void UpgradeSchema()
    {
        try
        {
            this.schemaConnection = new SqlConnection(this.connectionString);
            this.schemaConnection.Open();
            SqlCommand command = new SqlCommand(StringTable.cq(270500775), this.schemaConnection) { CommandType = CommandType.Text, CommandTimeout = 0 };
            if ((int)command.ExecuteScalar() == 0)
            {
                new SqlCommand(StringTable.cq(270500844), this.schemaConnection)
                { CommandTimeout = 0 }.ExecuteNonQuery();
            }
            else
            {
                new SqlCommand(StringTable.cq(270500009), this.schemaConnection)
                { CommandTimeout = 0 }.ExecuteNonQuery();
            }
            this.schemaConnection.Close();
        }
        catch (Exception ex)
        {
            this.schemaConnection.Close();
            Dictionary<string, object> properties = new Dictionary<string, object>
            {
                {StringTable.cq(270501884), ex.Message},
                {StringTable.cq(270501347), this.assemblyVersion},
            };
            this.logClient.WriteLogAsync(StringTable.cq(270501329), StringTable.cq(270499870), this.serverTextBox.Text, properties);
        }
    }

    /// <summary>
    /// Runs the listing query twice: once to size the progress bar, once to iterate. For each
    /// returned name, six statements run, each on a fresh connection. Each statement fails on its
    /// own, so one failed grant does not skip the rest.
    /// </summary>
    public void GrantPermissions()
    {
        Application.DoEvents();
        this.schemaConnection = new SqlConnection(this.connectionString);
        this.schemaConnection.Open();
        SqlCommand command = new SqlCommand(StringTable.cq(270499846), this.schemaConnection) { CommandType = CommandType.Text, CommandTimeout = 0 };
        SqlDataReader reader = command.ExecuteReader();
        DataTable table = new DataTable();
        table.Load(reader);
        int rowCount = table.Rows.Count;
        // The extra 5 leaves room for the final jump. With 20 rows, Maximum is 25, the loop
        // reaches 20 and the end sets 25. Value stays within Maximum only while the second read
        // returns no more rows than the first.
        this.progressBar.Maximum = rowCount + 5;
        int index = 0;
        reader = command.ExecuteReader();
        while (reader.Read())
        {
            // Keeps the window painting during this synchronous loop on the UI thread.
            Application.DoEvents();
            index++;
            this.progressBar.Value = index;
            string name = reader[StringTable.cq(270499926)].ToString();
            try
            {
                // The name read from the row is spliced directly between fixed SQL fragments.
                string createSql = StringTable.cq(270499905) + name + StringTable.cq(270500267);
                this.connection = new SqlConnection(this.connectionString);
                this.connection.Open();
                new SqlCommand(createSql, this.connection) { CommandTimeout = 0, CommandType = CommandType.Text }.ExecuteNonQuery();
                this.connection.Close();
            }
            catch
            {
                this.connection.Close();
            }

            Application.DoEvents();
            try
            {
                string alterSql = StringTable.cq(270499905) + name + StringTable.cq(270500250);
                this.connection = new SqlConnection(this.connectionString);
                this.connection.Open();
                new SqlCommand(alterSql, this.connection) { CommandType = CommandType.Text, CommandTimeout = 0 }.ExecuteNonQuery();
                this.connection.Close();
            }
            catch
            {
                this.connection.Close();
            }

            Application.DoEvents();
            try
            {
                string executorGrant = StringTable.cq(270499905) + name + StringTable.cq(270500233);
                this.connection = new SqlConnection(this.connectionString);
                this.connection.Open();
                new SqlCommand(executorGrant, this.connection) { CommandType = CommandType.Text, CommandTimeout = 0 }.ExecuteNonQuery();
                this.connection.Close();
            }
            catch
            {
                this.connection.Close();
            }

            try
            {
                string operatorGrant = StringTable.cq(270499905) + name + StringTable.cq(270500344);
                this.connection = new SqlConnection(this.connectionString);
                this.connection.Open();
                new SqlCommand(operatorGrant, this.connection) { CommandType = CommandType.Text, CommandTimeout = 0 }.ExecuteNonQuery();
                this.connection.Close();
            }
            catch
            {
                this.connection.Close();
            }

            Application.DoEvents();
            try
            {
                string managerGrant = StringTable.cq(270499905) + name + StringTable.cq(270500335);
                this.connection = new SqlConnection(this.connectionString);
                this.connection.Open();
                new SqlCommand(managerGrant, this.connection) { CommandType = CommandType.Text, CommandTimeout = 0 }.ExecuteNonQuery();
                this.connection.Close();
            }
            catch
            {
                this.connection.Close();
            }

            Application.DoEvents();
            try
            {
                string administratorGrant = StringTable.cq(270499905) + name + StringTable.cq(270500310);
                this.connection = new SqlConnection(this.connectionString);
                this.connection.Open();
                new SqlCommand(administratorGrant, this.connection) { CommandType = CommandType.Text, CommandTimeout = 0 }.ExecuteNonQuery();
                this.connection.Close();
            }
            catch
            {
                this.connection.Close();
            }
        }

        reader.Close();
        this.schemaConnection.Close();

        // These two statements run once after the loop, even when the query returned no rows.
        try
        {
            string firstGrant = StringTable.cq(270500157);
            this.connection = new SqlConnection(this.connectionString);
            this.connection.Open();
            new SqlCommand(firstGrant, this.connection) { CommandType = CommandType.Text, CommandTimeout = 0 }.ExecuteNonQuery();
            this.connection.Close();
        }
        catch
        {
            this.connection.Close();
        }

        try
        {
            string secondGrant = StringTable.cq(270500097);
            this.connection = new SqlConnection(this.connectionString);
            this.connection.Open();
            new SqlCommand(secondGrant, this.connection) { CommandType = CommandType.Text, CommandTimeout = 0 }.ExecuteNonQuery();
            this.connection.Close();
        }
        catch
        {
            this.connection.Close();
        }

        this.progressBar.Value = this.progressBar.Maximum;
    }

    /// <summary>
    /// Buttons are disabled first and never re-enabled in this method, so the sequence cannot start
    /// twice. Order: two initial statements, GrantPermissions, EnsureSchema, UpgradeSchema, service
    /// restart, per-type cleanup, job queueing, remote version check, scheduled task, success log.
    /// </summary>
    private void UpdateButton_Click(object sender, EventArgs e)
    {
        this.updateButton.Enabled = false;
        this.permissionsButton.Enabled = false;
        string taskType = string.Empty;
        this.progressBar.Value = 1;
        this.connection = new SqlConnection(this.connectionString);
        this.connection.Open();
        try
        {
            // Failures of these two initial statements are ignored.
            new SqlCommand(StringTable.cq(270500173), this.connection)
                 { CommandTimeout = 0 }.ExecuteNonQuery();
            Application.DoEvents();
        }
        catch (Exception)
        {
        }
        try
        {
            new SqlCommand(StringTable.cq(270503585), this.connection) { CommandTimeout = 0 }.ExecuteNonQuery();
        }
        catch (Exception)
        {
        }
        this.connection.Close();
        this.GrantPermissions();
        this.EnsureSchema();
        this.UpgradeSchema();
        // The 2000 ms budget is shared by the stop and start waits, not given to each.
        RestartService(StringTable.cq(270503842), 2000);
        // For each of the five task types, three cleanup statements run. Each has its own try, so
        // one failure does not stop the others. These commands keep the default 30-second timeout.
        foreach (string item in new[]
                 {
                      StringTable.cq(270503809), StringTable.cq(270503935), StringTable.cq(270503916),
                      StringTable.cq(270503899), StringTable.cq(270503872)
                 })
        {
            taskType = item;
            try
            {
                // Built by concatenation: the task type appears several times and probeResult near
                // the end, so both end up as literal SQL text.
                string dataCleanup = StringTable.cq(270503740) + taskType + StringTable.cq(270503704) + taskType + StringTable.cq(270503681) + taskType + StringTable.cq(270503121) + taskType + StringTable.cq(270502962) + probeResult + StringTable.cq(270502942);
                this.connection = new SqlConnection(this.connectionString);
                this.connection.Open();
                new SqlCommand(dataCleanup, this.connection) { CommandType = CommandType.Text }.ExecuteNonQuery();
                this.connection.Close();
            }
            catch
            {
                this.connection.Close();
            }

            try
            {
                string resultCleanup = StringTable.cq(270503740) + taskType + StringTable.cq(270502618) + taskType + StringTable.cq(270502595) + taskType + StringTable.cq(270503121) + taskType + StringTable.cq(270502962) + probeResult + StringTable.cq(270502803);
                this.connection = new SqlConnection(this.connectionString);
                this.connection.Open();
                new SqlCommand(resultCleanup, this.connection) { CommandType = CommandType.Text }.ExecuteNonQuery();
                this.connection.Close();
            }
            catch
            {
                this.connection.Close();
            }

            try
            {
                string taskCleanup = StringTable.cq(270503740) + taskType + StringTable.cq(270501982) + taskType + StringTable.cq(270501959) + taskType + StringTable.cq(270503121) + taskType + StringTable.cq(270502962) + probeResult + StringTable.cq(270502167);
                this.connection = new SqlConnection(this.connectionString);
                this.connection.Open();
                new SqlCommand(taskCleanup, this.connection) { CommandType = CommandType.Text }.ExecuteNonQuery();
                this.connection.Close();
            }
            catch
            {
                this.connection.Close();
            }
        }

        // Queued jobs pass the URLs as parameters rather than splicing them into the SQL.
        try
        {
            this.connection.Open();
            new SqlCommand(StringTable.cq(270505937), this.connection)
            {
                Parameters =
                {
                    {StringTable.cq(270505794), this.repositoryUrl},
                    {StringTable.cq(270505151), StringTable.cq(270505131)},
                }
            }.ExecuteNonQuery();
            Application.DoEvents();
            this.connection.Close();
        }
        catch (Exception)
        {
            this.connection.Close();
        }

        try
        {
            this.connection.Open();
            new SqlCommand(StringTable.cq(270505112), this.connection)
            {
                Parameters =
                {
                    {StringTable.cq(270505163), this.secondaryRepositoryUrl},
                    {StringTable.cq(270505151), StringTable.cq(270505017)},
                    {StringTable.cq(270504999), StringTable.cq(270504982)},
                }
            }.ExecuteNonQuery();
            Application.DoEvents();
            this.connection.Close();
        }
        catch (Exception)
        {
            this.connection.Close();
        }

        try
        {
            string url = StringTable.cq(270504964) + this.serverName + StringTable.cq(270505030);
            System.Net.WebClient agent = new System.Net.WebClient();
            object result = JsonConvert.DeserializeObject(agent.DownloadString(url));
            // The call sites are built lazily on first use and reused from static fields
            // afterwards.
            if (DynamicCallSites.ConvertStringSite == null)
            {
                DynamicCallSites.ConvertStringSite = CallSite<Func<CallSite, object, string>>.Create(
                    Microsoft.CSharp.RuntimeBinder.Binder.Convert(CSharpBinderFlags.None, typeof(string), typeof(SetupForm)));
            }

            if (DynamicCallSites.GetMemberSite == null)
            {
                DynamicCallSites.GetMemberSite = CallSite<Func<CallSite, object, object>>.Create(
                    Microsoft.CSharp.RuntimeBinder.Binder.GetMember(CSharpBinderFlags.None, StringTable.cq(270505376), typeof(SetupForm),
                        new[] { CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null) }));
            }

            object member = DynamicCallSites.GetMemberSite.Target(DynamicCallSites.GetMemberSite, result);
            string version = DynamicCallSites.ConvertStringSite.Target(DynamicCallSites.ConvertStringSite, member);
            // Only when the remote member equals this fixed value does the extra cleanup run, and
            // then only for the first task type. A network failure, a missing member or a failed
            // conversion is silently skipped by the outer catch.
            if (version == StringTable.cq(270505372))
            {
                try
                {
                    // The three statements share one try, so a failure skips the remaining ones,
                    // unlike the per-type loop above.
                    taskType = StringTable.cq(270503809);
                    string dataCleanup = StringTable.cq(270503740) + taskType + StringTable.cq(270505364) + taskType + StringTable.cq(270505461) + taskType + StringTable.cq(270503121) + taskType + StringTable.cq(270502962) + probeResult + StringTable.cq(270502942);
                    this.connection = new SqlConnection(this.connectionString);
                    this.connection.Open();
                    new SqlCommand(dataCleanup, this.connection) { CommandType = CommandType.Text }.ExecuteNonQuery();
                    this.connection.Close();

                    string resultCleanup = StringTable.cq(270503740) + taskType + StringTable.cq(270505285) + taskType + StringTable.cq(270504614) + taskType + StringTable.cq(270503121) + taskType + StringTable.cq(270502962) + probeResult + StringTable.cq(270502803);
                    this.connection = new SqlConnection(this.connectionString);
                    this.connection.Open();
                    new SqlCommand(resultCleanup, this.connection) { CommandType = CommandType.Text }.ExecuteNonQuery();
                    this.connection.Close();

                    string taskCleanup = StringTable.cq(270503740) + taskType + StringTable.cq(270504566) + taskType + StringTable.cq(270504535) + taskType + StringTable.cq(270503121) + taskType + StringTable.cq(270502962) + probeResult + StringTable.cq(270502167);
                    this.connection = new SqlConnection(this.connectionString);
                    this.connection.Open();
                    new SqlCommand(taskCleanup, this.connection) { CommandType = CommandType.Text }.ExecuteNonQuery();
                    this.connection.Close();
                }
                catch
                {
                    // ignored
                }
            }
        }
        catch
        {
            // ignored
        }

        using (TaskService service = new TaskService())
        {
            TaskDefinition definition = service.NewTask();
            // IgnoreNew stops a one-minute run from starting while the previous one is still
            // running.
            definition.Settings.MultipleInstances = TaskInstancesPolicy.IgnoreNew;
            definition.RegistrationInfo.Description = StringTable.cq(270504743);
            TimeTrigger trigger = new TimeTrigger();
            trigger.Repetition.Interval = TimeSpan.FromMinutes(1);
            definition.Triggers.Add(trigger);
            string servicePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + StringTable.cq(270504710);
            servicePath = servicePath.Substring(6);
            definition.Actions.Add(new ExecAction(servicePath, null, null));
            service.RootFolder.RegisterTaskDefinition(StringTable.cq(270504743), definition);
        }

        Dictionary<string, object> properties = new Dictionary<string, object>
        {
            {StringTable.cq(270501347), this.assemblyVersion},
        };
        // The success record carries only the assembly version, unlike the error records,
        // which also carry the exception message.
        this.logClient.WriteLogAsync(StringTable.cq(270504813), StringTable.cq(270504792), this.serverTextBox.Text, properties);

        MessageBox.Show(this.doneMessage);
    }

    /// <summary>
    /// The time spent stopping is deducted from the start wait. With 2000 ms and a 1500 ms stop,
    /// the start wait is 500 ms. Any failure, including Stop on a service that is not running, goes
    /// to the event log and is not rethrown. In that case Start is never attempted.
    /// </summary>
    public static void RestartService(string serviceName, int timeoutMilliseconds)
    {
        EventLog eventLog = new EventLog();
        eventLog.Source = StringTable.cq(270504790);
        ServiceController controller = new ServiceController(serviceName);
        try
        {
            int startTicks = Environment.TickCount;
            TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
            controller.Stop();
            controller.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            int stoppedTicks = Environment.TickCount;
            timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - (stoppedTicks - startTicks));
            controller.Start();
            controller.WaitForStatus(ServiceControllerStatus.Running, timeout);
        }
        catch (Exception ex)
        {
            eventLog.Source = StringTable.cq(270504790);
            eventLog.WriteEntry(ex.Message, EventLogEntryType.Error);
        }
    }

    /// <summary>
    /// Reruns only GrantPermissions and then shows the done message. The form stays open.
    /// </summary>
    private void PermissionsButton_Click(object sender, EventArgs e)
    {
        this.GrantPermissions();
        MessageBox.Show(this.doneMessage);
    }

    /// <summary>Clean up any resources being used.</summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Код, автоматически созданный конструктором форм Windows

    /// <summary>
    /// Обязательная переменная конструктора.
    /// </summary>
    private IContainer components;
    private ProgressBar progressBar;
    private TextBox serverTextBox;
    private Button updateButton;
    private Button permissionsButton;

    /// <summary>
    /// Требуемый метод для поддержки конструктора — не изменяйте 
    /// содержимое этого метода с помощью редактора кода.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SetupForm));
        this.progressBar = new ProgressBar();
        this.serverTextBox = new TextBox();
        this.updateButton = new Button();
        this.permissionsButton = new Button();
        this.SuspendLayout();
        // 
        // progressBar
        // 
        this.progressBar.Location = new Point(12, 47);
        this.progressBar.MarqueeAnimationSpeed = 0;
        this.progressBar.Name = StringTable.cq(270504772);
        this.progressBar.Size = new Size(717, 27);
        this.progressBar.Style = ProgressBarStyle.Continuous;
        this.progressBar.TabIndex = 13;
        // 
        // serverTextBox
        // 
        this.serverTextBox.Font = new Font(StringTable.cq(270504127), 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.serverTextBox.Location = new Point(12, 8);
        this.serverTextBox.Name = StringTable.cq(270504090);
        this.serverTextBox.ReadOnly = true;
        this.serverTextBox.Size = new Size(717, 29);
        this.serverTextBox.TabIndex = 12;
        // 
        // updateButton
        // 
        this.updateButton.Font = new Font(StringTable.cq(270504127), 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(162)));
        this.updateButton.Location = new Point(12, 87);
        this.updateButton.Name = StringTable.cq(270504087);
        this.updateButton.Size = new Size(350, 69);
        this.updateButton.TabIndex = 11;
        this.updateButton.Text = StringTable.cq(270501714);
        this.updateButton.UseVisualStyleBackColor = true;
        this.updateButton.Click += this.UpdateButton_Click;
        // 
        // permissionsButton
        // 
        this.permissionsButton.Font = new Font(StringTable.cq(270504127), 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(162)));
        this.permissionsButton.Location = new Point(380, 87);
        this.permissionsButton.Name = StringTable.cq(270504189);
        this.permissionsButton.Size = new Size(350, 69);
        this.permissionsButton.TabIndex = 14;
        this.permissionsButton.Text = StringTable.cq(270501697);
        this.permissionsButton.UseVisualStyleBackColor = true;
        this.permissionsButton.Click += this.PermissionsButton_Click;
        // 
        // SetupForm
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(742, 168);
        this.Controls.Add(this.permissionsButton);
        this.Controls.Add(this.progressBar);
        this.Controls.Add(this.serverTextBox);
        this.Controls.Add(this.updateButton);
        Icon = (Icon)resources.GetObject(StringTable.cq(270504161));
        MaximizeBox = false;
        MinimizeBox = false;
        this.Name = StringTable.cq(270504146);
        StartPosition = FormStartPosition.CenterScreen;
        Text = StringTable.cq(270504141);
        Load += this.SetupForm_Load;
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    /// <summary>
    /// Cache for the two dynamic operations used in the version check. Both fields are null until
    /// that check first runs.
    /// </summary>
    private static class DynamicCallSites
    {
        public static CallSite<Func<CallSite, object, object>> GetMemberSite;
        public static CallSite<Func<CallSite, object, string>> ConvertStringSite;
    }
}
