/*
 * These tests exercise a file wrapper that lets one holder at a time work on a path. A reader task
 * and a writer task share one temporary file, and the test checks that they never interleave. The
 * other tests check that a second Open blocks until the first holder closes, that Read returns
 * requested-size blocks, then a shorter remainder, then nothing, and that Open rejects a folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace MT2_Q3
{
    // one class, so that the tests that capture the console run one at a time
    public class TestTSFTests
    {
        //----< reader and writer take the file in turn, as Main runs them >--

        [Fact]
        public void ReaderAndWriterTakeTheFileInTurn()
        {
            string file = Path.GetTempFileName();
            string before = "Hello CSE681 World, this was here before";
            File.WriteAllText(file, before);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // The console is captured so the order of " Writing " and "  Read " lines shows which
            // task held the file first; the finally block restores it even when a task throws.
            Console.SetOut(output);
            try
            {
                TestTSF tc = new TestTSF(file);
                Task t1 = Task.Run(() => tc.ThreadReadProc());
                Task t2 = Task.Run(() => tc.ThreadWriteProc());
                Task.WaitAll(t1, t2);
            }
            finally
            {
                Console.SetOut(console);
            }
            // The phrase is 21 characters, so the writer is expected to leave 50 × 21 = 1050
            // characters.
            string written = string.Concat(Enumerable.Repeat("Goodbye CSE681 World ", 50));
            Assert.Equal(written, File.ReadAllText(file));
            File.Delete(file);

            string[] lines = output.ToString().Split('\n');
            int[] writes = Enumerable.Range(0, lines.Length).Where(i => lines[i].StartsWith(" Writing ")).ToArray();
            int[] reads = Enumerable.Range(0, lines.Length).Where(i => lines[i].StartsWith("  Read ")).ToArray();
            Assert.Equal(50, writes.Length);
            // Every read line must come before the first write or after the last, so the tasks
            // never overlap.
            bool readFirst = reads.All(i => i < writes.First());
            Assert.True(readFirst || reads.All(i => i > writes.Last()));
            string read = string.Concat(reads.Select(i => lines[i].Substring("  Read ".Length)));
            // For example, if all reads precede the writes, the concatenated reads must equal the
            // original text.
            Assert.Equal(readFirst ? before : written, read);
        }
        //----< Open waits until the holder closes the file >-----------

        [Fact]
        public void OpenWaitsUntilTheHolderCloses()
        {
            string file = Path.GetTempFileName();
            ThreadSafeFile holder = new ThreadSafeFile();
            Assert.True(holder.Open(file));
            bool closed = false;
            // The flag is set before Close, so a true value after waiter.Open returns shows that
            // Open waited for the release.
            Task.Delay(500).ContinueWith(t => { closed = true; holder.Close(); });
            ThreadSafeFile waiter = new ThreadSafeFile();
            Assert.True(waiter.Open(file));
            Assert.True(closed);
            waiter.Close();
            File.Delete(file);
        }
        //----< Read gives full blocks, the remainder, then nothing >-----

        [Fact]
        public void ReadGivesBlockThenRemainderThenEmpty()
        {
            string file = Path.GetTempFileName();
            ThreadSafeFile tsf = new ThreadSafeFile();
            Assert.True(tsf.Open(file));
            tsf.Write(ThreadSafeFile.ToBlock("Goodbye"));
            tsf.Close();
            Assert.True(tsf.Open(file));
            // "Goodbye" is 7 characters: Read(4) gives "Good", the next call gives the 3-character
            // remainder "bye", and the third call gives an empty result.
            Assert.Equal("Good", ThreadSafeFile.ToString(tsf.Read(4)));
            Assert.Equal("bye", ThreadSafeFile.ToString(tsf.Read(4)));
            Assert.Empty(tsf.Read(4));
            tsf.Close();
            File.Delete(file);
        }
        //----< Open gives up on a path it can never open >----------------

        [Fact]
        public void OpenGivesUpOnAFolder()
        {
            // The temp path is a directory, so Open is expected to return false rather than keep
            // waiting.
            Assert.False(new ThreadSafeFile().Open(Path.GetTempPath()));
        }
    }
}
