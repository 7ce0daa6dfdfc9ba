/*
 * These tests cover sign-in against the cloud URL from the shipped settings, and decryption of
 * values made with the README's openssl command. Encrypt runs that README line in bash, so the
 * decryption test fails if the command and EncryptHelper's key or IV drift apart.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using DispenseAlpacaWindowsService.Controller;
using DispenseAlpacaWindowsService.Helper;
using DispenseAlpacaWindowsService.Interfaces;
using DispenseAlpacaWindowsService.Models;
using Newtonsoft.Json;
using Xunit;

namespace DispenseAlpacaWindowsService.Tests
{
    public class SignInTests
    {
        private static WebApiConfig Cloud(string password) => new WebApiConfig
        {
            URL = ProgramRun.Setting("ApiURL"),
            UserName = ProgramRun.Setting("UserName"),
            Password = password,
        };

        [Fact]
        public void RefusedSignIn_GivesNoToken()
        {
            // The wrong password is encrypted the same way as a stored one, so the sign-in reaches
            // the cloud and is refused there.
            var login = new LoginController(new TokenProvider(Cloud(EncryptHelperTests.Encrypt("not-the-password"))));
            Assert.Null(login.Login());
        }

        [Fact]
        public void GetConfigFromCloud_SignsInAgainAfter401()
        {
            var cloud = Cloud(ProgramRun.Setting("PassWord"));
            // The wrapper first gives out a token that the cloud rejects. GetConfigFromCloud must
            // then call RefreshToken exactly once and retry, which is why Refreshes is expected to
            // be 1.
            var tokens = new ExpiredTokenProvider(new TokenProvider(cloud));
            var config = new AlnoVioCloudHelper(tokens).GetConfigFromCloud(cloud, cloud.URL + "/sqs/api/pharconfigsqs");
            Assert.Equal(1, tokens.Refreshes);
            Assert.False(string.IsNullOrEmpty(JsonConvert.DeserializeObject<OIPharmacyConfigDTO>(config).PharmacyGuid));
        }

        /// <summary>Hands out a token the cloud no longer takes, until asked to refresh.</summary>
        private class ExpiredTokenProvider : ITokenProvider
        {
            private readonly ITokenProvider signIn;
            public int Refreshes;
            public ExpiredTokenProvider(ITokenProvider signIn) => this.signIn = signIn;
            public Token GetToken() => new Token { token = "expired" };
            public Token RefreshToken() { Refreshes++; return signIn.RefreshToken(); }
            /// <summary>
            /// Reporting the token as valid stops the helper from refreshing before its first
            /// request.
            /// </summary>
            public bool IsTokenValid() => true;
        }
    }

    public class EncryptHelperTests
    {
        /// <summary>Encrypts with the README's openssl command.</summary>
        public static string Encrypt(string plain)
        {
            // Single requires exactly one matching README line and throws on none or several.
            var command = File.ReadAllLines(Path.Combine(ProgramRun.Root, "README.md")).Single(line => line.Contains("| openssl enc"));
            var start = new ProcessStartInfo("bash") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            using (var bash = Process.Start(start))
            {
                bash.StandardInput.WriteLine(command.Replace("'plain value'", "'" + plain + "'"));
                // Closing stdin lets bash end after the single command.
                bash.StandardInput.Close();
                // Output is read before WaitForExit so that a full pipe cannot block bash.
                var encrypted = bash.StandardOutput.ReadToEnd();
                bash.WaitForExit();
                return encrypted;
            }
        }

        [Fact]
        public void DecryptString_ReadsValueMadeWithReadmeCommand()
        {
            // The non-ASCII characters check that text survives the UTF-8 round trip.
            Assert.Equal("Pharmacy sync, Ünïcode & 2026", EncryptHelper.DecryptString(Encrypt("Pharmacy sync, Ünïcode & 2026")));
        }
    }
}
