// Stands in for the Facebook reply types of Prime31's social networking plugin (FacebookBaseDTO, FacebookFriend, FacebookResultsPaging).
public class FacebookBaseDTO
{
}

public class FacebookFriend : FacebookBaseDTO
{
}

public class FacebookResultsPaging
{
}
