/*
 * Each test starts the built program through ProgramRun, waits for given text to appear in one of
 * its log files, and then checks what the program changed outside itself: files in the export
 * folder, objects in the S3 bucket, or file-transfer records held by the cloud. Commands reach the
 * program as JSON on the queue through ProgramRun.Send, with a Target, a Cmd and an optional
 * Payload of key-value pairs. The waits are ordered to match the program's startup, so a command
 * is sent only after the log shows the queue is being polled.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using DispenseAlpacaWindowsService.Helper;
using DispenseAlpacaWindowsService.Models;
using Ionic.Zip;
using Newtonsoft.Json;
using Xunit;

namespace DispenseAlpacaWindowsService.Tests
{
    /// <summary>One test a job, through the running program and the stand-ins.</summary>
    public class JobTests
    {
        [Fact]
        public void Start_SignsInFetchesPharmacyConfigAndPollsQueue()
        {
            using (var program = new ProgramRun())
            {
                // The three waits follow the startup order: sign-in first, then the pharmacy
                // config fetch, then queue polling.
                program.WaitForLog("AlnovioSync", "Login with Alnovio Cloud succeed!");
                program.WaitForLog("CymeVanSync", "Pharmacy config fetched succeed!");
                program.WaitForLog("CymeVanSync", "Waiting for new msg in SQS");
                // Stop presses Enter and returns false if the process has not exited within 30
                // seconds.
                Assert.True(program.Stop());
                // The log can still be read after exit, because the program folder is only deleted
                // in Dispose.
                program.WaitForLog("CymeVanSync", "All Task has been stopped");
            }
        }

        [Fact]
        public void AlpacaLoad_PutsJobFilesInExportFolderAndLogsOneOutcomeAJob()
        {
            // The export folder is read from the same pharmacy-config.json that the cloud serves,
            // so the test looks where the program writes.
            var exportFolder = JsonConvert.DeserializeObject<OIPharmacyConfigDTO>(
                File.ReadAllText(Path.Combine(ProgramRun.Root, "stubs", "cloud-data", "pharmacy-config.json"))).AlpacaFileExportFolder;
            // Leftover files from an earlier run are removed so that only this run's files are
            // compared at the end.
            if (Directory.Exists(exportFolder))
            {
                Directory.Delete(exportFolder, true);
            }
            // PJ-404 is expected to fail and the other two to succeed, as the asserts below check.
            var jobs = new[]
            {
                new AlpacaJob { Id = "PJ-1001", JobNumber = "1001", PatientFirstName = "Ann", PatientLastName = "Smith" },
                new AlpacaJob { Id = "PJ-404", JobNumber = "404" },
                new AlpacaJob { Id = "PJ-1002", JobNumber = "1002" },
            };
            using (var program = new ProgramRun())
            {
                program.WaitForLog("CymeVanSync", "Waiting for new msg in SQS");
                // The job list is serialized twice: it travels as one JSON string, the value of a
                // single JOBIDS pair inside the command.
                ProgramRun.Send(JsonConvert.SerializeObject(new
                {
                    Target = "alpaca",
                    Cmd = "load",
                    Payload = new[] { new KeyValuePair<string, string>("JOBIDS", JsonConvert.SerializeObject(jobs)) },
                }));

                // 1002 is the last job, so once it is logged all three outcomes are there, one
                // line each, in job order.
                var outcomes = program.WaitForLog("Alpaca", "Job Number: 1002").Split('\n').Where(line => line.Contains("Job Number:")).ToList();
                Assert.Equal(3, outcomes.Count);
                Assert.Contains("Job Number: 1001, Patient Name: Ann Smith", outcomes[0]);
                Assert.EndsWith("Is Success: True", outcomes[0].TrimEnd());
                Assert.EndsWith("Is Success: False", outcomes[1].TrimEnd());
                Assert.EndsWith("Is Success: True", outcomes[2].TrimEnd());
                // Substring drops the folder and its separator. Ordinal order puts "PJ-…" before
                // "labels" because 'P' sorts before 'l'. Only PJ-1002 gets a label, and PJ-404
                // leaves no file.
                Assert.Equal(new[] { "PJ-1001_blister.csv", "PJ-1002_blister.csv", Path.Combine("labels", "PJ-1002_label.txt") },
                    Directory.GetFiles(exportFolder, "*", SearchOption.AllDirectories).Select(file => file.Substring(exportFolder.Length + 1)).OrderBy(name => name, System.StringComparer.Ordinal));
            }
        }

        /// <summary>
        /// Only the first message, in exact lower case, is expected to upload; the other target and
        /// the differently cased command must add nothing.
        /// </summary>
        [Fact]
        public void UploadAlpacaLog_PutsZipOfLogsInBucket_AndOtherCommandsDoNothing()
        {
            var bucket = ProgramRun.Setting("AWSBucketName");
            var prefix = ProgramRun.Setting("AWSFolderNameLog") + "/cymeVanSync_";
            using (var s3 = new AmazonS3Client(new BasicAWSCredentials("stand-in", "stand-in"), RegionEndpoint.USEast1))
            using (var program = new ProgramRun())
            {
                // The count is taken before sending, so objects left by earlier runs do not affect
                // the +1 check.
                var before = s3.ListObjects(bucket, prefix).S3Objects.Count;
                program.WaitForLog("CymeVanSync", "Waiting for new msg in SQS");
                ProgramRun.Send("{\"Target\":\"alpaca\",\"Cmd\":\"upload_alpaca_log\"}");
                ProgramRun.Send("{\"Target\":\"programinfo\",\"Cmd\":\"load\"}");
                ProgramRun.Send("{\"Target\":\"ProgramInfo\",\"Cmd\":\"Upload_Alpaca_Log\"}");
                // Each wait scans the whole log, so all three messages are logged before the
                // bucket is listed, whatever order the waits run in.
                program.WaitForLog("CymeVanSync", "\"Cmd\":\"Upload_Alpaca_Log\"");
                program.WaitForLog("CymeVanSync", "\"Cmd\":\"load\"");
                program.WaitForLog("CymeVanSync", "\"Target\":\"alpaca\",\"Cmd\":\"upload_alpaca_log\"");

                var uploaded = s3.ListObjects(bucket, prefix).S3Objects;
                Assert.Equal(before + 1, uploaded.Count);
                // The newest object by LastModified is taken as the one this run uploaded.
                var key = uploaded.OrderBy(o => o.LastModified).Last().Key;
                // The uploaded object must carry no grant to the global all-users group.
                Assert.DoesNotContain(s3.GetACL(new GetACLRequest { BucketName = bucket, Key = key }).AccessControlList.Grants,
                    grant => grant.Grantee.URI == "http://acs.amazonaws.com/groups/global/AllUsers");
                using (var zipped = new MemoryStream())
                {
                    s3.GetObject(bucket, key).ResponseStream.CopyTo(zipped);
                    zipped.Position = 0;
                    Assert.Contains("CymeVanSync.log", ZipFile.Read(zipped).EntryFileNames);
                }
                // No zip may be left behind in the program folder after the upload.
                Assert.Empty(Directory.GetFiles(program.Folder, "*.zip"));
            }
        }

        [Fact]
        public void FileTransferCheck_ReportsSuccessfulWhenCsvIsThere_AndFailedWhenNot()
        {
            // Only PJ-1001's csv exists in this folder, so PJ-1002 is missing.
            var blisters = Path.Combine(Path.GetTempPath(), "alpaca-blisters-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(blisters);
            File.WriteAllText(Path.Combine(blisters, "PJ-1001_blister.csv"), "1001");
            var cloud = new WebApiConfig { URL = ProgramRun.Setting("ApiURL"), UserName = ProgramRun.Setting("UserName"), Password = ProgramRun.Setting("PassWord") };
            var cloudHelper = new AlnoVioCloudHelper(new TokenProvider(cloud));
            // PJ-0999's record is captured before the program starts, so its LastUpdateDate can be
            // compared afterwards.
            var unchanged = cloudHelper.GetFileTransfer(cloud).Single(t => t.FileName == "PJ-0999_blister");
            using (var program = new ProgramRun(blisters))
            {
                List<FileTransferResponse> open = null;
                // The loop polls once a second, up to 60 times, until PJ-1001 leaves the open
                // list; starting from null forces at least one fetch.
                for (var waited = 0; waited < 60 && (open == null || open.Any(t => t.FileName == "PJ-1001_blister")); waited++)
                {
                    Thread.Sleep(1000);
                    open = cloudHelper.GetFileTransfer(cloud).ToList();
                }
                // A successful transfer drops out of the list of open transfers.
                Assert.DoesNotContain(open, t => t.FileName == "PJ-1001_blister");
                Assert.Equal(FileTransferStatus.Failed, open.Single(t => t.FileName == "PJ-1002_blister").Status);
                // Already Failed and still missing: not sent again.
                Assert.Equal(unchanged.LastUpdateDate, open.Single(t => t.FileName == "PJ-0999_blister").LastUpdateDate);
            }
            // The folder is deleted only after the program has been disposed.
            Directory.Delete(blisters, true);
        }

        [Fact]
        public void FileTransferCheck_IsSkippedWithoutBlistersFolder()
        {
            // An empty string, unlike null, sets the check interval to one second, so the check
            // runs but finds no folder configured.
            using (var program = new ProgramRun(""))
            {
                var log = program.WaitForLog("AlnovioSync", "The Alpaca export folder was not configured");
                // The returned log is the file at the moment the message appeared, and it must
                // hold no update line.
                Assert.DoesNotContain("Updating file transfer", log);
            }
        }
    }
}
