/*
 * Login result with the user id, avatar, nickname and token; the login flow adds "Bearer " before
 * saving the token.
 */
namespace WpfAppTest.Model
{
    public class LoginBean
    {
        public string Id { get; set; }
        public string Avatar { get; set; }
        public string NickName { get; set; }
        public string Token { get; set; }
    }
}
