/*
 * Generic Facebook SDK wrapper, a singleton per user-data type, that handles initialization,
 * login, sharing, pictures, friend scores and uploading the local user's packed data as a score.
 * Awake starts SDK initialization, and InitCallback then loads the upload limits from remote
 * config. Login creates the local user and resumes an upload left pending by a persisted flag.
 * SaveLocalData either starts the upload coroutine or adds its callback to the one already
 * running. The publishing calls share one pattern: when publish permission is missing they request
 * it and call themselves again once it is granted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using AlbeTix;

namespace Facebook
{
	public class FacebookManagerBase<T> : Singleton<FacebookManagerBase<T>> where T : AUserData, new()
	{
		private const string FBLink = "https://www.facebook.com/photo.php?fbid=";

		/// <summary>
		/// Number of upload coroutine runs allowed; -1 means unlimited, which a successful send
		/// sets.
		/// </summary>
		[SerializeField]
		private int m_numberAttemptSendData = 1;
		/// <summary>
		/// Number of failed sends one coroutine run tolerates before giving up; -1 means unlimited.
		/// </summary>
		[SerializeField]
		private int m_numberAttemptForCallSendData = 1;
		/// <summary>
		/// Seconds the upload coroutine waits between checks.
		/// </summary>
		[SerializeField]
		private int m_timeTrySend = 30;

		private T m_localUser;

		public bool initialized
		{
			get { return FB.IsInitialized; }
		}

		public bool isPlayerLogged
		{
			get { return FB.IsLoggedIn; }
		}

		public T localUser
		{
			get { return m_localUser; }
		}

		public string userLocalId
		{
			get
			{
				string localId = string.Empty;
				if (localUser != null)
				{
					localId = localUser.userId;
				}
				return localId;
			}
		}

		private List<string> m_readPermissions = new List<string>() { "public_profile", "user_friends" };
		private List<string> m_writePermissions = new List<string>() { "publish_actions" };

		/// <summary>
		/// Set by the score callback when the upload succeeds, which ends the upload loop.
		/// </summary>
		private bool m_dataSended;
		private Coroutine m_waitSendDataCoroutine;
		private Action<bool> m_callbackToSend;
		/// <summary>
		/// Counts finished upload coroutine runs and is compared against m_numberAttemptSendData.
		/// </summary>
		private int m_numberAttempt;
		private int m_numberAttemptForCall;
		/// <summary>
		/// Friends seen in score results, keyed by user id. Entries persist across calls and also
		/// serve picture lookups.
		/// </summary>
		private IDictionary<string, T> m_usersCache = new Dictionary<string, T>();
		private bool m_isCancelData;

		protected virtual void Awake()
		{
			Initialize(InitCallback);
		}

		protected virtual void Initialize(InitDelegate initCallback)
		{
			// Init is skipped if the SDK is already initialized, and in that case InitCallback is
			// not called from here.
			if (!FB.IsInitialized)
			{
				FB.Init(initCallback);
			}
		}

		protected virtual void InitCallback()
		{
			if (FB.IsInitialized)
			{
				FB.ActivateApp();

				// A remote value of 1 blocks all uploads through IsAvailableSendData.
				m_isCancelData = BxRemoteConfig.instance.GetIntProperty("isCancelData", 0) == 1 ? true : false;
				m_numberAttemptSendData = BxRemoteConfig.instance.GetIntProperty("numberAttemptSendData", m_numberAttemptSendData);
				m_numberAttemptForCallSendData = BxRemoteConfig.instance.GetIntProperty("numberAttemptForCallSendData", m_numberAttemptForCallSendData);
				m_timeTrySend = BxRemoteConfig.instance.GetIntProperty("timeTrySend", m_timeTrySend);
			}
		}

		public virtual void Login(Action<bool> callback = null)
		{
			FB.LogInWithReadPermissions(m_readPermissions, (response) =>
			{
				if (FB.IsLoggedIn)
				{
					m_localUser = new T();
					m_localUser.SetUserId(AccessToken.CurrentAccessToken.UserId);

					// Resumes an upload whose persisted flag was left set by an earlier run that
					// did not succeed.
					if (DataToSend() && IsAvailableSendData())
					{
						m_waitSendDataCoroutine = StartCoroutine(WaitSendLocalData());
					}
				}

				if (callback != null)
				{
					callback(FB.IsLoggedIn);
				}
			});
		}

		public virtual void Logout()
		{
			if (FB.IsLoggedIn)
			{
				m_localUser = null;
				FB.LogOut();
			}
		}

		public void Share(Uri url, string title, string description, Uri photo, Action<bool> callback)
		{
			if (FB.IsLoggedIn)
			{
				FB.ShareLink(url, title, description, photo, response =>
				{
					bool success = false;
					if ((response.Cancelled || (response.Error != null)) == false)
						success = true;
					if (callback != null)
						callback(success);
				});
			}
			else if (callback != null)
			{
				callback(false);
			}
		}

		public void SaveLocalData(Action<bool> callback = null)
		{
			if (isPlayerLogged)
			{
				// Callbacks are combined into one multicast delegate, and all of them receive the
				// upload result.
				m_callbackToSend += callback;

				// Only one upload coroutine runs at a time; a new callback joins any earlier
				// pending one.
				if (m_waitSendDataCoroutine == null && IsAvailableSendData())
				{
					m_waitSendDataCoroutine = StartCoroutine(WaitSendLocalData());
				}
				else if (m_waitSendDataCoroutine == null && callback != null)
				{
					// No upload is running and none may start, so the queued callbacks are dropped
					// and this caller receives false at once.
					m_callbackToSend = null;
					callback(false);
				}
			}
			else if (callback != null)
			{
				callback(false);
			}
		}

		public void GetUserPicture(string userId, Action<Sprite> callback)
		{
			// Reports only when a texture arrives, as a sprite covering the whole image with a
			// centered pivot; on failure the callback is not called.
			GetUserPicture(userId, (texture) =>
				{
					if (texture != null)
					{
						if (callback != null)
						{
							callback(Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f));
						}
					}
				});
		}

		public void GetUserPicture(string userId, Action<Texture2D> callback = null)
		{
			if (isPlayerLogged)
			{
				// Only the local user or a friend already cached by GetUserFriendsData can be
				// looked up; any other id reports null.
				T user = null;
				if (userLocalId.Equals(userId))
				{
					user = localUser;
				}
				else if (m_usersCache.ContainsKey(userId))
				{
					user = m_usersCache[userId];
				}

				if (user != null)
				{
					// The picture is fetched once at 128 by 128 and kept on the user object for
					// later calls.
					if (user.userPicture == null)
					{
						string query = string.Format("/{0}/picture?g&width=128&height=128", userId);
						FB.API(query, HttpMethod.GET, response =>
						{
							if (response.Error == null && response.Texture != null)
							{
								user.SetTexture(response.Texture);
								if (callback != null)
								{
									callback(user.userPicture);
								}
							}
							else if (callback != null)
							{
								callback(null);
							}
						});
					}
					else if (callback != null)
					{
						callback(user.userPicture);
					}
				}
				else if (callback != null)
				{
					callback(null);
				}
			}
			else if (callback != null)
			{
				callback(null);
			}
		}

		public void GetUserFriendsData(Action<IList<T>> callback)
		{
			if (isPlayerLogged)
			{
				FB.API("/app/scores", HttpMethod.GET, response =>
					{
						List<T> dataResult = new List<T>();
						if (string.IsNullOrEmpty(response.Error))
						{
							// Each entry holds a list of score records with a user object; the
							// score is the packed value that SetData decodes.
							foreach (KeyValuePair<string, object > result in response.ResultDictionary)
							{
								IList resultList = (IList)result.Value;
								for (int i = 0; i < resultList.Count; i++)
								{
									IDictionary resultItem = resultList[i] as IDictionary;
									IDictionary user = resultItem["user"] as IDictionary;

									string userId = Convert.ToString(user["id"]);
									int score = Convert.ToInt32(resultItem["score"]);

									// The local user is skipped. This comparison needs the local
									// user that Login creates.
									if (!localUser.userId.Equals(userId))
									{
										if (!m_usersCache.ContainsKey(userId))
										{
											T data = new T();
											data.SetUserId(userId);
											data.SetData(score);
											data.SetUserName(Convert.ToString(user["name"]));
											m_usersCache.Add(data.userId, data);
										}
										else
										{
											m_usersCache[userId].SetData(score);
										}
									}
								}
							}

							// Returns every cached friend, including friends cached by earlier
							// calls.
							dataResult.AddRange(m_usersCache.Values);

							if (callback != null)
							{
								callback(dataResult);
							}
						}
						else if (callback != null)
						{
							callback(dataResult);
						}
					});
			}
			else if (callback != null)
			{
				callback(new List<T>());
			}
		}

		protected void SetPlayerScore(long score, Action<bool> callback)
		{
			if (FB.IsLoggedIn)
			{
				if (HavePublishActions())
				{
					var scoreData = new Dictionary<string, string>() { { "score", score.ToString() } };
					FB.API("/me/scores", HttpMethod.POST, response =>
						{
							bool success = false;
							if (response.Error == null || response.Error.Equals(string.Empty))
							{
								success = true;
							}
							if (callback != null)
							{
								callback(success);
							}
						}, scoreData);
				}
				else
				{
					// Asks for publish permission and calls itself again if it is granted; a
					// denial reports false.
					PromptForPublish(new Action<bool>((success) =>
						{
							if (success)
							{
								SetPlayerScore(score, callback);
							}
							else if (callback != null)
							{
								callback(false);
							}
						}));
				}
			}
			else if (callback != null)
			{
				callback(false);
			}
		}

		public void PublishFeed(string message, Action<bool> callback)
		{
			if (FB.IsLoggedIn)
			{
				if (HavePublishActions())
				{
					var data = new Dictionary<string, string>() { { "message", message }, { "link", "https://play.google.com/store/apps/details?id=com.torretra.busrush2" } };
					FB.API("/me/feed", HttpMethod.POST, response =>
						{
							bool success = false;
							if ((response.Cancelled || (response.Error != null)) == false)
							{
								success = true;
							}
							if (callback != null)
							{
								callback(success);
							}
						}, data);
				}
				else
				{
					PromptForPublish(new Action<bool>((success) =>
						{
							if (success)
							{
								PublishFeed(message, callback);
							}
							else if (callback != null)
							{
								callback(false);
							}
						}));
				}
			}
			else if (callback != null)
			{
				callback(false);
			}
		}

		public void PublishPhoto(string message, WWWForm image, Action<bool> callback)
		{
			if (FB.IsLoggedIn)
			{
				if (HavePublishActions())
				{
					// Uploads the photo without a story, then posts a feed message linking to it.
					FB.API("/me/photos?no_story=true", HttpMethod.POST, response =>
						{
							if (response.Cancelled || (response.Error != null))
							{
								if (callback != null)
								{
									callback(false);
								}
								return;
							}
							bool result = true;
							string photoId = string.Empty;
							Utilities.TryGetValue(response.ResultDictionary, "id", out photoId);
							var data = new Dictionary<string, string>() { { "message", message }, { "link", FBLink + photoId } };
							FB.API("/me/feed", HttpMethod.POST, shareResponse =>
								{
									if (shareResponse.Cancelled || (shareResponse.Error != null))
									{
										// If the feed post fails, the uploaded photo is deleted
										// and the result becomes false.
										FB.API("/" + photoId, HttpMethod.DELETE);
										result = false;

									}
									if (callback != null)
									{
										callback(result);
									}
								}, data);
						}, image);
				}
				else
				{
					PromptForPublish(new Action<bool>((success) =>
						{
							if (success)
							{
								PublishPhoto(message, image, callback);
							}
							else if (callback != null)
							{
								callback(false);
							}
						}));
				}
			}
			else if (callback != null)
			{
				callback(false);
			}
		}

		private bool HavePublishActions()
		{
			// Casts the permissions to List<string> before checking for publish_actions.
			return FB.IsLoggedIn && ((List<string>)AccessToken.CurrentAccessToken.Permissions).Contains("publish_actions") ? true : false;
		}

		private void PromptForPublish(Action<bool> callback = null)
		{
			FB.LogInWithPublishPermissions(m_writePermissions, response =>
				{
					bool success = false;
					if (HavePublishActions())
					{
						success = true;
					}

					if (callback != null)
					{
						callback(success);
					}
				});
		}

		private IEnumerator WaitSendLocalData()
		{
			// Marks data as pending in player prefs before sending, so a later Login retries if
			// this run does not succeed.
			m_dataSended = false;
			bool tryingToSend = false;
			SetDataToSend();
			m_numberAttemptForCall = 0;
			// Example: with one try per call and 30 seconds, one send is made. If it fails, the
			// loop ends at the next check and any waiting callbacks receive false.
			while (m_dataSended == false && (m_numberAttemptForCall < m_numberAttemptForCallSendData || m_numberAttemptForCallSendData == -1))
			{
				if (tryingToSend == false)
				{
					tryingToSend = true;
					// Refreshes the score and level from player prefs just before packing them.
					m_localUser.UpdateData();
					SetPlayerScore(m_localUser.GetData(), success =>
						{
							if (success)
							{
								ResetDataToSend();
								Action<bool> sentCallback = m_callbackToSend;
								m_callbackToSend = null;
								if (sentCallback != null)
								{
									sentCallback(true);
								}
								m_dataSended = true;
								// After a success both limits become -1, so the attempt counts no
								// longer block later saves.
								m_numberAttemptSendData = -1;
								m_numberAttemptForCallSendData = -1;
							}
							else
							{
								tryingToSend = false;
								m_numberAttemptForCall++;
							}
						});
				}
				// The wait also runs after a success, so the loop exits and the handle clears only
				// at the next check. SaveLocalData calls made in that gap just queue their
				// callback.
				yield return new WaitForSeconds(m_timeTrySend);
			}
			m_numberAttempt++;
			m_waitSendDataCoroutine = null;
			// Callbacks still waiting when the loop stops receive false.
			Action<bool> pendingCallback = m_callbackToSend;
			m_callbackToSend = null;
			if (pendingCallback != null)
			{
				pendingCallback(false);
			}
		}

		private bool IsAvailableSendData()
		{
			return m_isCancelData == false && (m_numberAttempt < m_numberAttemptSendData || m_numberAttemptSendData == -1);
		}

		private bool DataToSend()
		{
			return FilePlayerPrefs.GetInt("there_is_data_to_send", 0) == 1 ? true : false;
		}

		private void SetDataToSend()
		{
			FilePlayerPrefs.SetInt("there_is_data_to_send", 1);
		}

		private void ResetDataToSend()
		{
			FilePlayerPrefs.DeleteKey("there_is_data_to_send");
		}
	}
}
