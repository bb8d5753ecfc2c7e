using System.IO;
/*
*  Operations:   Provide thread safe read and write of file
*  - Open(string file)
*    - This method must make certain that no other thread is now
*      accessing the file.
*    - If no thread has it open it opens it and blocks other reads and writes.
*  - Read(byte[] block)
*    - This method must make certain that no other thread writes or tries
*      write while block is being read.
*  - Write(byte[] block)
*    - blocks other reads or writes while writing block to file.
*  - Close()
*    - closes the file to access by other writers or readers
*  
*/

namespace MT2_Q3
{
    /// <summary>
    /// Calls on one instance are serialized through locker_. Exclusion between instances comes only
    /// from the file being opened without sharing.
    /// </summary>
    public class ThreadSafeFile
    {
        private System.Object locker_ = new System.Object();
        private FileStream fs_ = null;

        //----< try to open file in 20000ms with 20 ms sleeps >----------

        public bool Open(string file)
        {
            // Retries up to 1000 times with 20 ms sleeps, about 20 seconds, while another handle
            // holds the file, then returns false.
            int count = 0;
            while (count < 1000)
            {
                try
                {
                    lock (locker_)//locking the block till we are able to open a file,to ensure only 1 thread can open.
                    {
                        // This overload opens read-write with no sharing, so it throws while any
                        // other handle has the file open. OpenOrCreate makes a missing file and
                        // starts at position 0.
                        fs_ = File.Open(file, FileMode.OpenOrCreate);
                    }
                    return true;
                }
                catch
                {
                    System.Threading.Thread.Sleep(20);
                }
                ++count;
            }
            return false;
        }
        //----< read block of size elements from file >------------------

        public byte[] Read(int size)
        {
            byte[] temp;
            // With fewer than size bytes left, the block is short; at the end it has zero length.
            if (fs_.Length - fs_.Position >= size)//Means a whole block is left to read
            {
                temp = new byte[size];
                lock (locker_)//Only 1 thread can read 
                {
                    fs_.Read(temp, 0, size);//0=Index from where to start reading
                }
            }
            else
            {
                lock (locker_)//Only 1 thread can read 
                {
                    long fsLength = fs_.Length - fs_.Position;//Data left to be read 
                    temp = new byte[fsLength];
                    fs_.Read(temp, 0, (int)fsLength);
                }
            }

            return temp;                   // temp has zero length at the end of file
        }
        //----< write block of elements to file >------------------------

        public void Write(byte[] block)
        {
            lock (locker_)
            {
                // Writes at the current position, which starts at 0, so bytes are replaced rather
                // than appended.
                fs_.Write(block, 0, block.Length);
            }
        }
        //----< close file after being read or written >-----------------

        public void Close()
        {
            lock (locker_)
            {
                fs_.Close();
            }
        }
        //----< convert block of bytes to string >------------------------

        public static string ToString(byte[] block)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Each byte becomes the char with the same code, 0 to 255.
            for (int i = 0; i < block.Length; ++i)
                sb.Append((char)block[i]);
            return sb.ToString();
        }
        //----< convert string to block of bytes >------------------------

        public static byte[] ToBlock(string s)
        {
            byte[] temp = new byte[s.Length];
            // Keeps only the low 8 bits of each char, so only chars up to 255 come back unchanged
            // through ToString.
            for (int i = 0; i < s.Length; ++i)
                temp[i] = (byte)s[i];
            return temp;
        }
    }
}
