/*
 * Builds one shared Cognito identity provider client and user pool in the static constructor, and
 * creates user objects bound to them. The client uses anonymous AWS credentials against the US
 * East 1 region. Both login and registration reach Cognito only through these static members.
 */
using Amazon;
using Amazon.CognitoIdentityProvider;
using Amazon.Extensions.CognitoAuthentication;
using Amazon.Runtime;

namespace EmoTracker.Cloud.Authentication
{
    public static class CognitoAuthEnvironment
    {
        private static readonly string mClientID = "<CLIENT_ID>";
        private static readonly string mUserPoolID = "<USER_POOL_ID>";
        private static readonly string mClientSecret = "<CLIENT_SECRET>";

        /// <summary>
        /// Runs once, before the first use of any member, so Provider and UserPool are set before a
        /// caller can read them.
        /// </summary>
        static CognitoAuthEnvironment()
        {
            ConfigureUserPool();
        }

        private static AmazonCognitoIdentityProviderClient mProvider;
        private static CognitoUserPool mPool;

        private static void ConfigureUserPool()
        {
            // If construction throws, the error is swallowed and Provider and UserPool stay null.
            try
            {
                mProvider = new AmazonCognitoIdentityProviderClient(new AnonymousAWSCredentials(), RegionEndpoint.USEast1);
                mPool = new CognitoUserPool(mUserPoolID, mClientID, mProvider, mClientSecret);
            }
            catch { }
        }

        public static AmazonCognitoIdentityProviderClient Provider => mProvider;

        public static CognitoUserPool UserPool => mPool;

        /// <summary>
        /// The same client ID and secret given to the pool are passed again. If construction
        /// throws, the result is null, which Login then turns into false.
        /// </summary>
        public static CognitoUser CreateUnauthenticatedUserObject(string username)
        {
            try
            {
                return new CognitoUser(username, mClientID, UserPool, Provider, mClientSecret);
            }
            catch { }
            return null;
        }
    }
}
