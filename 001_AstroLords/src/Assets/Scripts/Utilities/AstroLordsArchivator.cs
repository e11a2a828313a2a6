/*
 * Incoming server text is base64-decoded, GZip-decompressed, read as UTF-8 and parsed into command
 * data. Outgoing strings are UTF-8 encoded and run through one static Deflater. A single-entry zip
 * reader and a GZip round-trip self-check sit alongside. The deflater and its 1024-byte output
 * buffer are shared by every call, so InitDeflater resets that state.
 */
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.Zip.Compression;
using System;

namespace Assets.Scripts.Utilities
{
    // simple holder class
    public class ZipInfo
    {
        public byte[] ArrayByte;
        public int Length;
        public ZipInfo(byte[] array, int length)
        {
            this.ArrayByte = array;
            this.Length = length;
        }
    }

    public static class AstrolordsArchivator
    {
        private static Deflater compresser = new Deflater();
        private static byte[] buffer = new byte[1024];

        /// <summary>
        /// The steps must run in this order: base64, GZip, UTF-8, then JSON. FromBase64String
        /// throws on malformed text.
        /// </summary>
        public static Astrolords.Datatypes.CommandData UnzipCompressedString(this string encodedDataString)
        {
            byte[] compressedBytes = System.Convert.FromBase64String(encodedDataString);
            byte[] uncompressedBytesTotal = UnGZipByteArray (compressedBytes);
            string uncompressedString = System.Text.Encoding.UTF8.GetString (uncompressedBytesTotal);

            return CommandDataConverter.FromJsonStringToCommandData (uncompressedString, "parsing zipped data");
        }

        public static byte[] UnZipByteArray(byte[] inputByteArray)
        {
            // Get the stream of the source file.
            using (MemoryStream inFile = new MemoryStream(inputByteArray))
            {
                // Create the decompression stream.
                using (ZipInputStream zipStream = new ZipInputStream(inFile))
                {
                    zipStream.GetNextEntry();

                    if (!zipStream.CanDecompressEntry)
                    {
                        Debug.LogError("Entry is not a zip archive.");
                        return null;
                    }

                    byte[] buffer = new byte[zipStream.Length];

                    int offset = 0;
                    int read;
                    while (offset < buffer.Length && (read = zipStream.Read(buffer, offset, buffer.Length - offset)) > 0)
                        offset += read;

                    return buffer;
                }
            }
        }

        // unzipping GZip byte array
        public static byte[] UnGZipByteArray(byte[] inputByteArray)
        {
            MemoryStream inFile = new MemoryStream(inputByteArray);

            MemoryStream outFile = new MemoryStream();

            GZipInputStream zipStream = new GZipInputStream(inFile);
            // Output is gathered in 1000-byte chunks. For 2500 decompressed bytes the chunks hold
            // 1000, 1000 and 500, and the short chunk ends the outer loop.
            int bufferLength = 1000;
            int loopcount = 0;
            int maxLoopCount = Int32.MaxValue;

            while (true)
            {
                // reading the data
                byte[] buffer = new byte[bufferLength];

                int offset = 0;
                int currentReadLenth = buffer.Length;

                while (true)
                {
                    // Read may return fewer bytes than requested. The inner loop keeps filling the
                    // same chunk from offset until the chunk is full or a read returns nothing.
                    int totalLengthRead = zipStream.Read(buffer, offset, currentReadLenth);

                    if (totalLengthRead <= 0)
                    {
                        break;
                    }
                    offset += totalLengthRead;
                    currentReadLenth -= totalLengthRead;
                    ++loopcount;
                    if (currentReadLenth == 0)
                        break;

                    // loopcount counts successful reads across all chunks. Reaching Int32.MaxValue
                    // returns null instead of data.
                    if (loopcount >= maxLoopCount)
                        return null;
                }
                // When the data length is an exact multiple of 1000, the last chunk is empty. It
                // writes nothing but still ends the loop, because its remaining length is above
                // zero.
                if (offset > 0)
                    outFile.Write(buffer, 0, bufferLength - currentReadLenth);

                // if we haven't read the whole buffer - we are done
                if (currentReadLenth > 0)
                    break;
            }

            return outFile.ToArray();
        }

        // manual zipping string
        public static ZipInfo ZipString(string inputString)
        {
            // reading the whole string as one
            byte[] inputBytes = Encoding.UTF8.GetBytes(inputString);

            // Flush makes the following Deflate calls emit output for all input fed so far,
            // without finishing the stream.
            compresser.SetInput(inputBytes);
            compresser.Flush();

            MemoryStream zipped = new MemoryStream();

            int offset = 0;
            while (true)
            {
                // Deflate writes from the start of the shared buffer and returns the byte count;
                // the passes are gathered in order, or null is returned if none produced output.
                offset = compresser.Deflate(buffer);
                if (offset <= 0)
                {
                    break;
                }
                zipped.Write(buffer, 0, offset);
            }
            return zipped.Length > 0 ? new ZipInfo(zipped.ToArray(), (int)zipped.Length) : null;
        }

        /// <summary>
        /// Clears the shared deflater so that the next ZipString starts a fresh compressed stream.
        /// </summary>
        public static void InitDeflater()
        {
            compresser.Reset();
        }

        /// <summary>
        /// Compresses a fixed string in memory, rewinds, decompresses it, logs errors on a count or
        /// byte mismatch, then logs the decoded text.
        /// </summary>
        public static void TestGZip()
        {
            string inputString = "Hello world";

            MemoryStream outFile = new MemoryStream();

            GZipOutputStream zipStream = new GZipOutputStream(outFile);

            byte[] inputBytes = Encoding.UTF8.GetBytes(inputString);

            zipStream.Write(inputBytes, 0, inputBytes.Length);
            zipStream.Flush();
            zipStream.Finish();

            // rewinding stream for reading
            outFile.Seek(0, SeekOrigin.Begin);

            // reading over outFilestream
            GZipInputStream inputStream = new GZipInputStream(outFile);

            // reading the data
            byte[] buffer = new byte[inputBytes.Length];

            int offset = 0;
            int count = buffer.Length;

            while (true)
            {
                int read = inputStream.Read(buffer, offset, count);

                if (read <= 0)
                {
                    break;
                }

                offset += read;
                count -= read;
            }

            if (count != 0)
            {
                Debug.LogError("count!=0");
            }

            for (int i = 0; i < inputBytes.Length; ++i)
            {
                if (buffer[i] != inputBytes[i])
                {
                    Debug.LogError("bytes not match");
                }
            }

            string zippedUnzippedString = Encoding.UTF8.GetString(buffer);

            Debug.Log(zippedUnzippedString);
        }
    }
}
