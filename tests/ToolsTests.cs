/*
 * Tests for the shared tool helpers: preferences, process running, build settings, file and folder
 * copying and deleting, PATH lookup, wave clip length and posting to a Slack webhook. Each test
 * gets its own temporary folder. Tests that change process-wide state (the PATH variable and the
 * webhook URL) rely on Dispose to put the original values back. Several tests read the shared
 * Log.Messages list, usually its last entry, to check what a helper reported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using Stubs.SlackWebhook;
using Tech.General;
using Tools.Common;
using Tools.CommonUniversal;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the fields below are captured fresh per test
    /// and Dispose runs after each one.
    /// </summary>
    public class ToolsTests : IDisposable
    {
        /// <summary>
        /// Unique per instance, so tests that write files never share a folder.
        /// </summary>
        private readonly string _temp = Directory.CreateTempSubdirectory("tools-tests-").FullName;
        /// <summary>
        /// Saved so Dispose can undo tests that prepend or append folders to PATH.
        /// </summary>
        private readonly string _path = Environment.GetEnvironmentVariable("PATH");
        private readonly string _webhookUrl = SlackHelper.WebhookUrl;

        public void Dispose()
        {
            // PATH and the webhook URL are process-wide, so a test that changed them would
            // otherwise affect every test that runs after it.
            Environment.SetEnvironmentVariable("PATH", _path);
            SlackHelper.WebhookUrl = _webhookUrl;
            foreach (var file in Directory.GetFiles(_temp, "*", SearchOption.AllDirectories))
            {
                // Some tests mark files read-only, so the flag is cleared on every file before the
                // recursive delete.
                File.SetAttributes(file, FileAttributes.Normal);
            }
            Directory.Delete(_temp, true);
        }

        /// <summary>
        /// Takes a path relative to the temp folder, creates any missing parent folders, writes the
        /// text and returns the full path.
        /// </summary>
        private string Write(string relativePath, string text = "x")
        {
            var path = Path.Combine(_temp, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick an unused port. The listener is stopped again so the caller
            // can bind it, or use it as a port that nothing answers on.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void PreferencesSaveAndLoadBackFromTheFile()
        {
            // A GUID in the name keeps this run's preferences file apart from any real one under
            // ApplicationData.
            var name = Path.Combine("tools-tests", "prefs-" + Guid.NewGuid() + ".txt");
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), name);
            try
            {
                Preferences.Load(name);
                // The assertion below expects each setter to rewrite the file with one key|value
                // line per value set, in setting order, and a null to be stored as an empty value.
                ToolPreferenceValues.LocalFileServerFolder = "/srv/files";
                ToolPreferenceValues.QrCodeUsesExternalIp = true;
                ToolPreferenceValues.IosProjectBuilderLocation = null;
                Assert.Equal(new[] { "local_file_server_folder|/srv/files", "qr_code_uses_external_ip|True", "ios_project_builder_location|" },
                    File.ReadAllLines(file));

                // "broken|a|b" has more than one separator and is expected to be dropped.
                // "count|12" feeds the integer and boolean getters.
                File.WriteAllLines(file, new[] { "local_file_server_folder|/mnt/other", "unity_build_folder|/builds", "broken|a|b", "count|12" });
                Preferences.Load(name);

                Assert.Equal("/mnt/other", ToolPreferenceValues.LocalFileServerFolder);
                Assert.Equal("/builds", ToolPreferenceValues.UnityBuildFolder);
                // Not in the rewritten file, yet still expected to read true after the reload.
                Assert.True(ToolPreferenceValues.QrCodeUsesExternalIp);
                Assert.Equal("", ToolPreferenceValues.IosProjectBuilderLocation);
                Assert.False(Preferences.HasKey("broken"));
                Assert.Equal(12, Preferences.GetInt("count"));
                Assert.Equal(5, Preferences.GetInt("missing", 5));
                Assert.Throws<FormatException>(() => Preferences.GetBool("count"));
                // An unset value of this kind is expected to come back empty and to log an error
                // naming the setting.
                Assert.Equal("", ToolPreferenceValues.TorvoTecWorkspacesLocation);
                Assert.Equal("Error: Please Set TorvoTecWorkspacesLocation to a valid value", Log.Messages.Last());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ProcessRunnerPassesOutputLinesAndExitCode()
        {
            var output = new List<string>();
            var errors = new List<string>();
            // The shell prints two lines to stdout and two to stderr. It then closes both streams,
            // stays alive for another 0.2 s and exits with code 3.
            var runner = ProcessRunner.Run("sh", "-c \"echo one; echo two; echo 'a warning' >&2; echo oops >&2; exec >&- 2>&-; sleep 0.2; exit 3\"", false);
            // The handlers lock their lists because List is not thread-safe for concurrent adds.
            // All handlers are attached before Start is called.
            runner.OnLog += line => { lock (output) output.Add(line); };
            runner.OnError += line => { lock (errors) errors.Add(line); };
            var deleted = new ManualResetEventSlim();
            runner.Deleted += t => deleted.Set();

            runner.Start();

            // Waits up to 10 s for Deleted. WaitForExit then makes sure the exit code can be read.
            Assert.True(deleted.Wait(10000));
            runner.Process.WaitForExit();
            Assert.Equal(3, runner.ExitCode);
            // The stderr line containing "a warning" is expected on the log channel, next to the
            // two stdout lines, and not among the errors.
            Assert.Equal(new[] { "one", "two" }, output.Where(l => l != "a warning"));
            Assert.Contains("a warning", output);
            Assert.Equal(new[] { "oops" }, errors);
        }

        [Fact]
        public void ProcessRunnerErrorPaths()
        {
            var runner = ProcessRunner.Run("sleep", "10");
            // While sleep is still running, ExitCode throws. After Delete it reports -1, and the
            // process is expected to end within 5 s.
            Assert.Throws<InvalidOperationException>(() => runner.ExitCode);
            runner.Delete();
            Assert.Equal(-1, runner.ExitCode);
            Assert.True(runner.Process.WaitForExit(5000));

            // Process.Start throws Win32Exception for an executable it cannot find. The runner is
            // expected to log the command first.
            Assert.Throws<Win32Exception>(() => ProcessRunner.Run("no-such-command-for-tests", ""));
            Assert.Contains("Error: Error running process: no-such-command-for-tests with args: ", Log.Messages);
        }

        [Fact]
        public void XCodeBuildSettingsPickTheProfile()
        {
            // The boolean picks the provisioning profile: true gives the Classroom profile and
            // false the Game_World one. The signing identity joins certificate, key and password
            // with colons.
            var classroom = XCodeBuildSettings.GetSettings("pw", true);
            Assert.Equal("distribution_cert.cer:distribution_key.key:pw", classroom.SigningIdentity);
            Assert.Equal("Classroom_Ad_Hoc_Distribution.mobileprovision", classroom.ProvisioningProfileName);
            Assert.Equal("Game_World_Ad_Hoc_Distribution.mobileprovision", XCodeBuildSettings.GetSettings("pw", false).ProvisioningProfileName);
        }

        [Fact]
        public void DirectoryCopyFiltersFilesAndWalksSubfolders()
        {
            var source = Path.Combine(_temp, "source");
            Write("source/a.txt");
            Write("source/b.log");
            // The nested file is made read-only to check that removeReadOnly clears the flag on
            // the copy.
            File.SetAttributes(Write("source/sub/deeper/c.txt", "c"), FileAttributes.ReadOnly);
            var target = Path.Combine(_temp, "target");

            // Recursive with a *.txt filter, so b.log is skipped and the folders down to
            // sub/deeper are recreated.
            FileHelper.DirectoryCopy(source, target, true, "*.txt", removeReadOnly: true);

            Assert.Equal(new[] { "a.txt", "sub/deeper/c.txt" },
                Directory.GetFiles(target, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(target, f)).OrderBy(f => f));
            Assert.Equal("c", File.ReadAllText(Path.Combine(target, "sub/deeper/c.txt")));
            Assert.False(new FileInfo(Path.Combine(target, "sub/deeper/c.txt")).IsReadOnly);

            var flat = Path.Combine(_temp, "flat");
            // Without recursion or a pattern, only the two top-level files are copied, whatever
            // their extension.
            FileHelper.DirectoryCopy(source, flat, false);
            Assert.Equal(new[] { "a.txt", "b.log" }, Directory.GetFileSystemEntries(flat).Select(Path.GetFileName).OrderBy(f => f));
            Assert.True(new FileInfo(Path.Combine(target, "a.txt")).Exists);
            // A missing source folder throws, even though the target already exists.
            Assert.Throws<DirectoryNotFoundException>(() => FileHelper.DirectoryCopy(Path.Combine(_temp, "missing"), target, true));
        }

        [Fact]
        public void DirectoryDeleteInProcessEmptiesTheFolder()
        {
            Write("folder/a.txt");
            Write("folder/sub/b.txt");
            var folder = Path.Combine(_temp, "folder");

            // Only the contents go. The folder itself stays, and a missing folder is ignored
            // without an exception.
            FileHelper.DirectoryDeleteInProcess(folder);
            FileHelper.DirectoryDeleteInProcess(Path.Combine(_temp, "missing"));

            Assert.True(Directory.Exists(folder));
            Assert.Empty(Directory.GetFileSystemEntries(folder));
        }

        [Fact]
        public void DirectoryDeleteRemovesTheWholeTree()
        {
            // The robocopy stand-in is copied beside the tests.
            Environment.SetEnvironmentVariable("PATH", AppContext.BaseDirectory + Path.PathSeparator + _path);
            // A read-only file two levels down checks that the whole tree is still removed.
            Write("doomed/a.txt");
            File.SetAttributes(Write("doomed/sub/deeper/b.txt"), FileAttributes.ReadOnly);
            var doomed = Path.Combine(_temp, "doomed");

            FileHelper.DirectoryDelete(doomed);
            // Deleting a folder that does not exist is expected not to throw.
            FileHelper.DirectoryDelete(Path.Combine(_temp, "missing"));

            Assert.False(Directory.Exists(doomed));
        }

        [Fact]
        public void GetFullPathSearchesEveryFolderOnPath()
        {
            var tool = Write("bin/tool-for-tests");
            // The tool folder is appended after the existing entries, so the lookup has to search
            // past every earlier folder on PATH.
            Environment.SetEnvironmentVariable("PATH", _path + Path.PathSeparator + Path.Combine(_temp, "bin"));

            Assert.Equal(tool, FileHelper.GetFullPath("tool-for-tests"));
            Assert.True(FileHelper.ExistsOnPath("tool-for-tests"));
            Assert.Null(FileHelper.GetFullPath("missing-tool-for-tests"));
            Assert.False(FileHelper.ExistsOnPath("missing-tool-for-tests"));
        }

        [Fact]
        public void AudioHelperReadsTheLengthOfAWaveClip()
        {
            var clip = Path.Combine(_temp, "clip.wav");
            // 12000 mono 16-bit samples at 8000 Hz last 12000 / 8000 = 1.5 s, which is the 1500
            // asserted below.
            const int sampleRate = 8000, samples = 12000;
            using (var writer = new BinaryWriter(File.Create(clip)))
            {
                writer.Write("RIFF".ToCharArray());
                // The RIFF size counts everything after its own 8-byte header: 36 header bytes
                // plus 24000 data bytes.
                writer.Write(36 + samples * 2);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                // PCM format, one channel.
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(sampleRate);
                // Byte rate is 8000 samples × 2 bytes = 16000 per second. Block align is 2 bytes,
                // and there are 16 bits per sample.
                writer.Write(sampleRate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write("data".ToCharArray());
                writer.Write(samples * 2);
                // The samples are silence. Only the declared sizes and rates matter for the
                // length.
                writer.Write(new byte[samples * 2]);
            }

            Assert.Equal(1500, AudioHelper.GetDurationForAudioClip(clip).Value);
            // A missing file and a file that is not a wave both give 0 and do not throw.
            Assert.Equal(0, AudioHelper.GetDurationForAudioClip(Path.Combine(_temp, "missing.wav")).Value);
            Assert.Equal(0, AudioHelper.GetDurationForAudioClip(Write("not.wav", "plain text, not a wave")).Value);
        }

        [Fact]
        public void SlackHelperPostsMessagesToTheWebhook()
        {
            using (var receiver = new WebhookReceiver(FreePort()))
            {
                SlackHelper.WebhookUrl = receiver.Url;
                // The string overload is expected to post channel, text and mrkdwn "true". The
                // receiver records request bodies in arrival order.
                SlackHelper.PostMessage("some text", "#builds");
                SlackHelper.PostMessage(new SlackMessage
                {
                    channel = "#art",
                    attachments = new[] { new SlackMessageAttachment { title = "Shot", text = "new build", image_url = "http://127.0.0.1/shot.png" } }
                });

                var text = JObject.Parse(receiver.Received[0]);
                Assert.Equal("#builds", (string)text["channel"]);
                Assert.Equal("some text", (string)text["text"]);
                Assert.Equal("true", (string)text["mrkdwn"]);
                var attachment = JObject.Parse(receiver.Received[1])["attachments"][0];
                Assert.Equal("Shot", (string)attachment["title"]);
                Assert.Equal("new build", (string)attachment["text"]);
                Assert.Equal("http://127.0.0.1/shot.png", (string)attachment["image_url"]);
                // The log is expected to record the webhook's reply at debug level.
                Assert.Equal("Debug: Response: ok", Log.Messages.Last());
            }
        }

        [Fact]
        public void SlackHelperLogsWhatItCannotPost()
        {
            // Nothing listens on this port, so the post fails to connect and is logged as a
            // warning instead of throwing.
            SlackHelper.WebhookUrl = "http://127.0.0.1:" + FreePort() + "/";
            SlackHelper.PostMessage("lost", "#builds");
            Assert.StartsWith("Warning: couldn't post slack message: ", Log.Messages.Last());

            // A file URL fails on a different path, and the logged warning ends with the text that
            // was lost.
            SlackHelper.WebhookUrl = "file:///tmp/not-a-webhook";
            SlackHelper.PostMessage("also lost", "#builds");
            Assert.StartsWith("Warning: Error posting message to slack: ", Log.Messages.Last());
            Assert.EndsWith("text was: also lost", Log.Messages.Last());
            // A message with no channel set is expected to throw NullReferenceException rather
            // than be logged.
            Assert.Throws<NullReferenceException>(() => SlackHelper.PostMessage(new SlackMessage { text = "thrown" }));
        }
    }
}
