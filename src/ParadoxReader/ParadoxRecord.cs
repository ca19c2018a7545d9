using System;
using System.Globalization;
using System.Text;

namespace ParadoxReader
{
    /// <summary>
    /// One record of a table, its values decoded by field number; an empty field is DBNull.Value.
    /// </summary>
    public class ParadoxRecord
    {
        public object[] DataValues;

        internal ParadoxRecord(ParadoxFile table, byte[] data, int offset)
        {
            DataValues = new object[table.FieldCount];
            for (int fldNr = 0; fldNr < table.FieldCount; fldNr++)
            {
                FieldInfo field = table.FieldTypes[fldNr];
                // The field gets its own copy because ReadDouble rewrites its bytes, which would
                // otherwise corrupt FileBytes.
                byte[] fieldBytes = new byte[field.fSize];
                Array.Copy(data, offset, fieldBytes, 0, field.fSize);
                offset += field.fSize;

                // Stored values never encode as all zeros, since zero itself is 0x80 00..., so all
                // zeros means an empty field.
                if (Array.TrueForAll(fieldBytes, b => b == 0))
                    DataValues[fldNr] = DBNull.Value;
                else
                    DataValues[fldNr] = ReadValue(field.fType, fieldBytes, table.TextEncoding);
            }
        }

        private static object ReadValue(ParadoxFieldTypes fType, byte[] bytes, Encoding encoding)
        {
            switch (fType)
            {
                case ParadoxFieldTypes.Alpha:
                    int len = Array.IndexOf(bytes, (byte)0);
                    return encoding.GetString(bytes, 0, len < 0 ? bytes.Length : len);
                case ParadoxFieldTypes.Short:
                    // The cast wraps the unsigned result into the sign: 0x7F 0xFE reads as 65534
                    // and becomes -2.
                    return (short)ReadInteger(bytes);
                case ParadoxFieldTypes.Long:
                case ParadoxFieldTypes.AutoInc:
                    return (int)ReadInteger(bytes);
                case ParadoxFieldTypes.Number:
                case ParadoxFieldTypes.Currency:
                    return ReadDouble(bytes);
                case ParadoxFieldTypes.Logical:
                    // 0x80 is false and 0x81 is true; any other non-zero byte also reads as false.
                    return bytes[0] == 0x81;
                case ParadoxFieldTypes.Date:
                    // The day count starts with 1 January of year 1 as day 1.
                    return DateTime.MinValue.AddDays(ReadInteger(bytes) - 1);
                case ParadoxFieldTypes.Time:
                    return TimeSpan.FromMilliseconds(ReadInteger(bytes));
                case ParadoxFieldTypes.TimeStamp:
                    // The count also starts at day 1, so one day of 86,400,000 ms is taken off.
                    return DateTime.MinValue.AddMilliseconds(ReadDouble(bytes) - 86400000);
                case ParadoxFieldTypes.BCD:
                    return ReadBCD(bytes);
                default: // Bytes and the blob types: the field's own bytes, blob pointer included
                    return bytes;
            }
        }

        // big-endian with the sign bit flipped
        private static long ReadInteger(byte[] bytes)
        {
            // Flipping the top bit turns the stored form back into two's complement: 0x80 0x03
            // gives 3.
            long value = bytes[0] ^ 0x80;
            for (int i = 1; i < bytes.Length; i++)
                value = (value << 8) | bytes[i];
            return value;
        }

        // big-endian IEEE double: a positive value has its sign bit set, a negative one has every bit inverted
        private static double ReadDouble(byte[] bytes)
        {
            // This changes the caller's array. 12.5 is stored as 0xC0 0x29 ..., and clearing the
            // top bit restores 0x40 0x29 ....
            if ((bytes[0] & 0x80) != 0)
                bytes[0] &= 0x7F;
            else
                for (int i = 0; i < bytes.Length; i++)
                    bytes[i] = (byte)~bytes[i];

            // BitConverter reads in machine order, so this assumes a little-endian machine.
            Array.Reverse(bytes);
            return BitConverter.ToDouble(bytes, 0);
        }

        // byte 0: sign bit set when positive, low 6 bits the digits after the point; then 32 digits, one a nibble
        private static decimal ReadBCD(byte[] bytes)
        {
            bool positive = (bytes[0] & 0x80) != 0;
            var digits = new StringBuilder();
            for (int i = 1; i < bytes.Length; i++)
            {
                // Negative values store every digit byte inverted. The scale in byte 0 is read
                // without inverting.
                int b = positive ? bytes[i] : (byte)~bytes[i];
                digits.Append(b >> 4).Append(b & 0x0F);
            }

            // The scale must be at most 32, the digit count, or Insert throws. With scale 2,
            // "…00123456" becomes "…001234.56".
            digits.Insert(digits.Length - (bytes[0] & 0x3F), '.');
            // Trailing fractional zeros and a bare point are dropped. The "0" keeps the string
            // parseable when nothing is left, for example a zero value with scale 32.
            string strValue = "0" + digits.ToString().TrimEnd('0').TrimEnd('.');
            return (positive ? 1 : -1) * decimal.Parse(strValue, CultureInfo.InvariantCulture);
        }
    }
}
