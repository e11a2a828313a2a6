/*
 * Holds the cached Facebook friend list as an observable singleton that views watch. InitWithJson
 * rebuilds the list from the Graph API friends reply. Between StartBatchChange and EndBatchChange
 * it clears the list, then reads each entry's id, name, picture URL, optional installed flag and
 * optional first score. It adds one FacebookFriendModel per entry. An entry that fails to parse is
 * logged and skipped on its own, while a broken top-level reply leaves the list empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Observers;
using LitJson;
using UnityEngine;
using LinqTools;

/// <summary>
/// A snapshot of one friend; every field is set once in the constructor and is readonly afterwards.
/// </summary>
public class FacebookFriendModel : Observable {
    public readonly string Id;
    public readonly string Name;
    public readonly bool IsAppUser;
    public readonly string Picture;

    public readonly int Score;
    
    public FacebookFriendModel(string id, string name, bool isAppUser, string picture, int score) {
        Id = id;
        Name = name;
        IsAppUser = isAppUser;
        Picture = picture;
        Score = score;
    }
}

public class FacebookModel : Observable {
    private static FacebookModel _instance;
    public List<FacebookFriendModel> _friendsList;

    private FacebookModel() {
        _friendsList = new List<FacebookFriendModel>();
    }

    /// <summary>
    /// Created lazily on first access and kept for the rest of the run.
    /// </summary>
    public static FacebookModel Instance {
        get {
            if (_instance == null) {
                _instance = new FacebookModel();
            }
            return _instance;
        }
    }

    public IEnumerable<FacebookFriendModel> FriendsList {
        get { return _friendsList; }
    }

    public int Count {
        get { return _friendsList.Count; }
    }

    /// <summary>
    /// Linear scan by exact id; it returns the first match, or null if there is none.
    /// </summary>
    public FacebookFriendModel GetFriend(string id) {
        foreach (var friend in _friendsList) {
            if (friend.Id == id) {
                return friend;
            }
        }
        return null;
    }

    public void InitWithJson(string json) {
        Debug.Log("FacebookFriends::InitWithJson: " + json);
        StartBatchChange();
        // Clearing before parsing means a failed parse leaves an empty list, not the previous
        // friends.
        Clear();
        try {
            var jsonData = JsonMapper.ToObject(json);
            Debug.Log("JsonData: " + jsonData.ToJson());
            JsonData data = jsonData["data"];
            Debug.Log("Data: " + data.ToJson());
            for (int i = 0; i < data.Count; i++) {
                try {
                    JsonData dt = data [i];
                    Debug.Log("FriendData: " + dt.ToJson());
                    // Entries that are not JSON objects are skipped.
                    IDictionary _dt = dt as IDictionary;
                    if (_dt == null)
                        continue;
                    // Any failing lookup or cast here is caught by the inner catch, which drops
                    // only this friend.
                    string id = (string) dt["id"];
                    string name = (string) dt["name"];
                    string picture = (string) dt["picture"]["data"]["url"];
                    bool isAppUser = false;
                    if (_dt.Contains("installed")) {
                        isAppUser = (bool)dt["installed"];
                    }
                    int score = 0;
                    // score holds a data array and only its first entry counts. For example,
                    // {"score":{"data":[{"score":42}]}} gives 42, and an empty array leaves 0.
                    if (_dt.Contains("score")) {
                        JsonData rawScore = dt["score"];
                        JsonData scoreData = rawScore["data"];
                        if (scoreData.Count > 0) {
                            JsonData scoreInfo = scoreData[0];
                            score = (int)scoreInfo["score"];
                        }
                    }
                    var newFriend = new FacebookFriendModel (id, name, isAppUser, picture, score);
                    AddFriend (newFriend);
                } catch (Exception ex) {
                    Debug.LogException(ex);
                }
            }
        } catch (Exception ex) {
            Debug.LogException(ex);
        }
        // Both catches sit inside this call, so EndBatchChange runs even after a top-level
        // failure.
        EndBatchChange();
    }

    public void AddFriend(FacebookFriendModel friend) {
        // Each add notifies observers. During InitWithJson these calls fall between
        // StartBatchChange and EndBatchChange.
        _friendsList.Add(friend);
        _friendsList.OrderByDescending( x => x.IsAppUser );
        NotifyObservers();
    }

    public void AddFriends(List<FacebookFriendModel> friends) {
        _friendsList.AddRange(friends);
        _friendsList.OrderByDescending (x => x.IsAppUser);
        NotifyObservers();
    }

    public void Clear() {
        _friendsList.Clear();
        NotifyObservers();
    }

    public bool IsLoggedIn {
        // Reads the SDK state live instead of caching it.
        get { return FB.IsLoggedIn; }
    }
    
}
