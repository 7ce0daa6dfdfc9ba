using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using DispenseAlpacaWindowsService.SQSMessage;
using Xunit;

// The program tests share the stand-ins' queue, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DispenseAlpacaWindowsService.Tests
{
    /// <summary>
    /// The built program in a folder of its own, with settings for one test, run under Mono as a
    /// user runs it (the stand-ins started by stubs/run) and stopped by Enter on its input.
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        // The test assembly's build folder, bin/<configuration>/net48; declared before Root, which uses it.
        private static readonly DirectoryInfo Output = new DirectoryInfo(Path.GetDirectoryName(new Uri(typeof(ProgramRun).Assembly.CodeBase).LocalPath));
        public static readonly string Root = FindRoot();
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "alpaca-test-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;

        /// <param name="blistersFolder">AlpacaBlistersOriginalFolder; null leaves the file-transfer check idle.</param>
        public ProgramRun(string blistersFolder = null)
        {
            Directory.CreateDirectory(Folder);
            foreach (var file in Directory.GetFiles(Path.Combine(Root, "src", "bin", Output.Parent.Name, "net48")))
            {
                if (Path.GetFileName(file) != "alnovio-cloud-config.xml")
                {
                    File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
                }
            }
            var settingsPath = Path.Combine(Folder, "DispenseAlpacaWindowsService.exe.config");
            var settings = new XmlDocument();
            settings.Load(settingsPath);
            Set(settings, "Upload_Interval", "1000");
            Set(settings, "CheckFileTransferInterval", blistersFolder == null ? "600000" : "1000");
            Set(settings, "AlpacaBlistersOriginalFolder", blistersFolder ?? "");
            settings.Save(settingsPath);

            process = Process.Start(new ProcessStartInfo("mono", "DispenseAlpacaWindowsService.exe")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            process.OutputDataReceived += (sender, e) => { };
            process.BeginOutputReadLine();
        }

        /// <summary>A value of the shipped src/App.config.</summary>
        public static string Setting(string key)
        {
            var settings = new XmlDocument();
            settings.Load(Path.Combine(Root, "src", "App.config"));
            return settings.SelectSingleNode($"//appSettings/add[@key='{key}']").Attributes["value"].Value;
        }

        /// <summary>Puts a command on the queue that the program polls, as the cloud does.</summary>
        public static void Send(string command)
        {
            new Messenger(new SQSConfig
            {
                AccessKeyID = "stand-in",
                SecretAccessKey = "stand-in",
                AWSSQSQueue = "alpaca-commands",
                AWSSQSOwnerAccountId = "123456789012",
            }).SendMessage(command);
        }

        /// <summary>Waits until the logger's file holds the text and returns the file.</summary>
        public string WaitForLog(string logger, string text, int seconds = 60)
        {
            var path = Path.Combine(Folder, "logs", logger + ".log");
            var log = "";
            for (var waited = 0; waited < seconds * 5; waited++)
            {
                if (File.Exists(path))
                {
                    using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        log = reader.ReadToEnd();
                    }
                    if (log.Contains(text))
                    {
                        return log;
                    }
                }
                Thread.Sleep(200);
            }
            throw new Xunit.Sdk.XunitException($"{logger}.log has no \"{text}\":\n{log}");
        }

        /// <summary>Presses Enter; true when the program has ended.</summary>
        public bool Stop()
        {
            process.StandardInput.WriteLine();
            return process.WaitForExit(30000);
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
            Directory.Delete(Folder, true);
        }

        private static void Set(XmlDocument settings, string key, string value)
        {
            settings.SelectSingleNode($"//appSettings/add[@key='{key}']").Attributes["value"].Value = value;
        }

        private static string FindRoot()
        {
            var folder = Output;
            while (!File.Exists(Path.Combine(folder.FullName, "DispenseAlpacaWindowsService.slnx")))
            {
                folder = folder.Parent;
            }
            return folder.FullName;
        }
    }
}
