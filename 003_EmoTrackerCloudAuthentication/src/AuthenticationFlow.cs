/*
 * Collects a username and password and signs the user in against the Cognito user pool using SRP.
 * Submittable tells the UI whether both fields hold text. Login gets its user object from
 * CognitoAuthEnvironment, and any exception ends as false, including the one raised when that
 * object is null.
 */
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Extensions.CognitoAuthentication;
using Amazon.Runtime;
using EmoTracker.Core;
using System;
using System.Threading.Tasks;

namespace EmoTracker.Cloud.Authentication
{

    public class AuthenticationFlow : ObservableObject
	{
		private string mUsername, mPassword;

		[DependentProperty(nameof(Submittable))] public string Username
		{
			get => mUsername;
			set => SetProperty(ref mUsername, value);
		}

		[DependentProperty(nameof(Submittable))] public string Password
		{
			get => mPassword;
			set => SetProperty(ref mPassword, value);
		}

		public bool Submittable => (!string.IsNullOrWhiteSpace(Username)
			&& !string.IsNullOrWhiteSpace(Password));

		public async Task<bool> Login()
		{
			var usr = CognitoAuthEnvironment.CreateUnauthenticatedUserObject(Username);
			try
			{
				// The call sits inside the try, so a null user object from
				// CreateUnauthenticatedUserObject is caught here and returns false.
				var authResponse = await usr.StartWithSrpAuthAsync(new InitiateSrpAuthRequest() { Password = Password });
				if (authResponse != null)
				{
					// A first-login challenge is answered by reusing the entered password as the
					// new one, with the same session ID.
					if (authResponse.ChallengeName == ChallengeNameType.NEW_PASSWORD_REQUIRED)
					{
						// reset password request...
						authResponse = await usr.RespondToNewPasswordRequiredAsync(
							new RespondToNewPasswordRequiredRequest() { NewPassword = Password, SessionID = authResponse.SessionID });
					}
					// True follows any non-null initial response, whatever the challenge reply
					// returns.
					return true;
				}
			}
            catch { }
            return false;
		}
    }
}
