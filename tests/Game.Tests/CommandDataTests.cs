using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Utilities;
using Astrolords.Datatypes;
using Xunit;

public class CommandDataTests
{
    [Fact]
    public void NestedObjectsAndArraysSurviveARoundTripThroughJson()
    {
        var lord = new CommandData();
        lord.SetString("name", "Vega \"the\" first");
        lord.SetLong("id", 5000000000L);
        var lords = new ArrayList { lord, 7, "text" };
        var data = new CommandData(ServerCommand.ServerReady);
        data.SetArray("lords", lords);
        data.SetBool("premium", true);
        data.SetFloat("rate", 1.5f);
        data.SetCommandData("base", new CommandData());
        data.GetCommandData("base").SetInt("index", 3);

        CommandData read = CommandDataConverter.FromJsonStringToCommandData(data.ToJson(), "test");

        Assert.Equal(ServerCommand.ServerReady, read.GetServerCommand());
        Assert.True(read.GetBool("premium"));
        Assert.Equal(1.5f, read.GetFloat("rate"));
        Assert.Equal(3, read.GetCommandData("base").GetInt("index"));
        ArrayList readLords = read.GetArray("lords");
        Assert.Equal(3, readLords.Count);
        var readLord = (CommandData)readLords[0];
        Assert.Equal("Vega \"the\" first", readLord.GetString("name"));
        Assert.Equal(5000000000L, readLord.GetLong("id"));
        Assert.Equal("text", readLords[2]);
    }

    [Fact]
    public void NumbersWrittenAsLongReadBackAsInt()
    {
        var data = new CommandData();
        data.SetLong("baseId", 12);
        CommandData read = CommandDataConverter.FromJsonStringToCommandData(data.ToJson(), "test");
        Assert.Equal(12, read.GetInt("baseId"));
        Assert.Equal(12, data.GetInt("baseId"));
    }

    [Fact]
    public void AMissingKeyGivesTheDefaultOrNull()
    {
        var data = new CommandData();
        Assert.Null(data.GetCommandDataOrNull("base"));
        Assert.Equal(4, data.GetInt("count", 4));
        Assert.False(data.ContainsKey("count"));
    }

    [Fact]
    public void TextThatIsNotAJsonObjectGivesNull()
    {
        Assert.Null(CommandDataConverter.FromJsonStringToCommandData("[1, 2]", "test"));
        Assert.Null(CommandDataConverter.FromJsonStringToCommandData("{\"a\":", "test"));
    }
}
