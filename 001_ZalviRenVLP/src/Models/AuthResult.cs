using System;
using Microsoft.Identity.Client;
using ZalviRen.VLP.Exceptions;

namespace ZalviRen.VLP.Models
{

	public class AuthResult
	{

		public Boolean Success { get; }

		public Exception Exception { get; }

		public User User { get; }

		/// <summary>
		/// Exactly one of Exception or User is set, depending on the constructor used.
		/// </summary>
		public AuthResult(Exception exception)
		{
			Success = false;
			Exception = exception;
		}

		public AuthResult(User user)
		{
			Success = true;
			User = user;
		}

		public Boolean IsCancelled
		{
			get
			{

				// A successful result has no Exception, so this is false. A sign-in error comes
				// wrapped in a LoginFailureException.
				Exception e = Exception is LoginFailureException ? Exception.InnerException : Exception;
				if (e is MsalServiceException)
				{
					if (((MsalServiceException)e).ErrorCode == "authentication_canceled")
					{
						return true;
					}
					else if (e.Message != null && e.Message.Contains("AADB2C90091"))
					{
						// Occurs when failing to sign up and pressing back button
						return true;
					}
				}
				return false;
			}
		}

	}
}
