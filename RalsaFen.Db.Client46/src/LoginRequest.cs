/*
 * Email and password that Client.Login checks are both non-empty.
 */
namespace RalsaFen.Db.Client46 {
    public class LoginRequest {
        public string email { get; set; }
        public string password { get; set; }
    }
}
