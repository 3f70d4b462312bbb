using System;

namespace LorvoDex.Interfaces.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a user tries to perform an operation that requires a login, but is not logged in.
    /// </summary>
    public class NotLoggedInException : Exception
    {
        public NotLoggedInException()
            : base()
        {
        }
    }
}
