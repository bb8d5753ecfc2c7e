/*
 *  Requirements:
 *  - Create ThreadSafeFile Class as a wrapper over C# file operations
 *  - Locks the Block that opens the file till it opens
 *  - Locks the Block that reads a file
 *  - Locks the Block that writes a file
 *  
 *  Guarantees the file access is atomic.
 *  In case of 2 threads opening,File operation will read/write whichever gets executed first.
 *    
*/


using System;

namespace MT2_Q3

{
    /// <summary>
    /// Drives one reader and one writer against the same file, each through its own ThreadSafeFile.
    /// </summary>
    public class TestTSF
    {
        private string file_ = "";  // name of file that test processes are accessing

        //----< constructor takes name of the file >---------------------

        public TestTSF(string file)
        {
            file_ = file;
        }
        //----< procedure that 2 test threads run >----------------------

        public void ThreadReadProc()
        {
            // Each thread has its own instance, so the two never share a lock. The exclusive open
            // in Open keeps them apart, and whichever thread opens second waits until the first
            // closes.
            ThreadSafeFile tsf = new ThreadSafeFile();
            bool openSuccess = tsf.Open(file_);
            if (!openSuccess)
            {
                Console.Write("\n\n  can't open {0}\n\n", file_);
                return;
            }
            byte[] block = new byte[19];
            while (true)
            {
                // Near the end this returns fewer than 19 bytes, and it returns an empty array
                // once the position reaches the end.
                block = tsf.Read(19);  // try to read until there  are none left
                if (block.Length == 0)
                    break;
                string temp = ThreadSafeFile.ToString(block);
                Console.Write("\n  Read {0}", temp);
                System.Threading.Thread.Sleep(100);
            }
            tsf.Close();
        }
        public void ThreadWriteProc()
        {
            ThreadSafeFile tsf = new ThreadSafeFile();
            bool openSuccess = tsf.Open(file_);
            if (!openSuccess)
            {
                Console.Write("\n\n  can't open {0}\n\n", file_);
                return;
            }
            // 50 writes of the 21-byte string put 1050 bytes at the start of the file, over
            // whatever was there.
            for (int i = 0; i < 50; ++i)
            {
                string temp = "Goodbye CSE681 World ";
                byte[] block = ThreadSafeFile.ToBlock(temp);
                tsf.Write(block);
                Console.Write("\n Writing {0}", temp);
                System.Threading.Thread.Sleep(51);
            }
            tsf.Close();
        }

        static void Main(string[] args)
        {
            string fileName = "../../Test.txt";
            TestTSF tc = new TestTSF(fileName);
            System.Threading.Tasks.Task t1 = System.Threading.Tasks.Task.Run(() => tc.ThreadReadProc());
            System.Threading.Tasks.Task t2 = System.Threading.Tasks.Task.Run(() => tc.ThreadWriteProc());
            // Keeps Main, and so the process, from ending before both threads finish.
            System.Threading.Tasks.Task.WaitAll(t1, t2);
            Console.Write("\n\n");
        }
    }
}
