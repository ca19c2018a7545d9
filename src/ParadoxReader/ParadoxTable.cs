using System;
using System.Collections.Generic;
using System.IO;

namespace ParadoxReader
{
    /// <summary>
    /// The table tableName.db in the folder dbPath, read record by record.
    /// </summary>
    public class ParadoxTable : ParadoxFile
    {
        public ParadoxTable(string dbPath, string tableName)
            : base(Path.Combine(dbPath, tableName + ".db"))
        {
        }

        /// <summary>
        /// Yields every record, following the chain of data blocks from the first one.
        /// </summary>
        public IEnumerable<ParadoxRecord> Enumerate()
        {
            int block = FirstBlock;
            while (block != 0)
            {
                // Blocks are numbered from 1 and follow the header, so a 256-byte header with 1 KB
                // blocks puts block 3 at 2304.
                int blockStart = HeaderSize + (block - 1) * BlockSize;
                int addDataSize = BitConverter.ToInt16(FileBytes, blockStart + 4);
                // The stored size is (records - 1) * RecordSize, and a negative value marks an
                // empty block. 10 with 5-byte records gives 3 records.
                int recordCount = addDataSize < 0 ? 0 : addDataSize / RecordSize + 1;

                for (int i = 0; i < recordCount; i++)
                {
                    // Records start after the 6-byte block header.
                    yield return new ParadoxRecord(this, FileBytes, blockStart + 6 + i * RecordSize);
                }

                // Blocks are read in chain order, not file order, and a next block of 0 ends the
                // chain.
                block = BitConverter.ToUInt16(FileBytes, blockStart);
            }
        }
    }
}
