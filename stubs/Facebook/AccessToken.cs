// Stand-in for Facebook.Unity.AccessToken (Facebook SDK for Unity): the token of the signed-in local user.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; }

        internal AccessToken(string userId) { UserId = userId; }

        public override string ToString() { return "{UserId: " + UserId + "}"; }
    }
}
