/*
 * Abstract serializable record of one user's id, name and picture, plus an integer data value that
 * subclasses define through GetData, SetData and UpdateData. The setters are limited to subclasses
 * and the same assembly.
 */
using System;
using Facebook.Unity.Mobile;
using UnityEngine;

namespace Facebook {
    [Serializable]
    public abstract class AUserData {
        private string m_userId;
        private string m_userName;
        private Texture2D m_userPicture;

        public AUserData() { }

        public AUserData(string userId) {
            m_userId = userId;
        }

        /// <summary>
        /// The id is assigned before SetData runs, so an override can read userId. The override
        /// runs before the derived class's own constructor body.
        /// </summary>
        public AUserData(string userId, int data) : this(userId) {
            SetData(data);
        }

        #region PROPERTIES

        public string userId => m_userId;

        public string userName => m_userName;

        public Texture2D userPicture => m_userPicture;
        #endregion

        #region Methods

        protected internal abstract int GetData();

        protected internal abstract void SetData(int data);

        protected internal abstract void UpdateData();

        protected internal void SetTexture(Texture2D texture) {
            m_userPicture = texture;
        }

        protected internal void SetUserName(string userName) {
            m_userName = userName;
        }

        protected internal void SetUserId(string userId) {
            m_userId = userId;
        }
        #endregion
    }
}
