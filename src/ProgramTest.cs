/*
 * Reads the Paradox table named on the command line and, for each record and field, writes the
 * value to the console and a type, name and preview line to LogFile.txt. Graphic and BLOb fields
 * hold pointer bytes into the companion .mb file: the offset comes from bytes 2 and 3, the length
 * from bytes 5 and 6, and the bytes read there are saved to disk when an image signature is
 * recognised. MemoBLOb fields read a 4096-byte block whose first byte picks the layout: type 2
 * keeps a length at bytes 3 to 6 and data from byte 9, and type 3 starts with a table of 5-byte
 * pointers that V3PntrArray indexes to find the data. Main sets up the log first, since Logger has
 * no path until then.
 */
using System;
using System.Text;
using System.IO;
using ParadoxReader;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;  // is needed for ImageFormat



namespace ParadoxTest
{
    class Program
    {
        /// <summary>
        /// Resolves a graphic pointer into the .mb file: byte 1 equal to 0xFF marks type 2, for
        /// which a 4096-byte block is read and its length-prefixed data extracted; any other value
        /// marks type 3. Afterwards the bytes at the pointer offset, with the length from bytes 5
        /// and 6, are read, written to a .jpg named after record number and field name, and
        /// returned.
        /// </summary>
        private static byte[] ProcessGraphicBlobType(byte[] BlobPointer, string mbPathFile, int recnr, string strFldName, out int iMBblockType)
        {
            iMBblockType = -1;
            byte[] OneKiloByteBlock = null;

            // Blobs of sizes 0x0013 = 19 bytes, e.g. 3A 00 20 00 00 00 08 00 13 00 00 00
            long OffsetType2 = +BlobPointer[3] + 256 * BlobPointer[2];
            byte BlobType = BlobPointer[1];
            int NrOfBytesToRead;
            byte[] bytebuffer;

            if (BlobType == 0xff) // normal graphic
            {
                iMBblockType = 2;
                NrOfBytesToRead = 4096;
                bytebuffer = ReadFromMBFile(mbPathFile, OffsetType2, NrOfBytesToRead);
                OneKiloByteBlock = ProcessType2Block(bytebuffer, BlobPointer);
            }
            else
            {
                iMBblockType = 3;
            }

            // Little-endian: bytes 5 = 0x13 and 6 = 0x00 give 19.
            int GraphicLength = BlobPointer[5] + 256 * BlobPointer[6];
            OneKiloByteBlock = ReadFromMBFile(mbPathFile, OffsetType2, GraphicLength);

            string strPathfile = "Recnr_" + recnr.ToString() + "_" + strFldName + "_image.jpg";
            File.WriteAllBytes(strPathfile, OneKiloByteBlock);

            if (OneKiloByteBlock == null)
            {
                iMBblockType = -1;
            }

            return OneKiloByteBlock;
        }

        /// <summary>
        /// Decodes with embedded colour management and image validation on; any exception from
        /// unreadable data is caught and null returned.
        /// </summary>
        public static Image ByteArrayToImage(byte[] byteArray)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(byteArray))
                    return Image.FromStream(ms, true, true);
            }
            catch (Exception ex)
            {
                string errMsg = ex.Message;
            }

            return null;
        }
        /// <summary>
        /// Reads the bytes a Graphic or BLOb pointer refers to. For type 2 (byte 1 is 0xFF) the
        /// read starts 9 bytes past the pointer offset, and for .mb paths containing "album" in any
        /// case, certain record numbers use other skips; other types read at the offset itself. The
        /// length comes from bytes 5 and 6.
        /// </summary>
        private static byte[] ProcessBlobType(byte[] GraphicBLobArray, string mbPathFile, int recnr, string strFldName, out int iMBblockType)
        {
            iMBblockType = -1;
            int extraoffset = 0;

            // Blobs of sizes 0x0013 = 19 bytes, e.g. 3A 00 20 00 00 00 08 00 13 00 00 00
            long OffsetType2 = +GraphicBLobArray[3] + 256 * GraphicBLobArray[2];
            byte BlobType = GraphicBLobArray[1];

            if (BlobType == 0xff) // normal graphic
            {
                iMBblockType = 2;
                extraoffset = 9;  // =0x09 Geef een waarde aan de pointer bv vanaf Pointer naar blok positie 0x49, Default = 9

                if (mbPathFile.ToLower().Contains("album"))
                {
                    // Main numbers records from 1, so this covers records 1 and 2 for fields whose
                    // names contain "nail"; records 5, 7 and 9 then get 16, 14 and 13 whatever the
                    // field.
                    if (recnr < 3 && strFldName.Contains("nail"))
                    {
                        extraoffset = 17;
                    }
                    else if (recnr == 5)
                    {
                        extraoffset = 16;
                    }
                    else if (recnr == 7)
                    {
                        extraoffset = 14;
                    }
                    else if (recnr == 9)
                    {
                        extraoffset = 13;
                    }
                }
            }
            else
            {
                iMBblockType = 3;
            }

            int LogRecLen;
            LogRecLen = GraphicBLobArray[5] + 256 * GraphicBLobArray[6];

            byte[] BlobBytes = null;

            // a normal offset repair
            long locOffSet = OffsetType2 + extraoffset;

            // With pointer bytes 2 and 3 equal to 0x01 and 0x00 and the default skip, the read
            // starts at 256 + 9 = 265.
            BlobBytes = ReadFromMBFile(mbPathFile, locOffSet, LogRecLen);

            String strExtention = ".jpg";

            // The file is written only when a known signature matches, named by the format, so a
            // JPEG from record 3, field Photo, becomes Recnr_3_Photo_image.Jpeg; unrecognised data
            // is still returned for the preview.
            ImageFormat lintExtention = BlobBytes == null ? null : ImageDetector.GetImageType(BlobBytes);
            if (lintExtention != null)
            {
                strExtention = "." + lintExtention.ToString();
                string strPathfile = "Recnr_" + recnr.ToString() + "_" + strFldName + "_image" + strExtention;

                File.WriteAllBytes(strPathfile, BlobBytes);
            }

            // Null means a missing file, negative offset or short read; the type is then reported
            // as -1.
            if (BlobBytes == null)
            {
                iMBblockType = -1;
            }

            return BlobBytes;
        }

        /// <summary>
        /// Extracts the data of a type-2 block: bytes 3 to 6 hold a 32-bit length in machine byte
        /// order and the data begins at byte 9. Returns an empty array, not null, when the length
        /// is negative or would run past the buffer.
        /// </summary>
        private static byte[] ProcessType2Block(byte[] bytebuffer, byte[] BlobPointer)
        {
            long NrOfBytesToRead;
            byte[] bytebytesToRead = new byte[4];

            System.Array.Copy(bytebuffer, 3, bytebytesToRead, 0, 4);
            NrOfBytesToRead = BitConverter.ToInt32(bytebytesToRead, 0);

            // For a 4096-byte block the largest accepted length is 4087; bytes 3 to 6 of 13 00 00
            // 00 copy 19 bytes from indexes 9 to 27.
            if (NrOfBytesToRead < 0 || NrOfBytesToRead > bytebuffer.Length - 9)
            {
                NrOfBytesToRead = 0;
            }

            byte[] OneKiloByteBlock = new byte[NrOfBytesToRead];

            if (OneKiloByteBlock.Length <= bytebuffer.Length - 9)
            {
                Array.Copy(bytebuffer, 9, OneKiloByteBlock, 0, OneKiloByteBlock.Length); // source dest means copy from array bytebuffer push to OneKiloByteBlock see help
            }

            return OneKiloByteBlock;
        }

        /// <summary>
        /// Parses the pointer table at the start of the block, looks up the entry whose member
        /// number equals the pointer's byte 1, and uses it to locate the data. Returns null when
        /// the block's first byte is not 3, the table is empty, or no entry matches; only the last
        /// case is logged.
        /// </summary>
        private static byte[] ProcessType3Block(byte[] ByteBlock, byte[] BlobPointer, int iPntrArrayBlokNr)
        {
            byte[] OneKiloByteBlock = null;

            // Parse Pntrarray zone door for elke memoblockarray van tabel te zoeken
            V3PntrArray ptrArr = VerzamelV3PntrArrays(ByteBlock, BlobPointer);

            if (ptrArr != null)
            {
                if (ptrArr.getArraysCount() > 0)
                {
                    byte[] tmpArr = ptrArr.getPtrArray(iPntrArrayBlokNr);

                    if (tmpArr != null)
                    {
                        OneKiloByteBlock = HaalBijBehorendeGegevensUitOneKiloByteBlock(BlobPointer, ByteBlock, tmpArr);
                    }
                    else
                    {
                        Logger.log("BlokNr " + iPntrArrayBlokNr.ToString() + "S2_11byte unable to retrieve PointerArray and memoBlob tekst");
                    }
                }
            }

            return OneKiloByteBlock;
        }

        /// <summary>
        /// Length comes from bytes 5 and 6 of the field pointer; the start is 16 times byte 1 of
        /// the 6-byte table entry, the first byte of the stored 5-byte pointer. Entry byte 0x05 and
        /// length 0x21 copy bytes 80 to 112; start plus length must stay inside the block or
        /// Array.Copy throws.
        /// </summary>
        private static byte[] HaalBijBehorendeGegevensUitOneKiloByteBlock(byte[] ElevenDBPtrArray, byte[] OneKiloByteBlock, byte[] PntrArray)
        {
            if (OneKiloByteBlock.Length == 0) return null;

            // 0x2b  => [01] 2b  | [03] 00 00 | [04] 00 00 05 | Local Offset to start in memo block |len]00 21
            int Lengte = ElevenDBPtrArray[5] + 256 * ElevenDBPtrArray[6];
            int LocalOffsetMBArray = 16 * PntrArray[1]; // <-- find pointer; type internal pointer

            byte[] BlobBytes = new byte[Lengte];
            Array.Copy(OneKiloByteBlock, LocalOffsetMBArray, BlobBytes, 0, BlobBytes.Length);

            return BlobBytes;
        }

        /// <summary>
        /// Uses only the first 336 bytes: byte 0 must be 3, and bytes 16 to 335 form a 320-byte
        /// zone of 5-byte pointers. The member number sought later comes from byte 1 of the field
        /// pointer. The block must hold at least 336 bytes, which the 4096-byte read provides.
        /// </summary>
        private static V3PntrArray VerzamelV3PntrArrays(byte[] OneKiloByteBlock, byte[] MemoBLobArray)
        {
            V3PntrArray PntrArray = null;

            int iBlokNr = MemoBLobArray[1];
            int localArraycount = 0;

            // maak lijsten aan
            int iSizeInArray = 336;
            int ipntrStart = 16;

            int MBPointerZone = iSizeInArray - ipntrStart;
            // 320 / 5 gives 64 pointer slots.
            int isizePntrArray = MBPointerZone / 5;

            byte[] bytesMemoBlob = new byte[iSizeInArray];
            Array.Clear(bytesMemoBlob, 0, bytesMemoBlob.Length); // for debugging 
            Array.Copy(OneKiloByteBlock, 0, bytesMemoBlob, 0, iSizeInArray);

            localArraycount = bytesMemoBlob[0];
            if (localArraycount == 0x03)
            {
                // for versterking van ophaal zekerheid = de gevonden datastructer tussen 16 tot 336 moet een aantal deelelig zijn door 5
                // omdat elk subpointer block 5 bytes  in lengte is

                byte[] bytesPntrZone = new byte[iSizeInArray - ipntrStart];
                Array.Copy(bytesMemoBlob, ipntrStart, bytesPntrZone, 0, bytesPntrZone.Length);

                // De ptrArray extraheerd de 5e bytes record lijstjes 
                PntrArray = new V3PntrArray(iBlokNr, localArraycount, bytesPntrZone);
            }

            return PntrArray;
        }

        /// <summary>
        /// Reads iBlobLen bytes at lOffset1 with one Read call and returns them only if all
        /// arrived; a missing file, negative offset or a read ending early (such as an offset near
        /// the end of the file) yields null, while length 0 yields an empty array.
        /// </summary>
        private static byte[] ReadFromMBFile(string strMBTablePathName, long lOffset1, int iBlobLen)
        {
            if (!File.Exists(strMBTablePathName) || lOffset1 < 0) return null;

            var FileStream = new FileStream(strMBTablePathName, FileMode.Open);
            // Search for at the first byteposition
            FileStream.Seek(lOffset1, SeekOrigin.Begin); // SeekOrigin.Begin

            var bytebuffer = new byte[iBlobLen];
            int amount = FileStream.Read(bytebuffer, 0, bytebuffer.Length);
            FileStream.Close();

            if (amount == bytebuffer.Length)
                return bytebuffer;
            else
                return null;
        }

        /// <summary>
        /// Maps each byte to the char with the same code point. NUL becomes '.', and a run of CR or
        /// LF collapses to one ',' in buffers under 20 bytes, otherwise one space: 'A', 0, CR, LF,
        /// 'B' give "A.,B". Main passes the full length, so the 25-byte default does not apply
        /// there.
        /// </summary>
        private static string ConvertAndFilterBytesToChars(byte[] bytebuffer, int iLen = 25)
        {
            string strRetVal = string.Empty; // StringBuilder not set var

            iLen = Math.Min(iLen, bytebuffer.Length); // olny first 25 bytes to keep log file clean and readable

            for (int i = 0; i < iLen; i++)
            {
                char arrar_char = Convert.ToChar(bytebuffer[i]);

                if (arrar_char != '\0' && arrar_char != '\r' && arrar_char != '\n')
                {
                    strRetVal += arrar_char;
                }
                else if (arrar_char == '\0')
                {
                    strRetVal += '.';
                }
                else if (bytebuffer.Length < 20)
                {
                    if (strRetVal.Length == 0 || strRetVal[strRetVal.Length - 1] != ',')
                    {
                        strRetVal += ',';
                    }
                }
                else
                {
                    if (strRetVal.Length == 0 || strRetVal[strRetVal.Length - 1] != ' ')
                    {
                        strRetVal += ' ';
                    }
                }
            }

            return strRetVal;
        }

        /// <summary>
        /// Reads the 4096-byte block at the pointer's offset, hands it back, and returns its first
        /// byte as the block type, or -1 when the .mb file is missing or fewer than 4096 bytes
        /// could be read. Byte 1 of the pointer is returned for the type-3 lookup.
        /// </summary>
        private static int DetectMBBlockType(byte[] BlobPointer, string mbPathFile, out byte[] ByteBlock, out int iPntrArrayBlokNr)
        {
            int iMBblockType = -1;
            ByteBlock = null;
            iPntrArrayBlokNr = -1;

            if (!File.Exists(mbPathFile))
            {
                return iMBblockType; // if mb file does not excist get out of here 
            }

            // Read from memoblob offset List :
            iPntrArrayBlokNr = BlobPointer[1];
            // High byte first: bytes 2 and 3 of 0x01 and 0x20 give 256 + 32 = 288.
            long OffsetType2 = +BlobPointer[3] + 256 * BlobPointer[2]; // was reversed for string presentation

            int NrOfBytesToRead = 4096; // gebruik blockgroottte altijd van 4 kilobyte
            ByteBlock = ReadFromMBFile(mbPathFile, OffsetType2, NrOfBytesToRead);

            if (ByteBlock == null)
            {
                return iMBblockType;
            }

            iMBblockType = ByteBlock[0];
            return iMBblockType;
        }

        /// <summary>
        /// Pads a text of fldLength characters to column iTabDist: length 5 with distance 9 gives 4
        /// spaces; longer text gets none and pushes later columns right.
        /// </summary>
        private static string BerekenSpatieFiller(int fldLength, int iTabDist)
        {
            string strFiller = string.Empty;

            if (fldLength < iTabDist)
            {
                strFiller = new string(' ', (iTabDist - fldLength));
            }

            return strFiller;
        }

        /// <summary>
        /// Reverses the input in place, where the caller sees it reversed, counts bytes to drop
        /// from the front, copies the rest and reverses the copy back.
        /// </summary>
        private static byte[] RemoveZerosFromEnd(byte[] bTmpArr)
        {
            byte[] b = null;

            Array.Reverse(bTmpArr);

            int zeroCount = 0;
            // Skips while the current or next byte is zero, stopping only at two adjacent non-zero
            // bytes or the last byte: 41 42 00 07 00 becomes 41 42, the lone 07 dropped. Non-empty
            // input keeps at least one byte; empty input gives an empty array.
            for (; zeroCount < bTmpArr.Length - 1 && (bTmpArr[zeroCount] == 0 || bTmpArr[(zeroCount + 1)] == 0); zeroCount++) ;

            b = new byte[bTmpArr.Length - zeroCount];
            int newLen = 0;
            for (int i = zeroCount; i < bTmpArr.Length; i++)
            {
                b[newLen] = bTmpArr[i];
                newLen++;
            }

            Array.Reverse(b);
            return b;
        }

        /// <summary>
        ///   Main() is the entry point to the application.
        ///   This reads the table that was specified on the command line
        /// and writes the records that it contains to the console and the log file.
        /// </summary>
        /// <param name="args"></param>
        static void Main(string[] args)
        {
            string strTableFile = string.Empty;
            if (args.Length == 0)
            {
                Console.WriteLine("Intended use e.g.: ParadoxText gdpprs.db");
                return;
            }
            else
            {
                strTableFile = args[0];
            }

            string strBaseDir = AppDomain.CurrentDomain.BaseDirectory;
            // Text before the first dot names the memo file: "gdpprs.db" gives "gdpprs.mb",
            // "a.b.db" gives "a.mb".
            string strMBExt = strTableFile.Split('.')[0] + ".mb";
             string[] strtmp = strTableFile.Split('.');

            // Table and .mb file are looked up in the application's base directory, not the
            // current directory where the log goes; ParadoxFile below opens the same table to
            // supply field count, names and types.
            var file = new ParadoxTable( strBaseDir, strtmp[0] );

            // A trailing separator lets plain concatenation build the paths below.
            if (strBaseDir[strBaseDir.Length - 1] != Path.DirectorySeparatorChar) strBaseDir += Path.DirectorySeparatorChar;

            string mbPathFile = strBaseDir + strMBExt;
            InitiateLogclass("Log messages for ParadoxTest activated");

            Logger.log("ParadoxTest program started with " + strTableFile);
            Logger.log(" ");
            Logger.log("sequential read all records from start");
            Logger.log(" ");

            Console.WriteLine("Test 1: sequential read all records from start");
            Console.WriteLine("==========================================================");

            var filename = strBaseDir + strTableFile;
            ParadoxFile fileInt = new ParadoxFile(filename);

            byte[] ByteBlock;

            // run through all records of the paradox file 
            int iRecord = 1;
            // Numbering starts at 1; the number goes into image file names and picks the album
            // offsets in ProcessBlobType.
            foreach (ParadoxRecord row in file.Enumerate())  // row is nullable
            {
                int iMBblockType = -1;
                String strLogMessage = string.Empty;

                int TotalValBytes = 0;
                int iBytesRead = 0;

                Console.WriteLine("Record #{0}", iRecord);

                // Walk through all fields of a db record
                int fldCnt = fileInt.FieldCount;
                for (int fldNr = 0; fldNr < fldCnt; fldNr++)
                {
                    string strTekstTemp3 = string.Empty;
                    strLogMessage = string.Empty;

                    // Get values from db

                    string strFldName = fileInt.FieldNames[fldNr].ToString();
                    string strFldType = fileInt.FieldTypes[fldNr].fType.ToString();
                    string strFullStrValue = string.Empty;
                    string strHeadLine = string.Empty;
                    string strTmpData = string.Empty;

                    byte[] TmpStrAryLocGlo = null;
                    byte[] bTmpArr;

                    object theValue = row.DataValues.GetValue(fldNr);

                    if (theValue != null)
                    {
                        // Null, DBNull and empty-text values skip blob handling and leave an empty
                        // preview.
                        if (!theValue.Equals(null) && !(theValue.ToString() == "System.DBNull") && !(theValue.ToString() == string.Empty))
                        {
                            // Obtain memoblob block numver to retrieve the array with sub arrays (loop through memoblock structures found)
                            if (strFldType == "Graphic")
                            {
                                strTekstTemp3 = string.Empty;
                                TotalValBytes = 0;
                                // A null result becomes an empty array so the preview never sees
                                // null; BLOb below is handled the same way.
                                TmpStrAryLocGlo = ProcessBlobType((byte[])theValue, mbPathFile, iRecord, strFldName, out iMBblockType) ?? new byte[0];
                                // At most 25 bytes as spaced hex pairs, such as "FF D8 FF E0".
                                TotalValBytes = Math.Min(25, TmpStrAryLocGlo.Length);
                                strTekstTemp3 = BitConverter.ToString(TmpStrAryLocGlo, 0, TotalValBytes);
                                strTekstTemp3 = strTekstTemp3.Replace('-', ' ');
                                strFullStrValue = strTekstTemp3;
                            }
                            else if (strFldType == "BLOb")
                            {
                                strTekstTemp3 = string.Empty;
                                TotalValBytes = 0;
                                TmpStrAryLocGlo = ProcessBlobType((byte[])theValue, mbPathFile, iRecord, strFldName, out iMBblockType) ?? new byte[0];
                                TotalValBytes = Math.Min(25, TmpStrAryLocGlo.Length);
                                strTekstTemp3 = BitConverter.ToString(TmpStrAryLocGlo, 0, TotalValBytes);
                                strTekstTemp3 = strTekstTemp3.Replace('-', ' ');
                                strFullStrValue = strTekstTemp3;
                            }
                            else if (strFldType == "MemoBLOb")
                            {
                                ByteBlock = null;
                                int iPntrArrayBlokNr = -1;
                                iMBblockType = DetectMBBlockType((byte[])theValue, mbPathFile, out ByteBlock, out iPntrArrayBlokNr);

                                // 337|0x0154|Sort Index || MB-2d=288(drie blokken) || 2063|0x080f
                                // 338|0x0155|Sort Sleutel || MB-2b=43(drie blokken) || 2129|0x0851
                                //
                                // 0  Perfieltekeningen = 337
                                // 1  Deflaatvergelijkingen = 338
                                // 2  Perfielverleggingen = 339

                                switch (iMBblockType)
                                {
                                    case 0:
                                        Logger.log("Sorry folks, Blob type 0 is not processed");
                                        break;

                                    case 4:
                                        Logger.log("Sorry folks, Blob type 4 is not processed");
                                        break;
                                    // Type 2 came from ByteBlock[0], so ByteBlock is non-null
                                    // here.
                                    case 2: // 2b - 63L / 2d - 228 - normal memoIt normal, // also graphic types = normal graphic building block
                                        TmpStrAryLocGlo = ProcessType2Block(ByteBlock, (byte[])theValue);
                                        strTmpData = ConvertAndFilterBytesToChars(TmpStrAryLocGlo, TmpStrAryLocGlo.Length);
                                        strTmpData = " BlobType " + iMBblockType.ToString() + ", Blob Content: " + strTmpData;
                                        break;

                                    case 3:
                                        TmpStrAryLocGlo = ProcessType3Block(ByteBlock, (byte[])theValue, iPntrArrayBlokNr) ?? new byte[0];
                                        strTmpData = ConvertAndFilterBytesToChars(TmpStrAryLocGlo, TmpStrAryLocGlo.Length);
                                        strTmpData = " BlobType " + iMBblockType.ToString() + ", Blob Content: " + strTmpData;
                                        break;

                                    // Also reached with -1 when the block could not be read;
                                    // trailing zeros are trimmed from the field's pointer bytes
                                    // before the hex dump.
                                    default:
                                        bTmpArr = (byte[])theValue;
                                        theValue = RemoveZerosFromEnd(bTmpArr);
                                        strTmpData = "unable to proces Blob type: " + iMBblockType.ToString();
                                        iMBblockType = -1;
                                        break;
                                }

                                // The hex dump is of the field's own pointer bytes; resolved memo
                                // text is in strTmpData.
                                iBytesRead = ((byte[])theValue).Length;
                                strFullStrValue = BitConverter.ToString((byte[])theValue, 0, iBytesRead);
                                strFullStrValue = strFullStrValue.Replace('-', ' ');
                            }
                        }
                    }

                    int iAfstand = 9; // to beginning 2nd column
                    string strSpatieType = BerekenSpatieFiller(strFldType.Length, iAfstand);

                    iAfstand = 14; // to beginning 3rd column
                    string strSpatieName = BerekenSpatieFiller(file.FieldNames[fldNr].Length, iAfstand);
                    iBytesRead = Math.Min(25, strFullStrValue.Length);

                    if (iBytesRead > 0)
                        strFullStrValue = "(first " + iBytesRead.ToString() + " bytes) " + strFullStrValue;

                    // Non-blob fields have no hex preview, so their ToString is used.
                    if (strFullStrValue.Length == 0 && theValue != null && theValue.ToString().Length > 0) strFullStrValue = theValue.ToString(); // for all kind of bytes

                    // Type is padded to 9 characters and name to 14, keeping the columns aligned.
                    strHeadLine = "fldtype " + strFldType + strSpatieType + " | " + strFldName + strSpatieName + " | " + strFullStrValue;
                    Console.WriteLine("    {0} = {1}", file.FieldNames[fldNr], row.DataValues[fldNr]);
                    strLogMessage = "fld# " + fldNr.ToString("00") + " | " + strHeadLine;

                    if (strTmpData.Length > 0) strLogMessage += " | " + strTmpData;

                    Logger.log(strLogMessage);
                }


                iRecord += 1;
                Logger.log(" ");
            }
        }

        /// <summary>
        /// Points Logger at LogFile.txt in the current directory and empties it, so each run starts
        /// a fresh log with strMessage first.
        /// </summary>
        public static void InitiateLogclass(string strMessage)
        {
            var path = Path.Combine(Directory.GetCurrentDirectory(), "LogFile.txt");
            Logger.filePath = path;
            Logger.flush();
            Logger.log(strMessage);
        }

        /// <summary>
        /// V3 Pntrarray. vind uw detailbeschrijving hier !!!
        /// </summary>
        public class V3PntrArray
        {
            /// <summary>
            /// Each entry is 6 bytes: a member number followed by one 5-byte pointer copied from
            /// the zone.
            /// </summary>
            private List<byte[]> lstPntrBlokken = new List<byte[]>();
            private int iBlokNr;
            private int iArrayCnt;
            private int iBlokType;
            private int iPntrBlockCnt; // not used contains total nr of records of single variable memoblk
            private byte[] FiveBytePntrBlok;

            /// <summary>
            /// iType is kept as the block type; the caller passes the block's first byte, which is
            /// 3.
            /// </summary>
            public V3PntrArray(int iBnr, int iType, byte[] PntrZone)
            {
                iBlokNr = iBnr;
                iBlokType = iType;

                Extract5BytePointers(PntrZone);
            }

            /// <summary>
            /// Skips leading zero bytes and numbers the entries by slot, starting at the zone's
            /// slot count minus the pointers left after the zeros. A 320-byte zone with 20 leading
            /// zeros leaves 60 pointers, numbering starts at 64 - 60 = 4, and the loop, stopping
            /// before the final five bytes, adds 59 entries numbered 4 to 62. An all-zero zone
            /// yields none.
            /// </summary>
            private void Extract5BytePointers(byte[] PntrZone)
            {
                // 1) counter on presence zeromembers
                int iPntr = 0;
                int iTel = 0;
                for (; iPntr < PntrZone.Length && PntrZone[iPntr] == 0; iPntr++) ; // Tick to the next field in datapresence zone
                iPntrBlockCnt = (PntrZone.Length - iPntr) / 5; // Aantal pinters in set
                                                               // 3) Kwestie van totaal aadal minus no_zero_array_Membr = Zerobased building block locations
                iTel = (PntrZone.Length / 5) - iPntrBlockCnt;

                // 4) add length of 1 byte = for storage of member array nr.
                int iLclOffSet = 1;
                for (; iPntr < PntrZone.Length - 5; iPntr = iPntr + 5)
                {
                    FiveBytePntrBlok = new byte[5 + iLclOffSet];
                    Array.Clear(FiveBytePntrBlok, 0, 5 + iLclOffSet);

                    // 1) Fill first memberbyte with array member number
                    FiveBytePntrBlok[0] = (byte)iTel;

                    // 2) Copy complete 5 byte pointer array to new structure with indization on member count
                    Array.Copy(PntrZone, iPntr, FiveBytePntrBlok, iLclOffSet, 5);
                    lstPntrBlokken.Add(FiveBytePntrBlok);
                    iArrayCnt++;
                    iTel += 1;
                }
            }

            /// <summary>
            /// Linear search for the first entry whose member number equals iNr, else null; iNr
            /// comes from byte 1 of a field pointer.
            /// </summary>
            public byte[] getPtrArray(int iNr)
            {
                byte[] PntrArray = null;

                // Loop through list
                int i;
                for (i = 0; i < lstPntrBlokken.Count; i++)
                {
                    // Should Have Member count in first byte
                    if (lstPntrBlokken[i][0] == iNr)
                    {
                        PntrArray = lstPntrBlokken[i];
                        break;
                    }
                }

                return PntrArray;
            }

            public int getArraysCount()
            {
                return iArrayCnt;
            }

            public int getBlokNr()
            {
                return iBlokNr;
            }

            public int getBlokType()
            {
                return iBlokType;
            }
        }

        public class ImageDetector
        {
            /// <summary>
            /// Leading bytes per format as uppercase two-digit hex strings, to match
            /// ToString("X2").
            /// </summary>
            private static readonly Dictionary<ImageFormat, string[][]> SignatureTable = new Dictionary<ImageFormat, string[][]>()
            {
                
                { ImageFormat.Jpeg, new string[][]{ 
                    new string[]{ "FF", "D8", "FF", "DB" }, 
                    new string[]{ "FF", "D8", "FF", "EE" }, 
                    new string[]{ "FF", "D8", "FF", "E0", "00", "10", "4A", "46", "49", "46", "00", "01" } } },
                { ImageFormat.Gif, new string[][]{ 
                    new string[]{ "47", "49", "46", "38", "37", "61" }, 
                    new string[]{ "47", "49", "46", "38", "39", "61" } } },
                { ImageFormat.Png, new string[][]{ 
                    new string[]{ "89", "50", "4E", "47", "0D", "0A", "1A", "0A" } } },
                { ImageFormat.Bmp, new string[][]{ 
                    new string[]{ "42", "4D" } } },
            };

            #region == GetImageType ==
            /// <summary>
            /// Returns the first format with a signature that prefixes the data, or null. Each
            /// signature is checked byte by byte up to the first mismatch, so the data must be at
            /// least as long as the bytes compared; data starting 89 50 4E 47 0D 0A 1A 0A yields
            /// Png.
            /// </summary>
            public static ImageFormat GetImageType(byte[] imageData)
            {
                foreach (var lObjKeyVal in SignatureTable)
                {
                    foreach (var lSignature in lObjKeyVal.Value)
                    {
                        bool lFlag = true;

                        for (int lIndex = 0; lIndex < lSignature.Length; lIndex++)
                        {
                            string lStrExtension = lSignature[lIndex];
                            string lStrData = imageData[lIndex].ToString("X2");

                            if (lStrExtension != lStrData)
                            {
                                lFlag = false;
                                break;
                            }
                        }

                        if (lFlag)
                        {
                            return lObjKeyVal.Key;
                        }
                    }
                }

                return null;
            }
            #endregion
        }
    } // Program
}
