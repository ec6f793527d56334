/*
 * Holds one user's id, display name and picture as a change-notifying object. Setting the id or
 * name raises SetChanged only when the value really differs, whereas assigning the picture always
 * raises it, even with the same texture. A flags value records which features the user offers,
 * defaulting to all of them.
 */
using ZALVETIA.Essentials;
using System;
using UnityEngine;

namespace ZALVETIA.UserHandling
{
    public class User : DependencyObject
    {
        [Flags]
        public enum UserFeatures
        {
            /// <summary>
            /// All bits set, so it includes DisplayName (1), UserPic (2) and any flag added later;
            /// DisplayName | UserPic alone is 3.
            /// </summary>
            Everything = ~0,
            DisplayName = 1 << 0,
            UserPic = 1 << 1
        }

        string _userId;
        string _userDisplayName;
        Texture2D _userPic;

        /// <summary>
        /// Only a null id makes a user invalid; an empty id still counts as valid.
        /// </summary>
        public bool Valid { get { return UserId != null; } }

        public string UserId
        {
            get { return _userId; }
            // The equality check stops redundant change notifications when the same string is
            // assigned again.
            internal set
            {
                if (_userId == value)
                    return;

                _userId = value;
                SetChanged();
            }
        }

        public string UserDisplayName
        {
            get { return _userDisplayName; }
            internal set
            {
                if (_userDisplayName == value)
                    return;
                _userDisplayName = value;
                SetChanged();
            }
        }

        public Texture2D UserPic
        {
            get { return _userPic; }
            // No equality check here, so every assignment notifies listeners.
            set
            {
                _userPic = value;
                SetChanged();
            }
        }

        public UserFeatures Features { get; private set; } = UserFeatures.Everything;

        public User(string userId, string userDisplayName, UserFeatures features = UserFeatures.Everything)
        {
            UserId = userId;
            UserDisplayName = userDisplayName;

            Features = features;
        }

        public User(string userId, string userDisplayName, Texture2D userPic, UserFeatures features = UserFeatures.Everything)
        {
            UserId = userId;
            UserDisplayName = userDisplayName;
            UserPic = userPic;
            Features = features;
        }

        public override string ToString()
        {
            return $"Id: {UserId} - DisplayName: {UserDisplayName}";
        }
    }
}
