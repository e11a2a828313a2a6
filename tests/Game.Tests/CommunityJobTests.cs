using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Domain;
using AstroLords.News;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Services;
using AstroLords.Tutorial;
using AstroLords.UI.InternalMail;
using AstroLords.UI.Rating;
using LitJson;
using UnityEngine;
using Xunit;

// Jobs of the rating, diplomacy, news, quests and tutorial from their screens and controllers, on the state the
// stand-in's ServerReady leaves (BaseLogin); each request is answered as the server stand-in answers it: the
// request's own fields, then those of the command's data file.
[Collection("Engine")]
public class CommunityJobTests : IDisposable
{
    private readonly List<CommandData> _sent = new List<CommandData>();

    public CommunityJobTests()
    {
        NetworkCommandsProcessor.onCommandSent = _sent.Add; // the login's own requests (mail storage, news) too
        BaseLogin.LogIn();
        StandInEngine.RunFrames(2, 0.02f);
        foreach (CommandData storage in _sent.Where(c => c.GetServerCommand() == ServerCommand.InternalMailGetStorage).ToList())
        {
            Answer(storage, "InternalMailGetStorage"); // asked at login by the mail and by the news
        }
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        BaseLogin.LogOut();
    }

    private CommandData Last(ServerCommand cmd) { return _sent.FindLast(c => c.GetServerCommand() == cmd); }

    private static void Answer(CommandData request, string dataFile)
    {
        JsonData reply = JsonMapper.ToObject(request.ToJson());
        JsonData data = JsonMapper.ToObject(File.ReadAllText(Path.Combine(BaseLogin.DataDir, dataFile + ".json")));
        foreach (string key in data.Keys)
        {
            if (key != "push") reply[key] = data[key];
        }
        NetworkCommandsProcessor.Instance.ProcessServerCommand(BaseLogin.Reply(reply.ToJson()));
    }

    private static string RowLabel(RatingView view, int row, string field)
    {
        return view.RowsGrid.transform.GetChild(row).Find(field).GetComponent<UILabel>().text;
    }

    [Fact]
    public void TheRatingOpensOnThePlayersPageThenPagesFiltersSortsAndFindsAPlayer()
    {
        StandInEngine.Place<RatingController>("RatingController");
        RatingView.Show(null);
        Answer(Last(ServerCommand.GetCurrentUserInRating), "GetCurrentUserInRating");
        RatingView view = RatingView.Instance;
        Assert.Equal("3", view.PagesCountLabel.text);
        Assert.Equal("1520", RowLabel(view, 0, "_tabRow"));
        Assert.Equal("Stars", RowLabel(view, 0, "_clanName"));
        Assert.True(view.RowsGrid.transform.GetChild(1).Find("_highlightSprite").gameObject.activeSelf); // the player's own row

        view.OnNextPagePressed();
        CommandData range = Last(ServerCommand.GetRatingRange);
        Answer(range, "GetRatingRange");
        Assert.Equal(14, range.GetInt("startPosition"));
        Assert.Equal("2", view.ShownPageLabel.text);

        view.FilterEnemiesCheckbox.isChecked = true;
        view.OnFilterEnemiesPressed();
        CommandData filtered = Last(ServerCommand.GetCurrentUserInRating);
        Answer(filtered, "GetCurrentUserInRating");
        Assert.Equal((int)RatingFilter.ENEMIES, filtered.GetInt("ratingFilter"));

        view.OnVictoriesTabPressed();
        CommandData sorted = Last(ServerCommand.GetCurrentUserInRating);
        Answer(sorted, "GetCurrentUserInRating");
        Assert.Equal((int)RatingField.ARENA_WINS, sorted.GetInt("sortingFieldId"));
        Assert.Equal("9", RowLabel(view, 0, "_tabRow"));

        view.OnSearchNamePressed();
        SearchView search = SearchView.Instance;
        search.userName.text = "riv";
        search.OnFindContactsClick();
        Answer(Last(ServerCommand.ProfileFindUserNamesByPattern), "ProfileFindUserNamesByPattern");
        search.OnSearchItemClick("Rival");
        CommandData found = Last(ServerCommand.GetPointedUserInRating);
        Answer(found, "GetPointedUserInRating");

        Assert.Equal("RIV", Last(ServerCommand.ProfileFindUserNamesByPattern).GetString("name"));
        Assert.Equal("RIVAL", found.GetString("name"));
        Assert.True(view.RowsGrid.transform.GetChild(0).Find("_highlightSprite").gameObject.activeSelf); // the found player's row
    }
}
