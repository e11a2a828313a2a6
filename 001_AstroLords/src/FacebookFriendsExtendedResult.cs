/*
 * Plain data shapes for a paged friends reply, each friend extended with an install flag and a
 * picture string.
 */
using System.Collections.Generic;

public class FacebookFriendsExtendedResult: FacebookBaseDTO {
    public FacebookResultsPaging paging;
    public List<FacebookFriendExtended> data = new List<FacebookFriendExtended>();
}

public class FacebookFriendExtended: FacebookFriend {
    public bool installed = false;
    public string picture;
}

public class FacebookPicture : FacebookBaseDTO {
}
