namespace ERP.Domain.Components
{
    /// <summary>The user the program runs for. A run from the command line has no logged-in user: user 0.</summary>
    public static class SessionHandler
    {
        public static Session CurrentSession { get; set; } = new Session();
    }

    public class Session
    {
        public int UserId { get; set; }
    }
}
