using System.Net;

namespace Evderen.PExplorer.DeliciousPlugin.Exceptions
{
    public class NoCredentialsException: WebException
    {
        /// <summary>
        /// Create new NoCredentialsException
        /// </summary>
        public NoCredentialsException()
            : base("You must fill network credentials")
        { }
    }
	
	public class AuthorizationException: WebException
	{
		/// <summary>
		/// Create new AuthorizationException
		/// </summary>
		public AuthorizationException()
			: base("Authorization failed")
		{ }
	}
}
