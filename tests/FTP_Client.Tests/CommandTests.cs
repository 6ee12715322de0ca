/*
 * End-to-end tests that run the built FTP_Client.exe under mono against the CollabStub process.
 * They check the lines the client prints, its exit code and the files that appear in the stub's
 * storage folder. StubFixture starts the stub once for this class with a random folder and a
 * client id and secret, and waits for the stub's first printed line so both listeners are up
 * before any test runs. When the class is done, the fixture kills the stub and deletes the folder.
 * The sign-in tests run a copy of the executable with one configuration setting rewritten.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FTP_Client.Tests
{
    // Starts the stand-in in stubs/CollabStub on a fresh storage folder for the tests of this class.
    public class StubFixture : IDisposable
    {
        /// <summary>
        /// A random name under the temp folder; the stub itself creates the directory from its
        /// first argument.
        /// </summary>
        public readonly string Storage = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Process stub;

        public StubFixture()
        {
            stub = Process.Start(new ProcessStartInfo("mono", CommandTests.Quote("CollabStub.exe", Storage, "ftp-client", "stub-secret"))
                { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = CommandTests.Here });
            // Blocks until the stub prints the line that follows host.Open, so neither endpoint is
            // called before it listens.
            stub.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            // Waiting for the exit lets the process end before its storage folder is deleted.
            stub.Kill();
            stub.WaitForExit();
            Directory.Delete(Storage, true);
        }
    }

    public class CommandTests : IClassFixture<StubFixture>
    {
        public static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string storage;

        public CommandTests(StubFixture stub)
        {
            storage = stub.Storage;
        }

        public static string Quote(params string[] args)
        {
            // Each argument is wrapped in double quotes, so a path with spaces such as "report
            // 1.txt" stays one argument.
            return string.Join(" ", args.Select(a => "\"" + a + "\""));
        }

        private static string[] Run(int expectedExitCode, string exe, params string[] args)
        {
            Process program = Process.Start(new ProcessStartInfo("mono", Quote(new[] { exe }.Concat(args).ToArray()))
                { UseShellExecute = false, RedirectStandardOutput = true });
            string output = program.StandardOutput.ReadToEnd();
            program.WaitForExit();
            // The program's output is the assertion message, so a wrong exit code shows what the
            // program printed.
            Assert.True(expectedExitCode == program.ExitCode, output);
            // Splits on the platform newline and drops empty lines, so each element is one printed
            // line.
            return output.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string[] Run(params string[] args)
        {
            return Run(0, Path.Combine(Here, "FTP_Client.exe"), args);
        }

        private static string NewFile(string name, int size)
        {
            // Each file gets its own random folder, so fixed names like "big.bin" or
            // "FTP_Client.exe" never collide between tests.
            string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, name);
            byte[] content = new byte[size];
            new Random().NextBytes(content);
            File.WriteAllBytes(path, content);
            return path;
        }

        [Fact]
        public void TestCreatesAFileOnTheService()
        {
            string[] output = Run("test");

            // The test command prints the path the stub created, which must lie inside this
            // fixture's storage folder.
            Assert.StartsWith(storage, output.Single());
            Assert.True(File.Exists(output.Single()));
        }

        [Fact]
        public void ExistsAnswersForTheStrippedName()
        {
            Directory.CreateDirectory(Path.Combine(storage, "g-exists"));
            File.WriteAllText(Path.Combine(storage, "g-exists", "a_b.txt"), "stored");

            // "a b.txt" must reach the stub as "a_b.txt"; the test expects StripSpecialChars to
            // turn the space into an underscore.
            Assert.Equal(new[] { "True" }, Run("exists", "g-exists", "a b.txt"));
            Assert.Equal(new[] { "False" }, Run("exists", "g-exists", "other.txt"));
        }

        [Fact]
        public void UploadStoresTheFileAndAnswersItsUrl()
        {
            string path = NewFile("report 1.txt", 1000);

            string[] output = Run("upload", "g-upload", path);

            string stored = Path.Combine(storage, "g-upload", "report_1.txt");
            // A plain upload prints the status and then the file: URL of the stored path.
            Assert.Equal(new[] { "SUCCESS", new Uri(stored).AbsoluteUri }, output);
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(stored));
        }

        [Fact]
        public void UploadWithProgressSendsChunksThatReassembleExactly()
        {
            string path = NewFile("big.bin", 100000);

            string[] output = Run("upload-progress", "g-progress", path);

            string stored = Path.Combine(storage, "g-progress", "big.bin");
            // 100000 bytes in 32768-byte pieces take four calls that end at 32768, 65536, 98304
            // and 100000 bytes, giving these four percentages.
            Assert.Equal(new[] { "32%", "65%", "98%", "100%", "SUCCESS", new Uri(stored).AbsoluteUri }, output);
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(stored));
        }

        [Theory]
        [InlineData("AuthURL", "http://127.0.0.1:8734/fss/as/unknown", "Sign-in failed: The remote server returned an error: (401) Unauthorized.")]
        [InlineData("SentryInfo", "not-a-ciphertext", "Sign-in failed: ERROR")]
        public void ARefusedSignInStopsTheCommand(string setting, string value, string expected)
        {
            // The zero-byte file only provides a fresh folder and path; the copy overwrites it, so
            // the rewritten .config beside it is the one the copy reads.
            string exe = NewFile("FTP_Client.exe", 0);
            File.Copy(Path.Combine(Here, "FTP_Client.exe"), exe, true);
            string config = File.ReadAllText(Path.Combine(Here, "FTP_Client.exe.config"));
            // Keeps everything up to the <value> tag of the named setting through ${1} and
            // replaces only the text inside that element.
            File.WriteAllText(exe + ".config", Regex.Replace(config, "(name=\"" + setting + "\"[^>]*>\\s*<value>)[^<]*", "${1}" + value));
            // Counting the stub's test-* files before and after shows that a refused sign-in never
            // reaches TestCreateFile.
            int created = Directory.GetFiles(storage, "test-*").Length;

            Assert.Equal(new[] { expected }, Run(1, exe, "test"));
            Assert.Equal(created, Directory.GetFiles(storage, "test-*").Length);
        }

        [Fact]
        public void AFailedCallPrintsItsMessage()
        {
            string missing = Path.Combine(Here, "no-such-file");

            // File.ReadAllBytes throws for the missing path, and Main prints only the exception's
            // message and exits with 1.
            Assert.Equal(new[] { "Could not find file \"" + missing + "\"" }, Run(1, Path.Combine(Here, "FTP_Client.exe"), "upload", "g", missing));
        }
    }
}
