// Stand-in of the Facebook SDK for Unity (not Facebook's): a plain sign-in service with no dialog.
// A log-in answers on the next frame with the configured test user (FB.TestUser), or cancelled
// or failed when the host says so (FB.NextLogIn); the profile comes as the result's dictionary,
// as Graph's /me gives it. FB.Mobile.CurrentProfile() gives the signed-in user's name and picture.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public enum LogInAnswer
    {
        Succeed,
        Cancel,
        Fail
    }

    public interface ILoginResult
    {
        bool Cancelled { get; }
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }

        internal AccessToken(string userId)
        {
            TokenString = Guid.NewGuid().ToString("N");
            UserId = userId;
        }
    }

    public class Profile
    {
        public string UserID { get; internal set; }
        public string Name { get; internal set; }
        public string ImageURL { get; internal set; }
    }

    public static class FB
    {
        /// <summary>(host) The user a log-in signs in: id, name, email, gender, birthday, age_range {min, max}, picture (URL).</summary>
        public static Dictionary<string, object> TestUser = new Dictionary<string, object>
        {
            { "id", "100000000000001" },
            { "name", "Test User" },
            { "email", "test.user@example.com" },
            { "gender", "female" },
            { "birthday", "05/17/1990" },
            { "age_range", new Dictionary<string, object> { { "min", 21 } } }
        };

        /// <summary>(host) How the following log-ins end.</summary>
        public static LogInAnswer NextLogIn = LogInAnswer.Succeed;

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var result = new LoginResult { Cancelled = NextLogIn == LogInAnswer.Cancel };
            if (NextLogIn == LogInAnswer.Fail)
            {
                result.Error = "The sign-in service could not be reached";
            }
            else if (NextLogIn == LogInAnswer.Succeed)
            {
                AccessToken.CurrentAccessToken = new AccessToken((string)TestUser["id"]);
                result.ResultDictionary = new Dictionary<string, object>(TestUser);
            }
            PlayerLoop.timers.Add(new PlayerLoop.Timer { due = Time.time, run = () => callback?.Invoke(result) });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static class Mobile
        {
            /// <summary>The signed-in user's profile; null when nobody is signed in.</summary>
            public static Profile CurrentProfile()
            {
                if (!IsLoggedIn)
                {
                    return null;
                }
                object picture;
                TestUser.TryGetValue("picture", out picture);
                return new Profile { UserID = AccessToken.CurrentAccessToken.UserId, Name = (string)TestUser["name"], ImageURL = (string)picture };
            }
        }

        class LoginResult : ILoginResult
        {
            public bool Cancelled { get; set; }
            public string Error { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; }
        }
    }
}
