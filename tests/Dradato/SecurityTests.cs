/*
 * Checks AssetScrambler and ThreadedDecryptor on files written into the workspace. scrambled
 * writes a sample and scrambles it in place with a 16-byte key. unscramble must return the exact
 * original bytes from a path or a stream, and checkHeader tells scrambled files from others.
 * ThreadedDecryptor runs inside a small MonoBehaviour that starts it in Start and polls it each
 * frame, and failures are found by scanning the log files under DATA/logs.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Dradato.Unity.Security;
using UnityEngine;
using Xunit;
using ZenmeTra.Logging;

namespace Tests.Dradato
{
    public class SecurityTests
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("0123456789abcdef");
        /// <summary>
        /// The sample mixes CRLF and LF endings, a NUL and U+00FF, which UTF-8 writes as two bytes;
        /// the byte-exact comparisons fail if any of these is altered.
        /// </summary>
        private static readonly byte[] Original = Encoding.UTF8.GetBytes("first line, scrambled\r\nsecond line\nthird\0\xff");

        public SecurityTests()
        {
            Engine.Reset();
            Workspace.Reset();
        }

        private static string scrambled(string path, byte[] content)
        {
            File.WriteAllBytes(path, content);
            // scramble rewrites the file at path itself, so the same path then holds the scrambled
            // input the tests read back.
            AssetScrambler.scramble(path, Key);
            return path;
        }

        private static bool logged(string text)
        {
            // True if any file in DATA/logs contains the text; each log file is read whole.
            return Directory.GetFiles("DATA/logs").Any(f => File.ReadAllText(f).Contains(text));
        }

        // Drives the decryptor as a Unity component would: started in Start, polled every frame.
        private class DecryptorHost : MonoBehaviour
        {
            public string file;
            public byte[] key;
            public bool done;
            public MemoryStream result;
            private ThreadedDecryptor job;

            private void Start() { job = new ThreadedDecryptor(file, key, null); job.Start(); }

            private void Update()
            {
                // Update returns true once the job has finished. done makes the result get read
                // only once, and result is whatever getMemoryStream returns, which is null after a
                // failure as the last test shows.
                if (!done && job.Update()) { done = true; result = job.getMemoryStream(); }
            }
        }

        private static DecryptorHost decrypt(string file, byte[] key)
        {
            DecryptorHost host = new GameObject("decryptor").AddComponent<DecryptorHost>();
            host.file = file;
            host.key = key;
            // At most 5000 frames, each with at least 1 ms of sleep, give the thread several
            // seconds. The loop stops as soon as the host reports done, and no exception may have
            // reached the engine.
            for (int frame = 0; frame < 5000 && !host.done; frame++) { Engine.RunFrames(1); Thread.Sleep(1); }
            Assert.True(host.done);
            Assert.Empty(Engine.Exceptions);
            return host;
        }

        [Fact]
        public void ScrambledAssetUnscramblesFromFileAndMemory()
        {
            string path = scrambled("asset.bin", Original);
            Assert.NotEqual(Original, File.ReadAllBytes(path));
            Assert.True(AssetScrambler.checkHeader(path));
            // Both overloads, one from the path and one from a stream over the scrambled bytes,
            // give back the original.
            Assert.Equal(Original, AssetScrambler.unscramble(path, Key).ToArray());
            Assert.Equal(Original, AssetScrambler.unscramble(new MemoryStream(File.ReadAllBytes(path)), Key).ToArray());
        }

        [Fact]
        public void ThreadedDecryptorUnscramblesOnItsThreadWhilePolled()
        {
            MemoryStream result = decrypt(scrambled("asset.bin", Original), Key).result;
            // The stream comes back rewound to position 0, ready to read.
            Assert.Equal(0, result.Position);
            Assert.Equal(Original, result.ToArray());
        }

        [Fact]
        public void SingleLineAndEmptyAssetsRoundTrip()
        {
            foreach (string content in new[] { "one line", "" })
            {
                byte[] bytes = Encoding.UTF8.GetBytes(content);
                // Content without a line break and empty content must round-trip too; empty
                // content gives an empty array.
                Assert.Equal(bytes, AssetScrambler.unscramble(scrambled("asset.bin", bytes), Key).ToArray());
            }
        }

        [Fact]
        public void AFileWithoutTheHeaderIsRefused()
        {
            File.WriteAllText("short.txt", "plain");
            // A file too short for the header fails checkHeader, and so does one that opens with
            // other bytes followed by text. unscramble on such a file returns an empty stream and
            // logs the wrong-header message.
            Assert.False(AssetScrambler.checkHeader("short.txt"));
            File.WriteAllText("plain.txt", "\u0005CRY7X and more plain text after it");
            Assert.False(AssetScrambler.checkHeader("plain.txt"));
            Assert.Equal(0, AssetScrambler.unscramble("plain.txt", Key).Length);
            Assert.True(logged("Unscramble - Wrong Header"));
        }

        [Fact]
        public void DecryptorWithAWrongKeyOrMissingFileEndsWithoutResult()
        {
            string path = scrambled("asset.bin", Original);
            // A wrong key and a missing file both let the job finish, but with no stream; the
            // wrong key also leaves a ThreadedDecryptor line in the log.
            Assert.Null(decrypt(path, Encoding.ASCII.GetBytes("fedcba9876543210")).result);
            Assert.True(logged("ThreadedDecryptor: "));
            Assert.Null(decrypt("missing.bin", Key).result);
        }
    }
}
