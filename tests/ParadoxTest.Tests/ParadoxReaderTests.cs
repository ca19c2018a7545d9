/*
 * Checks ParadoxTable against the artists.db fixture in the base directory, which covers every
 * field type. It also checks a version-4 file built byte by byte, which exercises the pre-5 header
 * offsets and a block chain out of physical order. Each test collects every record's DataValues
 * before asserting.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ParadoxReader;
using Xunit;

namespace ParadoxTest.Tests
{
    public class ParadoxReaderTests
    {
        [Fact]
        public void ReadsEveryFieldOfArtists()
        {
            var table = new ParadoxTable(AppDomain.CurrentDomain.BaseDirectory, "artists");

            Assert.Equal(new[] { "Name", "Qty", "Total", "Price", "Cost", "Born", "Ok", "Notes", "Photo", "Data", "Stamp", "At", "Id", "Amount", "Raw" }, table.FieldNames);
            Assert.Equal(new[] { "Alpha", "Short", "Long", "Number", "Currency", "Date", "Logical", "MemoBLOb", "Graphic", "BLOb", "TimeStamp", "Time", "AutoInc", "BCD", "Bytes" },
                table.FieldTypes.Select(f => f.fType.ToString()));

            var records = table.Enumerate().Select(r => r.DataValues).ToList();
            Assert.Equal(3, records.Count);

            object[] first = records[0];
            Assert.Equal(new object[] { "Rembrandt", (short)3, 123456, 12.5, 99.95, new DateTime(1606, 7, 15), true }, first.Take(7));
            // Blob fields yield the field's raw bytes, blob pointer included, not the blob text or
            // image.
            Assert.Equal(new byte[] { 0x4E, 0x3F, 0x10, 0x00, 0x00, 0x1B, 0x00, 0x00, 0x00, 0x01, 0x00 }, first[7]);
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0x20, 0x00, 0x00, 0xBD, 0x0C, 0x00, 0x00, 0x02, 0x00 }, first[8]);
            Assert.Equal(new object[] { new DateTime(2024, 3, 9, 14, 30, 5), new TimeSpan(9, 15, 30), 1, 1234.56m }, first.Skip(10).Take(4));
            Assert.Equal(new byte[] { 1, 2, 3 }, first[14]);

            object[] second = records[1];
            // Negatives decode because ReadInteger and ReadDouble undo the stored sign encoding;
            // 0.0 and false stay values, not DBNull, since their bytes are not all zero.
            Assert.Equal(new object[] { "Vermeer", (short)-2, -7, -0.25, 0.0, new DateTime(1632, 10, 31), false }, second.Take(7));
            Assert.Equal(new object[] { DBNull.Value, DBNull.Value, DBNull.Value, 2, -7.5m, DBNull.Value }, second.Skip(9));

            Assert.Equal(Enumerable.Repeat<object>(DBNull.Value, 12), records[2].Take(12));
            Assert.Equal(new object[] { 1, DBNull.Value, DBNull.Value }, records[2].Skip(12));
        }

        [Fact]
        public void ReadsPre5HeaderAndFollowsTheBlockChain()
        {
            // version 4: field descriptors at 0x58, 79-byte table name; fields Name (Alpha 3) and Nr (Short);
            // header of 256 bytes, 1 KB blocks chained 1 -> 3 -> 2
            byte[] db = new byte[256 + 3 * 1024];
            // Record size 5 is Alpha 3 plus Short 2; setting 0x03 to 1 makes the little-endian
            // HeaderSize at 0x02 equal 256.
            db[0x00] = 5;
            db[0x03] = 1;
            db[0x05] = 1;
            db[0x0E] = 1;
            db[0x21] = 2;
            db[0x39] = 4;
            new byte[] { 0x01, 3, 0x03, 2 }.CopyTo(db, 0x58);
            // Names follow the 4 descriptor bytes, the 4-byte table name pointer, two 4-byte field
            // name pointers and the 79-byte table name.
            Encoding.ASCII.GetBytes("Name\0Nr\0").CopyTo(db, 0x58 + 4 + 4 + 2 * 4 + 79);

            int[][] blocks = { new[] { 3, 10, 20 }, new[] { 0, 40 }, new[] { 2, 30 } }; // next block, then each record's Nr
            for (int b = 0; b < blocks.Length; b++)
            {
                int start = 256 + b * 1024;
                db[start] = (byte)blocks[b][0];
                // addDataSize is (records - 1) * 5, so 5 yields 5/5+1 = 2 records and 0 yields 1.
                db[start + 4] = (byte)((blocks[b].Length - 2) * 5);
                for (int r = 1; r < blocks[b].Length; r++)
                {
                    int rec = start + 6 + (r - 1) * 5;
                    Encoding.ASCII.GetBytes("Abc").CopyTo(db, rec);
                    // Short is big-endian with the sign bit flipped, so 0x80 then n reads as n;
                    // "Abc" fills all 3 Alpha bytes without a terminator.
                    db[rec + 3] = 0x80;
                    db[rec + 4] = (byte)blocks[b][r];
                }
            }

            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "old.db"), db);
            var table = new ParadoxTable(dir, "old");
            var records = table.Enumerate().Select(r => r.DataValues).ToList();
            // Deleting before the asserts works because the constructor already read the whole
            // file into memory and ToList consumed Enumerate.
            Directory.Delete(dir, true);

            Assert.Equal(new[] { "Name", "Nr" }, table.FieldNames);
            // The order 10, 20, 30, 40 follows the chain 1 -> 3 -> 2.
            Assert.Equal(new object[] { (short)10, (short)20, (short)30, (short)40 }, records.Select(v => v[1]));
            Assert.All(records, v => Assert.Equal("Abc", v[0]));
        }
    }
}
