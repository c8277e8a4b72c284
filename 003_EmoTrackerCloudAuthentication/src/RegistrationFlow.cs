/*
 * Signs up a new Cognito account from a username, email and password. The UI checks Submittable
 * before calling Register. Register sends the email as the only user attribute, goes through the
 * shared user pool in CognitoAuthEnvironment, and reduces every outcome to a bool.
 */
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Extensions.CognitoAuthentication;
using EmoTracker.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EmoTracker.Cloud.Authentication
{
    public class RegistrationFlow : ObservableObject
    {
        private string mUsername, mEmail, mPassword;

        [DependentProperty(nameof(Submittable))] public string Username
        {
            get => mUsername;
            set => SetProperty(ref mUsername, value);
        }

        [DependentProperty(nameof(Submittable))] public string Email
		{
            get => mEmail;
            set => SetProperty(ref mEmail, value);
        }

        [DependentProperty(nameof(Submittable))] public string Password
        {
            get => mPassword;
            set => SetProperty(ref mPassword, value);
        }

        /// <summary>
        /// All three fields must contain non-whitespace text. For example, an email of "  " makes
        /// this false.
        /// </summary>
        public bool Submittable => (!string.IsNullOrWhiteSpace(Username)
            && !string.IsNullOrWhiteSpace(Email)
            && !string.IsNullOrWhiteSpace(Password));

        public async Task<bool> Register()
        {
            // The validation-data map is always sent empty.
            var attrs = new Dictionary<string, string>();
            var validations = new Dictionary<string, string>();
            attrs["email"] = Email;
            try
            {
                // A null UserPool makes this line throw, and the catch-all below turns that into
                // false.
                await CognitoAuthEnvironment.UserPool.SignUpAsync(Username, Password, attrs, validations);
                return true;
            }
            catch(UsernameExistsException)
            {
            }
            catch(InvalidPasswordException)
            {
            }
            catch { }
            return false;
        }
    }
}
