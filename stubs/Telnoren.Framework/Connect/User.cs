// Stands in for the maker's Telnoren.Connect account model.
namespace Telnoren.Connect
{
    /// <summary>
    /// A sign-in account: Name is the login name.
    /// </summary>
    public class User
    {
        public User()
        {
            Profile = new Profile();
            Membership = new Membership();
        }

        public string Name { get; set; }

        public string Email { get; set; }

        public Profile Profile { get; set; }

        public Membership Membership { get; set; }
    }

    public class Profile
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }

    /// <summary>
    /// Password carries a new account's password in; a stored password is never read back.
    /// </summary>
    public class Membership
    {
        public string Password { get; set; }
    }

    public enum UserCreateStatus
    {
        Success = 0,
        InvalidUserName = 1,
        InvalidPassword = 2,
        DuplicateUserName = 3
    }
}
