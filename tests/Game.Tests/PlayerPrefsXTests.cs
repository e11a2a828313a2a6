/*
 * Checks that a string kept with PlayerPrefsX.SetEncryptedString reads back only with the key it
 * was kept with, and is not stored as plain text.
 */
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PlayerPrefsXTests
{
    [Fact]
    public void KeptCredentialsReadBackOnlyWithTheKeyTheyWereKeptWith()
    {
        StandInEngine.PlayerPrefsPath = Path.GetTempFileName();

        PlayerPrefsX.SetEncryptedString("overlayMask", "pilot1", "device-a");

        Assert.Equal("pilot1", PlayerPrefsX.GetEncryptedString("overlayMask", "device-a"));
        Assert.DoesNotContain("pilot1", PlayerPrefs.GetString("overlayMask"));
        Assert.Equal("", PlayerPrefsX.GetEncryptedString("overlayMask", "device-b"));
    }
}
