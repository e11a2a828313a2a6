/*
 * Zips more than 6000 hex characters, made reproducible by the seed 7, after InitDeflater sets up
 * the deflater. The result must exceed 1024 bytes and must inflate, through SharpZipLib's
 * Inflater, back into exactly the same UTF-8 text.
 */
using System;
using System.Text;
using Assets.Scripts.Utilities;
using ICSharpCode.SharpZipLib.Zip.Compression;
using Xunit;

public class ArchivatorTests
{
    [Fact]
    public void ZipStringKeepsEveryDeflatePassOfAMessageLongerThanItsBuffer()
    {
        var random = new Random(7);
        var text = new StringBuilder();
        while (text.Length < 6000)
        {
            text.Append(random.Next().ToString("x8"));
        }

        AstrolordsArchivator.InitDeflater();
        ZipInfo zipped = AstrolordsArchivator.ZipString(text.ToString());

        Assert.True(zipped.Length > 1024);
        var inflater = new Inflater();
        inflater.SetInput(zipped.ArrayByte, 0, zipped.Length);
        // 20000 bytes is more than enough room for the roughly 6000-character text, so a single
        // Inflate call returns all of it.
        var output = new byte[20000];
        int length = inflater.Inflate(output);
        Assert.Equal(text.ToString(), Encoding.UTF8.GetString(output, 0, length));
    }
}
