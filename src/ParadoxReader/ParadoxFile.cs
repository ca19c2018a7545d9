using System;
using System.IO;
using System.Text;

namespace ParadoxReader
{
    /// <summary>
    /// Paradox field types; the values are the type bytes of the .db header.
    /// </summary>
    public enum ParadoxFieldTypes : byte
    {
        Alpha = 0x01,
        Date = 0x02,
        Short = 0x03,
        Long = 0x04,
        Currency = 0x05,
        Number = 0x06,
        Logical = 0x09,
        MemoBLOb = 0x0C,
        BLOb = 0x0D,
        FmtMemoBLOb = 0x0E,
        OLE = 0x0F,
        Graphic = 0x10,
        Time = 0x14,
        TimeStamp = 0x15,
        AutoInc = 0x16,
        BCD = 0x17,
        Bytes = 0x18
    }

    public class FieldInfo
    {
        public ParadoxFieldTypes fType;
        public int fSize; // bytes in the record
    }

    /// <summary>
    /// A Paradox table file (.db): its header with the field descriptions, and the data blocks.
    /// </summary>
    public class ParadoxFile
    {
        public int FieldCount;
        public string[] FieldNames;
        public FieldInfo[] FieldTypes;

        protected byte[] FileBytes; // the whole file, read once so that it is not kept open
        protected int RecordSize;
        protected int HeaderSize;
        protected int BlockSize;
        protected int FirstBlock;
        internal Encoding TextEncoding;

        public ParadoxFile(string fileName)
        {
            FileBytes = File.ReadAllBytes(fileName);

            // Header fields are little-endian; the block size byte counts kilobytes, so 2 gives
            // 2048.
            RecordSize = BitConverter.ToUInt16(FileBytes, 0x00);
            HeaderSize = BitConverter.ToUInt16(FileBytes, 0x02);
            BlockSize = FileBytes[0x05] * 1024;
            FirstBlock = BitConverter.ToUInt16(FileBytes, 0x0E);
            FieldCount = BitConverter.ToUInt16(FileBytes, 0x21);
            int version = FileBytes[0x39];
            // Only version 5 and later store a code page number at 0x6A; older files are decoded
            // with Encoding.Default.
            TextEncoding = version >= 5 ? Encoding.GetEncoding(BitConverter.ToUInt16(FileBytes, 0x6A)) : Encoding.Default;

            // field type and size pairs, then the table name pointer and the field name pointers, the table name and the field names
            int pos = version >= 5 ? 0x78 : 0x58;
            FieldTypes = new FieldInfo[FieldCount];
            for (int i = 0; i < FieldCount; i++)
            {
                var type = (ParadoxFieldTypes)FileBytes[pos + 2 * i];
                // 17 bytes is one sign and scale byte plus 16 bytes of packed digits, whatever the
                // size byte says.
                int size = type == ParadoxFieldTypes.BCD ? 17 : FileBytes[pos + 2 * i + 1]; // the BCD size byte holds the decimals
                FieldTypes[i] = new FieldInfo { fType = type, fSize = size };
            }

            // Skips the type and size pairs, the 4-byte table name pointer, one 4-byte pointer per
            // field and the fixed table name. For 2 fields in version 4 that is 0x58 + 4 + 4 + 8 +
            // 79.
            pos += 2 * FieldCount + 4 + 4 * FieldCount + (version >= 12 ? 261 : 79);
            FieldNames = new string[FieldCount];
            for (int i = 0; i < FieldCount; i++)
            {
                // Each name must end in a zero byte inside the file; otherwise end is -1 and
                // GetString throws.
                int end = Array.IndexOf(FileBytes, (byte)0, pos);
                FieldNames[i] = TextEncoding.GetString(FileBytes, pos, end - pos);
                pos = end + 1;
            }
        }
    }
}
