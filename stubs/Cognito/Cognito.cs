// Stand-in for the Cognito SDK packages AWSSDK.CognitoIdentityProvider and
// Amazon.Extensions.CognitoAuthentication, which are not served here. Cognito is a sign-in service
// and is not rebuilt: the user pool lives in memory in the client object and nothing touches the
// network. Only the types and members that EmoTracker.Cloud.Authentication uses are here.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider
{
    public class AmazonCognitoIdentityProviderClient
    {
        /// <summary>
        /// The user pool: email and password by username.
        /// </summary>
        internal readonly Dictionary<string, (string Email, string Password)> Users = new Dictionary<string, (string Email, string Password)>();

        /// <summary>
        /// Credentials and region are ignored and nothing leaves the process; the real client sends
        /// each call to the Cognito service.
        /// </summary>
        public AmazonCognitoIdentityProviderClient(AWSCredentials credentials, RegionEndpoint region) { }
    }

    public class ChallengeNameType : ConstantClass
    {
        public static readonly ChallengeNameType NEW_PASSWORD_REQUIRED = new ChallengeNameType("NEW_PASSWORD_REQUIRED");

        public ChallengeNameType(string value) : base(value) { }
    }
}

namespace Amazon.CognitoIdentityProvider.Model
{
    public class UsernameExistsException : Exception
    {
        public UsernameExistsException(string message) : base(message) { }
    }

    public class InvalidPasswordException : Exception
    {
        public InvalidPasswordException(string message) : base(message) { }
    }
}

namespace Amazon.Extensions.CognitoAuthentication
{
    public class CognitoUserPool
    {
        private const int MinimumPasswordLength = 8;

        private readonly AmazonCognitoIdentityProviderClient _provider;

        public CognitoUserPool(string poolID, string clientID, AmazonCognitoIdentityProviderClient provider, string clientSecret)
        {
            _provider = provider;
        }

        public Task SignUpAsync(string userID, string password, IDictionary<string, string> userAttributes, IDictionary<string, string> validationData)
        {
            lock (_provider.Users)
            {
                if (_provider.Users.ContainsKey(userID))
                    throw new UsernameExistsException("User already exists");
                // The minimum of 8 is fixed here, whereas the real service applies the password
                // policy set on the user pool.
                if (password.Length < MinimumPasswordLength)
                    throw new InvalidPasswordException("Password did not conform with policy: Password not long enough");
                userAttributes.TryGetValue("email", out var email);
                _provider.Users.Add(userID, (email, password));
            }
            return Task.CompletedTask;
        }
    }

    public class CognitoUser
    {
        private readonly string _userID;
        private readonly AmazonCognitoIdentityProviderClient _provider;

        public CognitoUser(string userID, string clientID, CognitoUserPool pool, AmazonCognitoIdentityProviderClient provider, string clientSecret)
        {
            _userID = userID;
            _provider = provider;
        }

        /// <summary>
        /// Succeeds only for a registered username with its password.
        /// </summary>
        public Task<AuthFlowResponse> StartWithSrpAuthAsync(InitiateSrpAuthRequest srpRequest)
        {
            lock (_provider.Users)
            {
                // An unknown user or wrong password throws UnauthorizedAccessException in this
                // stub, where the real SDK throws NotAuthorizedException.
                if (!_provider.Users.TryGetValue(_userID, out var user) || user.Password != srpRequest.Password)
                    throw new UnauthorizedAccessException("Incorrect username or password.");
            }
            return Task.FromResult(new AuthFlowResponse());
        }

        public Task<AuthFlowResponse> RespondToNewPasswordRequiredAsync(RespondToNewPasswordRequiredRequest newPasswordRequest)
        {
            lock (_provider.Users)
                _provider.Users[_userID] = (_provider.Users[_userID].Email, newPasswordRequest.NewPassword);
            return Task.FromResult(new AuthFlowResponse());
        }
    }

    public class InitiateSrpAuthRequest
    {
        public string Password { get; set; }
    }

    public class RespondToNewPasswordRequiredRequest
    {
        public string NewPassword { get; set; }

        public string SessionID { get; set; }
    }

    public class AuthFlowResponse
    {
        public ChallengeNameType ChallengeName { get; set; }

        public string SessionID { get; set; }
    }
}
